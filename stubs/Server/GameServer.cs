// Stand-in for the game's account and payment server (not the real server): accounts in memory,
// requests and replies in the app's own message format (MsgData, MsgMaker), verification codes
// printed to the output in place of the SMS, discount codes from the command line, and a payment
// port that answers the order with WeChat Pay parameters computed from it. It grants no VIP itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

public class GameServer
{
    public const int c_AccountPort = 13000, c_PayPort = 1113;

    private class Account
    {
        public string Password;
        public string Data = "Null", VipData = "Null";
        public List<string> Purchases = new List<string>();
    }

    private readonly Dictionary<string, Account> m_Accounts = new Dictionary<string, Account>();
    private readonly Dictionary<string, string> m_Codes = new Dictionary<string, string>();
    private readonly Dictionary<string, float> m_Discounts;
    private readonly Random m_Random = new Random();
    private readonly Action<string> m_Output;

    /// <summary>Discount records received, by code.</summary>
    public readonly Dictionary<string, List<string>> DiscountRecords = new Dictionary<string, List<string>>();

    public GameServer(Dictionary<string, float> discounts, Action<string> output)
    {
        m_Discounts = discounts;
        m_Output = output;
    }

    public void Start(IPAddress address)
    {
        Listen(address, c_AccountPort, ServeAccounts);
        Listen(address, c_PayPort, ServePayment);
        m_Output($"listening on {address}:{c_AccountPort} (accounts) and {address}:{c_PayPort} (payment)");
    }

    /// <summary>An account's stored state, by phone number (for tests and the log).</summary>
    public (string data, string vip, List<string> purchases) Lookup(string phone)
    {
        lock (m_Accounts)
        {
            var a = m_Accounts[Encrypt(phone)];
            return (a.Data, a.VipData, a.Purchases.ToList());
        }
    }

    private static string Encrypt(string s) => SecurityManager.DESEncrypt(s, SecurityManager.c_Pss);
    private static string Decrypt(string s) => SecurityManager.DESDecrypt(s, SecurityManager.c_Pss);

    private void Listen(IPAddress address, int port, Func<string, string> serve)
    {
        var listener = new TcpListener(address, port);
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); } catch { return; }
                new Thread(() => Connection(client, serve, port == c_PayPort)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
    }

    /// <summary>Reads messages (each ends with &lt;EOM&gt;, or is one read on the payment port) and writes the replies.</summary>
    private void Connection(TcpClient client, Func<string, string> serve, bool wholeReads)
    {
        using (client)
        {
            var stream = client.GetStream();
            var buffer = new byte[4096];
            string pending = "";
            try
            {
                int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending += Encoding.UTF8.GetString(buffer, 0, n);
                    while (wholeReads ? pending.Length > 0 : pending.Contains("<EOM>"))
                    {
                        int end = wholeReads ? pending.Length : pending.IndexOf("<EOM>") + 5;
                        string reply = serve(pending.Substring(0, end));
                        pending = pending.Substring(end);
                        if (reply != null)
                        {
                            var bytes = Encoding.UTF8.GetBytes(reply);
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
            }
            catch (Exception e) when (e is System.IO.IOException || e is SocketException || e is ObjectDisposedException) { }
        }
    }

    private string ServeAccounts(string msg)
    {
        string F(int i) => MsgData.GetData(msg, i);
        lock (m_Accounts)
        {
            m_Accounts.TryGetValue(F(2) ?? "", out var account);
            switch (MsgData.GetMsgType(msg))
            {
                case MsgType.Request_PhoneExist:
                    return MsgData.ResponseMsg(MsgType.Response_PhoneExist, account != null);
                case MsgType.Request_GetVerifyCode:
                    string code = m_Random.Next(0, 1000000).ToString("000000");
                    m_Codes[F(2)] = code;
                    m_Output($"verification code for {Decrypt(F(2))}: {code}");
                    return MsgData.ResponseMsg(MsgType.Response_GetVerifyCode, true);
                case MsgType.Request_Register:
                    bool registered = account == null && CodeHolds(F(2), F(4));
                    if (registered) m_Accounts[F(2)] = new Account { Password = F(3) };
                    m_Output($"register {Decrypt(F(2))}: {(registered ? "done" : "refused")}");
                    return MsgData.ResponseMsg(MsgType.Response_Register, registered);
                case MsgType.Request_ChangePassword:
                    bool changed = account != null && CodeHolds(F(2), F(4));
                    if (changed) account.Password = F(3);
                    m_Output($"change password {Decrypt(F(2))}: {(changed ? "done" : "refused")}");
                    return MsgData.ResponseMsg(MsgType.Response_ChangePassword, changed);
                case MsgType.Request_Login:
                    m_Accounts.TryGetValue(F(3) ?? "", out account);
                    var result = account == null ? LoginResult.NoRegister : account.Password == F(4) ? LoginResult.Success : LoginResult.IncorrectInfo;
                    m_Output($"login {Decrypt(F(3))}: {result}");
                    return MsgData.ResponseMsg_Login(result);
                case MsgType.Request_VerifyAccount:
                    m_Accounts.TryGetValue(F(3) ?? "", out account);
                    return MsgData.ResponseMsg(MsgType.Response_VerifyAccount, account != null && account.Password == F(4));
                case MsgType.Request_GetAccountData:
                    return MsgData.ResponseMsg_GetAccountData(account?.Data ?? "Null");
                case MsgType.Request_UpdateAccountData:
                    if (account != null) account.Data = F(3);
                    return MsgData.ResponseMsg(MsgType.Response_UpdateAccountData, account != null);
                case MsgType.Request_GetUserVIPData:
                    return MsgData.ResponseMsg_GetUserVIPData(account?.VipData ?? "Null");
                case MsgType.Request_SetUserVIPData:
                    if (account != null) account.VipData = F(3);
                    m_Output($"VIP data of {Decrypt(F(2))}: {F(3)}");
                    var maker = new MsgMaker();
                    maker.Add(MsgType.Response_SetUserVIPData);
                    maker.Add(F(3));
                    return maker.GetResult();
                case MsgType.Request_AddUserPurchaseRecord:
                    string record = string.Join(MsgMaker.c_SplitSymbol, msg.Split(MsgMaker.c_SplitSymbol).Skip(3).SkipLast(1));
                    account?.Purchases.Add(record);
                    m_Output($"purchase of {Decrypt(F(2))}: {record}");
                    return MsgData.ResponseMsg(MsgType.Response_AddUserPurchaseRecord, account != null);
                case MsgType.Request_AddDiscountPurchaseRecord:
                    if (!DiscountRecords.ContainsKey(F(2))) DiscountRecords[F(2)] = new List<string>();
                    DiscountRecords[F(2)].Add(F(3));
                    m_Output($"discount {F(2)} used: {F(3)}");
                    return MsgData.ResponseMsg(MsgType.Response_AddDiscountPurchaseRecord, true);
                case MsgType.Request_GetDiscountInfo:
                    return MsgData.ResponseMsg_GetDiscountInfo(m_Discounts.TryGetValue(F(2) ?? "", out var rate) ? rate.ToString(System.Globalization.CultureInfo.InvariantCulture) : "-1");
                case MsgType.Request_Quit:
                    return null;
                default:
                    m_Output("unreadable message: " + msg);
                    return null;
            }
        }
    }

    /// <summary>The code (encrypted by the client) equals the last one made for the phone; a code is used once.</summary>
    private bool CodeHolds(string phone, string encryptedCode)
    {
        if (!m_Codes.TryGetValue(phone, out var code) || encryptedCode != Encrypt(code)) return false;
        m_Codes.Remove(phone);
        return true;
    }

    /// <summary>FDCWeChatPay|order|body|payType|vipLevel|expireDate|discountRate → the parameters the WeChat SDK takes.</summary>
    private string ServePayment(string msg)
    {
        var f = msg.Split('|');
        if (f.Length < 7 || f[0] != "FDCWeChatPay") return "error";
        float rate = float.TryParse(f[6], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var r) ? r : 1;
        int price = f[3] == "1" ? WeChatManager.c_VIP1_BasicPrice : WeChatManager.c_VIP2_BasicPrice;
        // A VIP1 member's golden order: the VIP2 price less the days left, as WeChatManager.GetFinalPrice shows it.
        if (f[3] != "1" && f[4] == "1" && DateTime.TryParse(f[5], out var expire) && expire > DateTime.Now) price -= (expire - DateTime.Now).Days;
        int fee = (int)Math.Round(price * rate * 100);
        // Every field is made up here: in WeChat Pay the prepay id comes back from WeChat's
        // unified order call, and the app id and merchant id are the ones WeChat issued. Here the
        // prepay id is only "prepay_" followed by the order number, and nothing is sent to WeChat.
        var pay = new WeChatPayData
        {
            appid = "wx-standin",
            mch_id = "standin",
            prepayid = "prepay_" + f[1],
            noncestr = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)),
            timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(),
            packageValue = "Sign=WXPay",
        };
        // The sign is an uppercase-hex MD5 of these fields plus total_fee, with no merchant key.
        // WeChat Pay's MD5 sign instead joins the app's fields sorted by name and ends the string
        // with the merchant's API key.
        pay.sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(
            $"appid={pay.appid}&noncestr={pay.noncestr}&package={pay.packageValue}&partnerid={pay.mch_id}&prepayid={pay.prepayid}&timestamp={pay.timestamp}&total_fee={fee}")));
        m_Output($"pay order {f[1]} ({f[2]}): {fee / 100.0:0.00} yuan");
        return JsonConvert.SerializeObject(pay);
    }
}
