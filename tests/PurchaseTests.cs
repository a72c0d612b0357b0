/*
 * Follows the VIP payment panel from its list prices through discount codes to paying. The first
 * payment is answered unpaid and must change nothing, either locally or on the server. The second
 * is answered paid through WeChatComponent.s_TestAnswer and must raise the VIP level, set the
 * expiry date and store the purchase and discount records. A VIP1 member is then offered VIP2 with
 * a credit for the days left.
 */
using System;
using System.Linq;
using Xunit;

// The payment panel, discount codes, and paying through the WeChat Pay stand-in.
public class PurchaseTests
{
    private const string c_Pay = "WeChatUIManager/Panel_WeChatPay/";

    [Fact]
    public void PanelPricesDiscountCodesAndPayingUnpaidThenPaid()
    {
        var (app, phone) = Accounts.LoggedIn();
        // With a 16 ms sleep per frame, frames take real time, so the connection wait is measured
        // in real seconds.
        app.Host.FrameSleepMs = 16;   // real time: the app gives the payment port 0.88 s to connect
        app.Run("click Btn_Main", "click Btn_UserCenter", "click m_UpdateVIP");
        Assert.True(App.Active("WeChatUIManager/Panel_WeChatPay"));
        // The list prices are 365 for silver and 2680 for golden.
        Assert.Equal(("365元/年", "2680元/年"), (App.Text(c_Pay + "Text_Price_Sliver"), App.Text(c_Pay + "Text_Price_Golden")));

        // Confirming an empty code gives a notice and makes no request.
        app.Run("click Btn_InputDiscountCode", "click Btn_Confirm");
        Assert.Equal("请输入优惠码", App.Notice());
        app.Run("click m_Btn_Confirm_OneBtn", "type InputField_Discount NOPE", "click Btn_Confirm");
        app.WaitForNotice("您输入的优惠码无效");
        app.Run("click m_Btn_Confirm_OneBtn", "type InputField_Discount VIP80", "click Btn_Confirm");
        app.WaitForNotice("优惠码使用成功！");
        // VIP80 takes 20% off both prices: 365 × 0.8 = 292 and 2680 × 0.8 = 2144.
        Assert.Equal(("现价 292元/年", "现价 2144元/年"), (App.Text(c_Pay + "Text_DiscountPrice_Sliver"), App.Text(c_Pay + "Text_DiscountPrice_Golden")));
        Assert.False(App.Active(c_Pay + "Panel_DiscountCode"));
        app.Run("click m_Btn_Confirm_OneBtn", "click Btn_InputDiscountCode");
        // Reopening the code panel keeps the code already entered.
        Assert.Equal("VIP80", App.Get<UnityEngine.UI.InputField>(c_Pay + "Panel_DiscountCode/InputField_Discount").text);
        app.Run("click Btn_Close_Discount");

        // The stand-in answers unpaid: nothing changes.
        app.Run("click Btn_PaySilver");
        app.WaitForNotice("支付已取消");
        // The order logged for the unpaid attempt starts with WXC followed by the phone number and
        // carries the discounted 292.00.
        Assert.Contains(Accounts.Output, l => l.StartsWith("pay order WXC" + phone) && l.EndsWith("292.00 yuan"));
        Assert.Equal(0, MainManager.s_VIPData.VIPLevel);
        // The VIP level stays 0 both in memory and in the record the server stores.
        Assert.Equal(0, Newtonsoft.Json.JsonConvert.DeserializeObject<VIPData>(Accounts.Server.Lookup(phone).vip).VIPLevel);

        // In the test only, the stand-in answers paid.
        WeChatComponent.s_TestAnswer = 0;
        try
        {
            // Confirming the kept code again reapplies the discount before paying.
            app.Run("click m_Btn_Confirm_OneBtn", "click m_UpdateVIP", "click Btn_InputDiscountCode", "click Btn_Confirm");
            app.WaitForNotice("优惠码使用成功！");
            app.Run("click m_Btn_Confirm_OneBtn", "click Btn_PaySilver");
            app.WaitForNotice("购买成功！");
        }
        finally { WeChatComponent.s_TestAnswer = -2; }
        Assert.Equal(1, MainManager.s_VIPData.VIPLevel);
        // Silver lasts one year from today.
        Assert.Equal(DateTime.Now.AddYears(1).Date, MainManager.s_VIPData.ExpireDate.Date);
        // The server records arrive asynchronously, so the test waits up to 4 s for them.
        app.WaitFor(() => Accounts.Server.Lookup(phone).purchases.Count == 1 && Accounts.Server.DiscountRecords.ContainsKey("VIP80"), "records", 4);
        var stored = Newtonsoft.Json.JsonConvert.DeserializeObject<VIPData>(Accounts.Server.Lookup(phone).vip);
        Assert.Equal(1, stored.VIPLevel);
        // The stored purchase id starts with WX1 followed by the phone number.
        Assert.StartsWith("WX1" + phone, Accounts.Server.Lookup(phone).purchases[0]);
        // The last discount record for VIP80 shows the fee of 292.
        Assert.Contains("\"TotalFee\":\"292\"", Accounts.Server.DiscountRecords["VIP80"].Last());
        Assert.True(UserCenter.instance.m_Btn_VIP_Silver.gameObject.activeSelf);
        Assert.StartsWith("至 " + DateTime.Now.AddYears(1).Year + "年", UserCenter.instance.m_Text_VIP_ExpireDate.text);

        // A VIP1 member pays the VIP2 price less the days left.
        app.Run("click m_Btn_Confirm_OneBtn", "click m_Btn_VIP_Silver");
        // TimeSpan.Days truncates, so just after purchase this is 364 or 365.
        int daysLeft = (MainManager.s_VIPData.ExpireDate - DateTime.Now).Days;
        // The upgrade price is 2680 minus the days left. For example, 365 days left gives 现价
        // 2315元/年.
        Assert.Equal($"现价 {2680 - daysLeft}元/年", App.Text(c_Pay + "Text_DiscountPrice_Golden"));
        Assert.True(App.Active(c_Pay + "Image_Strikethrough_Golden"));
        app.Run("click Btn_PayGolden");
        app.WaitForNotice("支付已取消");
        // The logged amount matches the credited price, formatted with two decimals.
        Assert.Contains(Accounts.Output, l => l.StartsWith("pay order WXC" + phone) && l.EndsWith($": {2680 - daysLeft}.00 yuan"));
    }
}
