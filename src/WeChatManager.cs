/*
 * Handles VIP purchases through WeChat Pay. StartListening opens a TCP connection to the server
 * and waits for its reply, and RequirePay sends a payment request string over that connection. A
 * reply holding payment parameters goes to WeChatComponent to open payment, and WeChatPayCallback
 * then receives the result. On success it raises the shared VIP level and expiry, saves them and
 * records the purchase. Static fields carry the current pay type, bill number and date between
 * these steps, and GetFinalPrice computes the charge.
 */
using System;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 微信授权数据
/// </summary>
[Serializable]
public class WeChatData
{
    public string access_token;
    public string expires_in;
    public string refresh_token;
    public string openid;
    public string scope;
}

/// <summary>
/// 微信用户数据
/// </summary>
[Serializable]
public class WeChatUserData
{
    public string openid;
    public string nickname;
    public int sex;
    public string province;
    public string city;
    public string country;
    public string headimgurl;
    public string[] privilege;
    public string unionid;
}

/// <summary>
/// 微信支付数据
/// </summary>
[Serializable]
public class WeChatPayData
{
    /// <summary>
    /// Filled by JsonUtility.FromJson in Receive, which matches these field names to the JSON keys
    /// exactly.
    /// </summary>
    public string appid;
    public string mch_id;
    public string prepayid;
    public string noncestr;
    public string timestamp;
    public string packageValue;
    public string sign;
}

/// <summary>
/// 微信支付管理器
/// </summary>
public class WeChatManager : MonoBehaviour
{
    /// <summary>
    /// 单件实例
    /// </summary>
    public static WeChatManager instance;

    /// <summary>
    /// 服务器IP
    /// </summary>
    public static readonly string c_ServerIP = LoginManager.c_IPAddress;
    /// <summary>
    /// 服务器端口
    /// </summary>
    public const int c_ServerPort = 1113;
    /// <summary>
    /// VIP1级的基础价格
    /// </summary>
    public const int c_VIP1_BasicPrice = 365;
    /// <summary>
    /// VIP2级的基础价格
    /// </summary>
    public const int c_VIP2_BasicPrice = 2680;
    /// <summary>
    /// 当前使用的折扣比例
    /// </summary>
    public static float s_DiscountRate = 1;
    /// <summary>
    /// 当前使用的折扣码
    /// </summary>
    public static string s_CurUsedDiscountCode = "";
    /// <summary>
    /// 当前支付类型 1.VIP1级 2.VIP2级
    /// </summary>
    public static int s_CurPayType;
    /// <summary>
    /// 当前支付的账单编号
    /// </summary>
    public static string s_CurPayBillNum;
    /// <summary>
    /// 当前支付日期
    /// </summary>
    public static DateTime s_CurPayDate;

    /// <summary>
    /// 服务器连接
    /// </summary>
    private TcpClient m_TcpClient;
    /// <summary>
    /// 微信组件
    /// </summary>
    private WeChatComponent m_WeChatComponent;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Requires a GameObject named WeChatComponent in the scene. Registering here is what
        // routes payment results to WeChatPayCallback.
        m_WeChatComponent = GameObject.Find("WeChatComponent").GetComponent<WeChatComponent>();
        //注册支付结果回调
        m_WeChatComponent.weChatPayCallback += WeChatPayCallback;
    }

    /// <summary>
    /// 请求微信支付
    /// </summary>
    public async void RequirePay(string _payStr)
    {
        try
        {
            // m_TcpClient is created only in Connect, so StartListening must have run first. When
            // not connected, nothing is sent or logged.
            if (m_TcpClient.Connected)
            {
                byte[] message = Encoding.UTF8.GetBytes(_payStr);
                // The whole string is sent as UTF-8 bytes with no framing or terminator.
                await m_TcpClient.GetStream().WriteAsync(message, 0, message.Length);
                Debug.Log("发送成功,请求支付参数");
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("发送异常:" + ex.Message);
        }
    }

    public static void StartListening()
    {
        // Starts the asynchronous connect and returns at once. The connection is ready only after
        // ConnectAsync completes.
        instance.Connect();
    }

    /// <summary>
    /// 连接服务器
    /// </summary>
    private async void Connect()
    {
        // Each call creates a new client that replaces any previous one.
        m_TcpClient = new TcpClient();
        try
        {
            await m_TcpClient.ConnectAsync(c_ServerIP, c_ServerPort);
            // Not awaited. Receive starts waiting for the server's reply as soon as the connection
            // is up.
            Receive();
        }
        catch (Exception ex)
        {
            Debug.LogError("连接异常:" + ex.Message);
        }
    }

    /// <summary>
    /// 接收数据
    /// </summary>
    private async void Receive()
    {
        try
        {
            if (m_TcpClient.Connected)
            {
                byte[] buffer = new byte[1024];
                // Reads a single chunk of at most 1024 bytes and treats it as one whole message.
                // Only one reply is handled per Receive call.
                int count = await m_TcpClient.GetStream().ReadAsync(buffer, 0, buffer.Length);
                string falgGet = Encoding.UTF8.GetString(buffer, 0, count);



                // Replies are told apart by exact text: "error", the two payment-result strings,
                // and otherwise a JSON object of payment parameters.
                if (Equals(falgGet, "error"))
                {
                    Debug.LogError("Receive:error");
                    return;
                }

                //支付结果
                if (Equals(falgGet, "支付成功") || Equals(falgGet, "支付失败"))
                {
                    Debug.Log("异步通知结果:" + falgGet);
                    return;
                }

                //解析成支付参数
                WeChatPayData payData = JsonUtility.FromJson<WeChatPayData>(falgGet);
                // The parsed fields go to WeChatComponent to open payment. The outcome arrives
                // later through WeChatPayCallback.
                m_WeChatComponent.WeChatPay(payData.appid, payData.mch_id, payData.prepayid, payData.noncestr, payData.timestamp, payData.sign);
            }
        }
        catch (Exception ex)
        {
            // Failures are logged, not rethrown, because an async void method has no caller to
            // receive them.
            Debug.LogError("接收异常:" + ex.Message);
        }
    }

    /// <summary>
    /// 微信支付结果回调(0:表示成功.-1:表示失败.-2:表示取消.)
    /// </summary>
    /// <param name="state"></param>
    private void WeChatPayCallback(int state)
    {
        string result = "";
        // The loading notice is closed for every outcome before the result is handled.
        NoticeManager.Close();
        switch (state)
        {
            case 0:
                result = "成功";
                // s_CurPayType must be set before payment starts. A type other than 1 or 2 changes
                // no VIP data but still opens the main menu and sends the purchase record.
                switch (s_CurPayType)
                {
                    case 1:
                        // A current level other than 0–2 leaves the data unchanged, yet success is
                        // still shown and the data is still sent.
                        switch (MainManager.s_VIPData.VIPLevel)
                        {
                            case 0:
                                MainManager.s_VIPData.VIPLevel = 1;
                                MainManager.s_VIPData.ExpireDate = DateTime.Now.AddYears(1);
                                break;
                            // Renewing VIP1 extends from the current expiry while it is still in
                            // the future, otherwise from now. For example, an expiry 30 days ahead
                            // becomes one year and 30 days ahead.
                            case 1:
                                MainManager.s_VIPData.VIPLevel = 1;
                                if (MainManager.s_VIPData.ExpireDate > DateTime.Now)
                                {
                                    MainManager.s_VIPData.ExpireDate = MainManager.s_VIPData.ExpireDate.AddYears(1);
                                }
                                else
                                {
                                    MainManager.s_VIPData.ExpireDate = DateTime.Now.AddYears(1);
                                }
                                break;
                            // Buying VIP1 while already VIP2 keeps level 2 and extends its expiry
                            // the same way.
                            case 2:
                                MainManager.s_VIPData.VIPLevel = 2;
                                if (MainManager.s_VIPData.ExpireDate > DateTime.Now)
                                {
                                    MainManager.s_VIPData.ExpireDate = MainManager.s_VIPData.ExpireDate.AddYears(1);
                                }
                                else
                                {
                                    MainManager.s_VIPData.ExpireDate = DateTime.Now.AddYears(1);
                                }
                                break;
                        }
                        NoticeManager.Show("购买成功！", NoticeType.Type_1);
                        LoginManager.SendSetVIPDataRequest(MainManager.s_VIPData);
                        break;
                    case 2:
                        switch (MainManager.s_VIPData.VIPLevel)
                        {
                            case 0:
                                MainManager.s_VIPData.VIPLevel = 2;
                                MainManager.s_VIPData.ExpireDate = DateTime.Now.AddYears(1);
                                break;
                            // Upgrading from VIP1 restarts the year from now. The leftover VIP1
                            // days were already taken off the price in GetFinalPrice.
                            case 1:
                                MainManager.s_VIPData.VIPLevel = 2;
                                MainManager.s_VIPData.ExpireDate = DateTime.Now.AddYears(1);
                                break;
                            case 2:
                                MainManager.s_VIPData.VIPLevel = 2;
                                if (MainManager.s_VIPData.ExpireDate > DateTime.Now)
                                {
                                    MainManager.s_VIPData.ExpireDate = MainManager.s_VIPData.ExpireDate.AddYears(1);
                                }
                                else
                                {
                                    MainManager.s_VIPData.ExpireDate = DateTime.Now.AddYears(1);
                                }
                                break;
                        }
                        NoticeManager.Show("购买成功！", NoticeType.Type_1);
                        LoginManager.SendSetVIPDataRequest(MainManager.s_VIPData);
                        break;
                }
                UIManager.instance.BtnEvent_OpenPage_MainMenu();
                UserCenter.UpdateUserVIPState();
                // The record format is bill number|pay type|date, with the date in DateTime's
                // default string form.
                string newPurchaseRecord = string.Format("{0}|{1}|{2}", s_CurPayBillNum, s_CurPayType, s_CurPayDate);
                // The purchase record is sent after one second and the discount purchase after
                // two, so the two requests go out one second apart.
                LoginManager.ExecuteDelay(1f, () => { LoginManager.SendAddPurchaseDataRequest(newPurchaseRecord); });
                LoginManager.ExecuteDelay(2f, () => { LoginManager.SendAddDiscountPurchaseDataRequest(); });
                break;
            case -1:
                result = "失败";
                NoticeManager.Show("支付失败，请确认未扣款后再重试", NoticeType.Type_1);
                break;
            case -2:
                result = "取消";
                NoticeManager.Show("支付已取消", NoticeType.Type_1);
                break;
            // Any other state code shows nothing and logs an empty result.
            default:
                break;
        }
        Debug.Log("同步通知结果:" + result);
    }

    /// <summary>
    /// 获取最终实付价格
    /// </summary>
    /// <param name="_payType">支付类型</param>
    /// <returns></returns>
    public static int GetFinalPrice(int _payType)
    {
        // Starts from the VIP2 price, so any pay type other than 1 is priced as VIP2.
        int payMoney = c_VIP2_BasicPrice;
        if (_payType == 1)
        {
            payMoney = c_VIP1_BasicPrice;
        }
        else
        {
            //2级支付可能存在补差价
            if (MainManager.s_VIPData.VIPLevel == 1)
            {
                DateTime expireDate = MainManager.s_VIPData.ExpireDate;
                if (expireDate > DateTime.Now)
                {
                    // Days counts whole days left, rounded down. An expiry 100.5 days away gives
                    // 100, so the upgrade costs 2680 - 100 = 2580. An expired VIP1 pays the full
                    // price.
                    int remainingDays = (expireDate.Subtract(DateTime.Now)).Days;
                    payMoney = c_VIP2_BasicPrice - remainingDays;//VIP2价格减去VIP1剩余天数的折扣
                }
                else
                {
                    payMoney = c_VIP2_BasicPrice;
                }
            }
            else
            {
                payMoney = c_VIP2_BasicPrice;
            }
        }

        return payMoney;
    }
}
