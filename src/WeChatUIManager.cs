/*
 * Drives the VIP purchase panel: it shows base and discounted prices for the two tiers, takes a
 * discount code and starts a WeChat payment. ShowPaymentPanel resets the discount, wires the
 * silver button by the current VIP level and fills in the prices. A pay button then records the
 * order in WeChatManager's static fields, starts its listener and, after a short delay, sends a
 * pipe-separated payment request. The discount rate and the shown prices both pass through
 * UpdateDiscountPriceInfo, and the last code entered is kept in PlayerPrefs. Start looks up most
 * child references by name, and static members go through instance, which is set in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WeChatUIManager : MonoBehaviour
{
    public static WeChatUIManager instance;
    /// <summary>
    /// Fee string of the tier last chosen for payment, copied from m_ActualFee_VIP1 or
    /// m_ActualFee_VIP2.
    /// </summary>
    public static string s_TotalFee;

    /// <summary>
    /// Written by UpdateDiscountPriceInfo as either the full price or the price times the discount.
    /// </summary>
    private string m_ActualFee_VIP1;
    private string m_ActualFee_VIP2;
    [SerializeField] private RectTransform m_Panel_WeChatPay;
    private Text m_Text_VIP1_BasicPrice;
    private Text m_Text_VIP1_DiscountPrice;
    private Text m_Text_VIP2_BasicPrice;
    private Text m_Text_VIP2_DiscountPrice;
    private Image m_Image_Strikethrough_Silver;
    private Image m_Image_Strikethrough_Golden;
    [SerializeField] private Button m_Btn_PaySilver;
    [SerializeField] private Button m_Btn_PayGolden;
    [SerializeField] private Button m_Btn_Close;
    private Transform m_Panel_Discount;
    private Button m_Btn_OpenDiscountPanel;
    private Button m_Btn_CloseDiscountPanel;
    private Button m_Btn_Discount_Confirm;
    private InputField m_InputField_Discount;
    private WeChatComponent m_WeChatComponent;

    #region Setter
    /// <summary>
    /// Write-only shortcuts that push text into the price labels found in Start; used before Start
    /// has run they hit null fields and throw.
    /// </summary>
    public string BasicPrice_VIP1 { set { m_Text_VIP1_BasicPrice.text = value; } }
    public string ActualPrice_VIP1 { set { m_Text_VIP1_DiscountPrice.text = value; } }
    public string BasicPrice_VIP2 { set { m_Text_VIP2_BasicPrice.text = value; } }
    public string ActualPrice_VIP2 { set { m_Text_VIP2_DiscountPrice.text = value; } }
    #endregion

    public static string CurInputDiscountCode => instance.m_InputField_Discount.text;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The silver button is not wired here; ShowPaymentPanel rebinds it each time the panel opens.
    /// </summary>
    private void Start()
    {
        m_Text_VIP1_BasicPrice = gameObject.GetComponentInChildrenByName<Text>("Text_Price_Sliver");
        m_Text_VIP1_DiscountPrice = gameObject.GetComponentInChildrenByName<Text>("Text_DiscountPrice_Sliver");
        m_Text_VIP2_BasicPrice = gameObject.GetComponentInChildrenByName<Text>("Text_Price_Golden");
        m_Text_VIP2_DiscountPrice = gameObject.GetComponentInChildrenByName<Text>("Text_DiscountPrice_Golden");
        m_Image_Strikethrough_Silver = gameObject.GetComponentInChildrenByName<Image>("Image_Strikethrough_Sliver");
        m_Image_Strikethrough_Golden = gameObject.GetComponentInChildrenByName<Image>("Image_Strikethrough_Golden");
        m_Panel_Discount = gameObject.GetComponentInChildrenByName<Transform>("Panel_DiscountCode");
        m_Btn_OpenDiscountPanel = gameObject.GetComponentInChildrenByName<Button>("Btn_InputDiscountCode");
        m_Btn_CloseDiscountPanel = gameObject.GetComponentInChildrenByName<Button>("Btn_Close_Discount");
        m_Btn_Discount_Confirm = gameObject.GetComponentInChildrenByName<Button>("Btn_Confirm");
        m_InputField_Discount = gameObject.GetComponentInChildrenByName<InputField>("InputField_Discount");
        m_WeChatComponent = GameObject.Find("WeChatComponent").GetComponent<WeChatComponent>();

        m_Btn_PayGolden.onClick.AddListener(BtnEvent_StartPay_Golden);
        m_Btn_Close.onClick.AddListener(BtnEvent_ClosePanel);
        m_Btn_OpenDiscountPanel.onClick.AddListener(BtnEvent_OpenPanel_Discount);
        m_Btn_CloseDiscountPanel.onClick.AddListener(BtnEvent_ClosePanel_Discount);
        m_Btn_Discount_Confirm.onClick.AddListener(BtnEvent_SubmitDiscount);
        m_Btn_OpenDiscountPanel.gameObject.SetActive(true);
    }

    private void BtnEvent_StartPay_Silver()
    {
        string userAccountName = UIManager.instance.m_InputField_PC_UserName.text;
        // The Unix seconds build the request id, and the local-time digits below build the bill
        // number: WX1, the account, 14 digits and a trailing pipe.
        System.DateTimeOffset now = System.DateTime.UtcNow;
        string TimeStamp = now.ToUnixTimeSeconds().ToString();
        string curVIPLevel = MainManager.s_VIPData.VIPLevel.ToString();
        string curVIPExpireDate = MainManager.s_VIPData.ExpireDate.ToString();

        string strYear = System.DateTime.Now.Year.ToString("0000");
        string strMonth = System.DateTime.Now.Month.ToString("00");
        string strDay = System.DateTime.Now.Day.ToString("00");
        string strHour = System.DateTime.Now.Hour.ToString("00");
        string strMinute = System.DateTime.Now.Minute.ToString("00");
        string strSecond = System.DateTime.Now.Second.ToString("00");
        string date = strYear + strMonth + strDay + strHour + strMinute + strSecond;
        WeChatManager.s_CurPayType = 1;
        WeChatManager.s_CurPayBillNum = $"WX{1}{userAccountName}{date}|";
        WeChatManager.s_CurPayDate = System.DateTime.Now;
        NoticeManager.Show("等待服务器响应", NoticeType.Type_2);
        WeChatManager.StartListening();
        // The interpolated string is built only when the lambda runs, so s_CurPayType and
        // s_DiscountRate are read 0.88 seconds later, while the account, timestamp, level and
        // expiry were captured at click time. The fields, in order, are a fixed tag, the request
        // id, the item text, the pay type, the current VIP level, the current expiry and the
        // discount rate.
        StartReceivingMsg(() =>
        {
            WeChatManager.instance.RequirePay(
                $"FDCWeChatPay" +
                $"|WXC{userAccountName}{TimeStamp}" +
                $"|顺风耳普通VIP一年" +
                $"|{WeChatManager.s_CurPayType}" +
                $"|{curVIPLevel}" +
                $"|{curVIPExpireDate}" +
                $"|{WeChatManager.s_DiscountRate}");
        });
        BtnEvent_ClosePanel();
        // Assigned at once, before the delayed request is sent.
        s_TotalFee = m_ActualFee_VIP1;
    }

    /// <summary>
    /// Same flow as the silver purchase, but with pay type 2 and the second tier's fee.
    /// </summary>
    private void BtnEvent_StartPay_Golden()
    {
        string userAccountName = UIManager.instance.m_InputField_PC_UserName.text;
        System.DateTimeOffset now = System.DateTime.UtcNow;
        string TimeStamp = now.ToUnixTimeSeconds().ToString();
        string curVIPLevel = MainManager.s_VIPData.VIPLevel.ToString();
        string curVIPExpireDate = MainManager.s_VIPData.ExpireDate.ToString();

        string strYear = System.DateTime.Now.Year.ToString("0000");
        string strMonth = System.DateTime.Now.Month.ToString("00");
        string strDay = System.DateTime.Now.Day.ToString("00");
        string strHour = System.DateTime.Now.Hour.ToString("00");
        string strMinute = System.DateTime.Now.Minute.ToString("00");
        string strSecond = System.DateTime.Now.Second.ToString("00");
        string date = strYear + strMonth + strDay + strHour + strMinute + strSecond;
        WeChatManager.s_CurPayType = 2;
        WeChatManager.s_CurPayBillNum = $"WX{2}{userAccountName}{date}|";
        WeChatManager.s_CurPayDate = System.DateTime.Now;
        NoticeManager.Show("等待服务器响应", NoticeType.Type_2);
        WeChatManager.StartListening();
        StartReceivingMsg(() =>
        {
            WeChatManager.instance.RequirePay(
                $"FDCWeChatPay" +
                $"|WXC{userAccountName}{TimeStamp}" +
                $"|顺风耳超级VIP一年" +
                $"|{WeChatManager.s_CurPayType}" +
                $"|{curVIPLevel}" +
                $"|{curVIPExpireDate}" +
                $"|{WeChatManager.s_DiscountRate}");
        });
        BtnEvent_ClosePanel();
        s_TotalFee = m_ActualFee_VIP2;
    }

    private void StartReceivingMsg(UnityAction _action)
    {
        StartCoroutine(IStartReceivingMsg(_action));
    }

    /// <summary>
    /// Runs on this MonoBehaviour, so deactivating or destroying its GameObject before the delay
    /// ends means the request is never sent.
    /// </summary>
    private IEnumerator IStartReceivingMsg(UnityAction _action)
    {
        yield return new WaitForSeconds(0.88f);
        _action?.Invoke();
    }

    /// <summary>
    /// Does nothing until VIP data exists. Otherwise it clears the used code and resets to no
    /// discount. It then removes all listeners so that repeated openings don't stack purchase
    /// handlers on the silver button. At level 2 that button is greyed and only shows a notice.
    /// </summary>
    public static void ShowPaymentPanel()
    {
        if (MainManager.s_VIPData == null)
        {
            return;
        }
        WeChatManager.s_CurUsedDiscountCode = "";
        UpdateDiscountPriceInfo(0);
        instance.m_Btn_PaySilver.onClick.RemoveAllListeners();
        if (MainManager.s_VIPData.VIPLevel == 2)
        {
            instance.m_Btn_PaySilver.image.color = Color.gray;
            instance.m_Btn_PaySilver.onClick.AddListener(() =>
            {
                NoticeManager.Show("您当前为 VIP2，无需购买 VIP1", NoticeType.Type_1);
            });
        }
        else
        {
            instance.m_Btn_PaySilver.onClick.AddListener(instance.BtnEvent_StartPay_Silver);
        }
        // The second tier's labels are then overwritten from GetFinalPrice(2). A value above 365
        // that differs from 2680 shows as the current price under a struck-through 2680; anything
        // else shows as plain 2680.
        int vip2Fee = WeChatManager.GetFinalPrice(2);
        if (vip2Fee > 365 && vip2Fee != 2680)
        {
            instance.m_Image_Strikethrough_Silver.gameObject.SetActive(false);
            instance.m_Image_Strikethrough_Golden.gameObject.SetActive(true);
            instance.BasicPrice_VIP2 = $"原价 {2680}元/年";
            instance.ActualPrice_VIP2 = $"现价 {vip2Fee}元/年";
        }
        else
        {
            instance.m_Image_Strikethrough_Silver.gameObject.SetActive(false);
            instance.m_Image_Strikethrough_Golden.gameObject.SetActive(false);
            instance.BasicPrice_VIP2 = $"{2680}元/年";
            instance.ActualPrice_VIP2 = $"";
        }
        UIManager.instance.m_Panel_WXPay.SetActive(true);
    }

    /// <summary>
    /// Only a rate strictly between 0 and 1 counts as a discount; 0, negatives and 1 or more reset
    /// the rate to 1 and show plain prices. Example: 0.5 gives fees of 182.5 and 1340, with both
    /// base prices struck through.
    /// </summary>
    public static void UpdateDiscountPriceInfo(float _discount)
    {
        if (_discount > 0 && _discount < 1)
        {
            WeChatManager.s_DiscountRate = _discount;
            instance.m_Image_Strikethrough_Silver.gameObject.SetActive(true);
            instance.m_Image_Strikethrough_Golden.gameObject.SetActive(true);
            instance.m_ActualFee_VIP1 = (365f * _discount).ToString();
            instance.m_ActualFee_VIP2 = (2680f * _discount).ToString();
            instance.BasicPrice_VIP1 = $"原价 {365}元/年";
            instance.BasicPrice_VIP2 = $"原价 {2680}元/年";
            instance.ActualPrice_VIP1 = $"现价 {365 * _discount}元/年";
            instance.ActualPrice_VIP2 = $"现价 {2680 * _discount}元/年";
        }
        else
        {
            WeChatManager.s_DiscountRate = 1;
            instance.m_Image_Strikethrough_Silver.gameObject.SetActive(false);
            instance.m_Image_Strikethrough_Golden.gameObject.SetActive(false);
            instance.m_ActualFee_VIP1 = 365.ToString();
            instance.m_ActualFee_VIP2 = 2680.ToString();
            instance.BasicPrice_VIP1 = $"{365}元/年";
            instance.BasicPrice_VIP2 = $"{2680}元/年";
            instance.ActualPrice_VIP1 = $"";
            instance.ActualPrice_VIP2 = $"";
        }
    }

    /// <summary>
    /// Stores the current input under the DiscountCode key; GetLastDiscountCode returns an empty
    /// string when nothing has been saved.
    /// </summary>
    public static void SaveDiscountCode()
    {
        PlayerPrefs.SetString("DiscountCode", instance.m_InputField_Discount.text);
    }

    public static string GetLastDiscountCode()
    {
        return PlayerPrefs.GetString("DiscountCode");
    }

    private void BtnEvent_ClosePanel()
    {
        UIManager.instance.m_Panel_WXPay.SetActive(false);
    }

    /// <summary>
    /// Empty input is rejected with a notice; otherwise the code goes to LoginManager with a
    /// callback that does nothing.
    /// </summary>
    private void BtnEvent_SubmitDiscount()
    {
        if (string.IsNullOrEmpty(m_InputField_Discount.text))
        {
            NoticeManager.Show("请输入优惠码", NoticeType.Type_1);
            return;
        }
        LoginManager.SendGetDiscountInfoRequest(m_InputField_Discount.text, () => { });
    }

    /// <summary>
    /// Prefills the field with the last saved code each time the discount panel opens.
    /// </summary>
    private void BtnEvent_OpenPanel_Discount()
    {
        m_InputField_Discount.text = GetLastDiscountCode();
        m_Panel_Discount.gameObject.SetActive(true);
    }

    public void BtnEvent_ClosePanel_Discount()
    {
        m_Panel_Discount.gameObject.SetActive(false);
    }
}
