/*
 * Starts one GameServer on the loopback address the first time Accounts is used and collects every
 * line it prints in Output. The verification codes are read back from those lines with a regular
 * expression. The account helpers drive an App through its panels with the same Run commands the
 * tests use. ChangePasswordElsewhere bypasses the app and sends encrypted protocol messages over a
 * plain TCP connection.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The server stand-in, started once for the test run, and the account steps the jobs share.</summary>
public static class Accounts
{
    public static readonly ConcurrentQueue<string> Output = new ConcurrentQueue<string>();
    /// <summary>
    /// A static initializer, so Start runs once per test run, when Accounts is first touched.
    /// </summary>
    public static readonly GameServer Server = Start();
    private static int s_Next = 1000;

    private static GameServer Start()
    {
        var server = new GameServer(new Dictionary<string, float> { ["VIP80"] = 0.8f }, Output.Enqueue);
        server.Start(IPAddress.Loopback);
        return server;
    }

    /// <summary>
    /// Phones run 13800001000, 13800001001 and so on, unique within one run.
    /// </summary>
    public static string NewPhone() => "1380000" + (s_Next++).ToString("0000");

    /// <summary>The last verification code the server printed for the phone.</summary>
    public static string CodeFor(string phone) => Codes(phone).LastOrDefault();

    /// <summary>
    /// Every matching line in the order printed, so several requests for one phone yield several
    /// codes. CodeFor gives null when there is none.
    /// </summary>
    private static List<string> Codes(string phone) =>
        Output.Select(l => Regex.Match(l, "verification code for " + phone + ": (\\d{6})")).Where(m => m.Success).Select(m => m.Groups[1].Value).ToList();

    /// <summary>Fills the register or change-password panel up to a received code.</summary>
    public static void FillPanel(App app, string phone, string password)
    {
        app.Run("type m_IF_Register_Phone " + phone);
        app.WaitFor(() => App.Get<UnityEngine.UI.Button>("RegisterManager/m_Panel_RegisterRoot/m_Btn_Register_VerifyCode").interactable, "phone check");
        // Counting first makes the wait below see a new code, not one that an earlier request for
        // the same phone left in Output.
        int before = Codes(phone).Count;
        app.Run("type m_IF_Register_Password " + password, "type m_IF_Register_PasswordRepeat " + password, "click m_Btn_Register_VerifyCode");
        app.WaitFor(() => Codes(phone).Count > before, "code");
    }

    public static string Register(App app, string phone = null, string password = "secret1")
    {
        phone ??= NewPhone();
        app.Run("click m_Btn_Register");
        FillPanel(app, phone, password);
        app.Run("type m_IF_Register_VerifyCode " + CodeFor(phone), "click m_Btn_Register_Register");
        app.WaitForNotice("注册成功！");
        app.Run("click m_Btn_Confirm_OneBtn");
        return phone;
    }

    public static void LogIn(App app, string phone, string password = "secret1")
    {
        app.Run("type m_InputField_PC_UserName " + phone, "type m_InputField_PC_UserPassword " + password, "click Btn_Login");
        app.WaitFor(() => UIManager.instance.m_PC_Page_MainMenu.activeSelf && App.Notice() == null, "main menu");
        app.Run("wait 0.05");
    }

    /// <summary>Another device changes the password, speaking the protocol directly.</summary>
    public static void ChangePasswordElsewhere(string phone, string password)
    {
        static string Enc(string s) => SecurityManager.DESEncrypt(s, SecurityManager.c_Pss);
        // One connection per message, and a single read of up to 1024 bytes is taken as the whole
        // reply.
        static string Send(string msg)
        {
            using var client = new System.Net.Sockets.TcpClient("127.0.0.1", GameServer.c_AccountPort);
            var stream = client.GetStream();
            var bytes = System.Text.Encoding.UTF8.GetBytes(msg);
            stream.Write(bytes, 0, bytes.Length);
            var buffer = new byte[1024];
            return System.Text.Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
        }
        // The code request goes first. The change-password message then carries the last code the
        // server printed for the phone.
        Send(MsgData.RequestMsg_GetVerifyCode(Enc(phone)));
        Assert.True(MsgData.GetResponseBool(Send(MsgData.RequestMsg_ChangePassword(Enc(phone), Enc(password), Enc(CodeFor(phone))))));
    }

    /// <summary>A started app with a new account, logged in.</summary>
    public static (App app, string phone) LoggedIn()
    {
        var app = new App();
        app.Run("wait 0.1");
        string phone = Register(app);
        LogIn(app, phone);
        return (app, phone);
    }
}
