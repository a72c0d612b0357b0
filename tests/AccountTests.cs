/*
 * Drives the whole app through App.Run commands against the shared server from Accounts, checking
 * what the register, change-password and login screens show and what survives a restart or a
 * logout. Each test builds its own App. A new App over an earlier one's Data folder imitates a
 * later start of the same install, while new App() starts with nothing saved. Steps that depend on
 * a server reply use WaitFor or WaitForNotice, whereas checks the app makes by itself are asserted
 * right after typing.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs that talk to the server stand-in: register, change password, log in, back to login, user centre.
public class AccountTests
{
    /// <summary>
    /// Register and change password open this same panel and only the title text tells them apart,
    /// so these field paths serve both tests.
    /// </summary>
    private const string c_Panel = "RegisterManager/m_Panel_RegisterRoot/";

    [Fact]
    public void RegisterChecksPhoneAndPasswordsAndNeedsTheServersCode()
    {
        var app = new App();
        app.Run("wait 0.1", "click m_Btn_Register");
        Assert.Equal("注  册", App.Text(c_Panel + "m_Text_Title"));
        // The invalid-phone message is asserted straight after typing, with no wait. Whether a
        // number is already registered is only known later, from the server.
        app.Run("type m_IF_Register_Phone 12345678901");
        Assert.Equal("手机号码无效", App.Text(c_Panel + "m_Text_Register_VerifyResult"));
        app.Run("type m_IF_Register_Password abc");
        Assert.Equal("密码最少为 6 位", App.Text(c_Panel + "m_Text_Register_PasswordVerifyResult"));
        app.Run("type m_IF_Register_Password secret1", "type m_IF_Register_PasswordRepeat secret2");
        Assert.Equal("两次输入的密码不一致", App.Text(c_Panel + "m_Text_Register_PasswordRepeatVerifyResult"));

        // The 138 prefix is swapped for 193 and the rest kept, e.g. 13800001000 becomes
        // 19300001000, so the number stays unique in the run while checking that a 19x prefix
        // passes.
        string phone = "193" + Accounts.NewPhone().Substring(3);   // a 19x number
        Accounts.FillPanel(app, phone, "secret1");
        Assert.Equal("手机号码未被注册", App.Text(c_Panel + "m_Text_Register_VerifyResult"));
        Assert.EndsWith("秒后重新发送", App.Text(c_Panel + "m_Btn_Register_VerifyCode/Text"));
        string code = Accounts.CodeFor(phone);
        // Picks a code that surely differs from the real one: 111111 when the server happened to
        // send 000000, else 000000.
        app.Run("type m_IF_Register_VerifyCode " + (code == "000000" ? "111111" : "000000"), "click m_Btn_Register_Register");
        app.WaitForNotice("验证码不正确，注册失败！");
        app.Run("click m_Btn_Confirm_OneBtn", "type m_IF_Register_VerifyCode " + code, "click m_Btn_Register_Register");
        app.WaitForNotice("注册成功！");
        Assert.False(App.Active("RegisterManager/m_Panel_RegisterRoot"));

        app.Run("click m_Btn_Confirm_OneBtn", "click m_Btn_Register", "type m_IF_Register_Phone " + phone);
        // Retyping the now registered phone needs the server's answer, hence WaitFor rather than
        // Assert.
        app.WaitFor(() => App.Text(c_Panel + "m_Text_Register_VerifyResult") == "手机号码已被注册");
    }

    [Fact]
    public void ChangePasswordInTheSamePanelThenTheNewPasswordLogsIn()
    {
        var app = new App();
        app.Run("wait 0.1");
        string phone = Accounts.Register(app);
        app.Run("click m_Btn_ChangePassword");
        Assert.Equal("修改密码", App.Text(c_Panel + "m_Text_Title"));
        Accounts.FillPanel(app, phone, "newpass9");
        // Here the phone must already exist: change password wants the phone-valid message, where
        // registering wanted the not-registered one.
        Assert.Equal("手机号码有效", App.Text(c_Panel + "m_Text_Register_VerifyResult"));
        app.Run("type m_IF_Register_VerifyCode " + Accounts.CodeFor(phone), "click m_Btn_Register_Register");
        app.WaitForNotice("修改密码成功！");
        app.Run("click m_Btn_Confirm_OneBtn");
        Accounts.LogIn(app, phone, "newpass9");
    }

    [Fact]
    public void LogInFailsWithWrongPasswordOrUnknownPhoneAndEnterLogsIn()
    {
        var app = new App();
        app.Run("wait 0.1");
        string phone = Accounts.Register(app);
        // A wrong password and an unregistered phone give two different notices. Each notice is
        // closed with the one-button confirm before the next try.
        app.Run("type m_InputField_PC_UserName " + phone, "type m_InputField_PC_UserPassword wrong99", "click Btn_Login");
        app.WaitForNotice("账号或密码不正确");
        app.Run("click m_Btn_Confirm_OneBtn", "type m_InputField_PC_UserName " + Accounts.NewPhone(), "click Btn_Login");
        app.WaitForNotice("未注册账号，请先注册再登录");
        app.Run("click m_Btn_Confirm_OneBtn", "type m_InputField_PC_UserName " + phone, "type m_InputField_PC_UserPassword secret1", "key Return");
        app.WaitFor(() => UIManager.instance.m_PC_Page_MainMenu.activeSelf, "main menu");
        app.WaitFor(() => App.Notice() == null, "notices closed");
        Assert.Equal(0, MainManager.s_VIPData.VIPLevel);
        Assert.Equal(DateTime.Today, UserCenter.s_CurLearningData.Date.Date);
        Assert.False(App.Active("Canvas_UI/Panel_UI_PC/Page_PC_Login"));
    }

    [Fact]
    public void RememberedPasswordAndSavedAccountComeBackNextStart()
    {
        var app = new App();
        app.Run("wait 0.1");
        string phone = Accounts.Register(app);
        app.Run("set m_Toggle_PC_RememberPassword on");
        Accounts.LogIn(app, phone);

        // Same data folder, so what the first run saved is read back at this start and no privacy
        // panel appears.
        var next = new App(app.Data);
        next.Run("wait 0.1");
        Assert.Equal(phone, App.Get<UnityEngine.UI.InputField>("Canvas_UI/Panel_UI_PC/Page_PC_Login/m_InputField_PC_UserName").text);
        Assert.Equal("secret1", App.Get<UnityEngine.UI.InputField>("Canvas_UI/Panel_UI_PC/Page_PC_Login/m_InputField_PC_UserPassword").text);
        Assert.False(App.Active("PrivacyPolicyHandler/m_Panel_Content"));

        next.Run("set m_Toggle_PC_RememberPassword off");
        Accounts.LogIn(next, phone);
        // Also built on app.Data, as the second start was. After that start logged in with
        // remember-password off, the password field is expected empty.
        var third = new App(app.Data);
        third.Run("wait 0.1");
        Assert.Equal("", App.Get<UnityEngine.UI.InputField>("Canvas_UI/Panel_UI_PC/Page_PC_Login/m_InputField_PC_UserPassword").text);
    }

    [Fact]
    public void BackToLoginAsksThenReturnsToTheLoginPage()
    {
        var (app, _) = Accounts.LoggedIn();
        app.Run("call UIManager.BtnEvent_BackToLogin");
        Assert.Equal("是否返回登录界面？", App.Notice());
        app.Run("click m_Btn_Confirm_TwoBtn");
        Assert.True(UIManager.instance.m_PC_Page_Login.activeSelf);
        Assert.False(UIManager.instance.m_PC_Page_MainMenu.activeSelf);
        Assert.False(LoginManager.instance.IsLogined);
        // Over a minute is let pass, so a minute timer still running would have counted once.
        app.Run("wait 61");
        Assert.Equal(0u, UserCenter.s_CurLearningData.LDT);   // the minute timers stopped with the logout
    }

    [Fact]
    public void UserCentreShowsStatsCalendarAndSavesLearnedMinutes()
    {
        var (app, phone) = Accounts.LoggedIn();
        app.Run("click Btn_Main", "click Btn_UserCenter");
        const string uc = "UserCenter/m_ContainerRoot/";
        Assert.Equal(phone, App.Text(uc + "m_Text_Account"));
        Assert.Equal("1", App.Text(uc + "m_Text_SignInCount"));
        Assert.Equal("0", App.Text(uc + "m_Text_LearnedCount"));
        Assert.Equal("已学习0分钟", App.Text(uc + "m_TaskSing/m_Text_HasLearnedTime"));
        Assert.True(App.Active(uc + "m_UpdateVIP"));
        Assert.False(App.Active(uc + "m_Btn_VIP_Silver"));

        var cal = UserCenter.instance.m_Calendar;
        // Exactly one calendar cell is selected, and it must be today's, carrying both the sign-in
        // and the today marks.
        var today = cal.m_DateHelperList.Single(h => h.m_SelectedMark.activeSelf);
        Assert.Equal(DateTime.Today, today.MyDate);
        Assert.True(today.m_SignInMark.activeSelf && today.m_TodayMark.activeSelf);
        Assert.Equal($"{DateTime.Today.Year}年{DateTime.Today.Month}月{DateTime.Today.Day}日学习情况", App.Text(uc + "m_Calendar/m_Text_TaskDateTitle"));
        app.Run("click Btn_NextMonth");
        Assert.Equal(DateTime.Today.AddMonths(1).Month.ToString(), App.Text(uc + "m_Calendar/m_Text_Month"));
        Assert.DoesNotContain(cal.m_DateHelperList, h => h.m_SignInMark.activeSelf);
        app.Run("click Btn_PreviousMonth");
        // Cells with empty date text are padding and are skipped. Another real date is clicked by
        // its object name and must retitle the day summary.
        var other = cal.m_DateHelperList.First(h => h.m_Text_Date.text != "" && h.MyDate != DateTime.Today);
        app.Run("click " + other.name);
        Assert.StartsWith($"{other.MyDate.Year}年{other.MyDate.Month}月{other.MyDate.Day}日", App.Text(uc + "m_Calendar/m_Text_TaskDateTitle"));

        app.Run("wait 61");
        app.WaitFor(() => Accounts.Server.Lookup(phone).data.Contains("\"LDT\":1"), "minutes saved on the server");
        Assert.Equal("1", App.Text(uc + "m_Text_LearnedTimeToday"));

        // Back to login and in as another account: its own records, today selected again.
        app.Run("call UIManager.BtnEvent_BackToLogin", "click m_Btn_Confirm_TwoBtn");
        Accounts.LogIn(app, Accounts.Register(app));
        Assert.Equal("1", App.Text(uc + "m_Text_SignInCount"));
        Assert.Same(today, cal.m_CurSelectedHelper);

        // A new App with nothing saved, so the one minute read after login can only come from the
        // server.
        var next = new App();
        next.Run("wait 0.1");
        Accounts.LogIn(next, phone);
        Assert.Equal(1u, UserCenter.s_CurLearningData.LDT);
    }

    [Fact]
    public void LessonButtonsReverifyAndAChangedPasswordReturnsToLogin()
    {
        var (app, phone) = Accounts.LoggedIn();
        app.Run("call UIManager.BtnEvent_OpenPage_SingleTone");
        app.WaitFor(() => UnityEngine.Object.FindObjectsOfType<DrawerChild>().Length == 4, "lessons");
        var lesson = UnityEngine.Object.FindObjectsOfType<DrawerChild>().First(c => c.m_VideoName != "0");
        lesson.m_Btn_Answer.onClick.Invoke();
        app.WaitFor(() => VideoManager.instance.m_VideoPlayer.isPlaying, "verified lesson plays");
        app.Run("call VideoManager.BtnEvent_CloseVideo");

        // Another client changes the password. The next lesson click must then show the
        // elsewhere-login notice and drop to the login page with playback stopped.
        Accounts.ChangePasswordElsewhere(phone, "other77");
        lesson.m_Btn_Answer.onClick.Invoke();
        app.WaitForNotice("您的账号在其他地点登录");
        Assert.True(UIManager.instance.m_PC_Page_Login.activeSelf);
        Assert.False(VideoManager.instance.m_VideoPlayer.isPlaying);
    }
}
