/*
 * Runs jobs that need no server, each on a fresh App. They cover the first-start privacy and
 * agreement panels, quitting, switching tabs, and the floating function menu with its metronome,
 * standard pitch and piano keyboard. LoggedInLooking opens the main menu directly, so the floating
 * menu shows without logging in.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs that run from the start without the server: first-start texts, tabs, quit, the floating menu,
// metronome, standard pitch and the piano keyboard.
public class StartTests
{
    [Fact]
    public void FirstStartShowsPolicyThenAgreementAndAgreeingClosesThem()
    {
        var app = new App();
        // After 0.2 s on first start, only the privacy policy is shown.
        Assert.Contains("PrivacyPolicyHandler/m_Panel_Content/m_Text_PolicyContent: 隐私政策", app.Run("wait 0.2", "show"));
        string shown = app.Run("click PrivacyPolicyHandler/m_Panel_Content/m_Btn_Agree", "wait 0.2", "show");
        Assert.DoesNotContain("PrivacyPolicyHandler/m_Panel_Content", shown);
        Assert.Contains("UserAgreementHandler/m_Panel_Content/m_Text_AgreementContent: 用户协议", shown);
        // Agreeing to the agreement closes the last content panel, and the program keeps running.
        Assert.DoesNotContain("m_Panel_Content", app.Run("click UserAgreementHandler/m_Panel_Content/m_Btn_Agree", "wait 0.1", "show"));
        Assert.False(app.Host.HasQuit);
    }

    [Fact]
    public void DisagreeingQuits()
    {
        var app = new App();
        app.Run("wait 0.2", "click PrivacyPolicyHandler/m_Panel_Content/m_Btn_Disagree");
        Assert.True(app.Host.HasQuit);
    }

    [Fact]
    public void TabsSwitchTheirPageAndATabWithoutPageSaysItIsBeingUpgraded()
    {
        var app = new App();
        app.Run("wait 0.1");
        // The test opens the main menu page directly, with no login.
        UIManager.OpenPage(UIManager.instance.m_PC_Page_MainMenu);
        const string menu = "Canvas_UI/Panel_UI_PC/Page_PC_MainMenu/";
        // The TrueVideo tab is selected by default.
        Assert.True(App.Active(menu + "LabelPages/Page_TrueVideo"));
        app.Run("click " + menu + "Labels/Label_Sing");
        Assert.Equal(LabelType.Sing, UIManager.instance.CurSelectedLabel);
        Assert.True(App.Active(menu + "LabelPages/Page_Sing"));
        Assert.False(App.Active(menu + "LabelPages/Page_TrueVideo"));
        Assert.True(App.Active(menu + "Labels/Label_Sing/SelectMark"));
        app.Run("click " + menu + "Labels/Label_More");
        // The More tab has no page, so it shows a notice and leaves Sing selected.
        Assert.Equal("内容升级中", App.Notice());
        Assert.Equal(LabelType.Sing, UIManager.instance.CurSelectedLabel);
    }

    [Fact]
    public void QuitAsksAndConfirmingEndsTheProgram()
    {
        var app = new App();
        app.Run("wait 0.1", "call UIManager.BtnEvent_Quit");
        Assert.Equal("是否退出应用？", App.Notice());
        // Cancelling the quit dialog keeps the program running.
        app.Run("click m_Btn_Cancel_TwoBtn");
        Assert.False(app.Host.HasQuit);
        app.Run("call UIManager.BtnEvent_Quit", "click m_Btn_Confirm_TwoBtn");
        Assert.True(app.Host.HasQuit);
    }

    private static App LoggedInLooking()
    {
        var app = new App();
        app.Run("wait 0.1");
        UIManager.OpenPage(UIManager.instance.m_PC_Page_MainMenu);   // the menu hides on the login page
        app.Run("wait 0.1");
        return app;
    }

    [Fact]
    public void FunctionMenuOpensClosesDragsAndOpensTheUserCentre()
    {
        var app = LoggedInLooking();
        Assert.True(App.Active("Canvas_FunctionCenter/Btn_Main"));
        app.Run("click Btn_Main");
        Assert.True(App.Active("Canvas_FunctionCenter/Menu"));
        app.Run("click Btn_Main");
        Assert.False(App.Active("Canvas_FunctionCenter/Menu"));
        // A click that arrives during a drag must not toggle the menu, while the button follows
        // the mouse to (300, 200).
        app.Run("mouse 300 200", "call FunctionCenter.TriggerEvent_MainBtn_OnStartDrag", "call FunctionCenter.TriggerEvent_MainBtn_OnDrag",
            "click Btn_Main", "call FunctionCenter.TriggerEvent_MainBtn_OnEndDrag");
        Assert.Equal(new Vector3(300, 200, 0), App.Obj("Canvas_FunctionCenter/Btn_Main").transform.position);
        Assert.False(App.Active("Canvas_FunctionCenter/Menu"));   // the click that ends a drag is ignored
        app.Run("click Btn_Main", "click Btn_UserCenter");
        Assert.True(UserCenter.instance.m_ContainerRoot.activeSelf);
        Assert.False(App.Active("Canvas_FunctionCenter/Menu"));
    }

    [Fact]
    public void MetronomeChangesSpeedPicksAMeterAndClicksEachBeat()
    {
        var app = LoggedInLooking();
        app.Run("click Btn_Main", "click Btn_Metronome");
        Assert.True(App.Active("Canvas_Metronome/ConfigPage"));
        var c = App.Get<MetronomeController>("Canvas_Metronome");
        // Two steps up give 42, so the speed starts at 40.
        app.Run("click Btn_Plus", "click Btn_Plus", "wait 0.05");
        Assert.Equal(42, c.curSpeed);
        // Three steps down from 42 stop at 40, the lower bound.
        app.Run("click Btn_Reduce", "click Btn_Reduce", "click Btn_Reduce", "wait 0.05");
        Assert.Equal(40, c.curSpeed);
        // A slider value of 500 is clamped to the upper bound of 208, and the label follows it.
        app.Run("set SpeedSlider 500", "wait 0.05");
        Assert.Equal(208, c.curSpeed);
        Assert.Equal("208", App.Text("Canvas_Metronome/ConfigPage/Text_Speed"));
        app.Run("set SpeedSlider 120", "click Btn_3", "wait 0.05");
        Assert.Equal((120, 3), (c.curSpeed, c.curMeter));
        Assert.Equal("3拍/每小节", App.Text("Canvas_Metronome/ConfigPage/MetrTitle"));

        // Any other audio source is muted while the metronome runs and unmuted when it pauses.
        var other = new GameObject("Other").AddComponent<AudioSource>();
        app.Run("click Btn_Start");
        Assert.True(other.mute);
        var heard = new System.Collections.Generic.List<string>();
        // Over 120 frames, a click is counted only on the frame where it starts playing. last
        // records whether the previous frame was already playing the same click.
        for (int i = 0, last = 0; i < 120; i++)
        {
            app.Host.Frame();
            var click = System.Text.RegularExpressions.Regex.Match(app.Run("show"), @"Sound Obj  \(playing Click_(\d)\)");
            if (click.Success && last == 0) heard.Add(click.Groups[1].Value);
            last = click.Success ? 1 : 0;
        }
        // At 120 in 3/4, the accents run 1, 2, 2 and then 1 again.
        Assert.Equal(new[] { "1", "2", "2", "1" }, heard.Take(4));   // two beats a second at 120, the first of each bar with the first sound
        app.Run("click Btn_Pause");
        Assert.False(other.mute);
        Assert.False(c.metrState);
        app.Run("click Btn_Main", "click Btn_Metronome");
        // Pressing the metronome button again closes the page it opened.
        Assert.False(App.Active("Canvas_Metronome/ConfigPage"));
    }

    [Fact]
    public void StandardPitchButtonDownloadsAndPlaysTheA()
    {
        var app = LoggedInLooking();
        app.Run("click Btn_Main", "click Btn_Standard");
        Assert.True(App.Active("Canvas_Standard/Btn_PlayStandard"));
        app.Run("click Btn_PlayStandard", "wait 0.2");
        Assert.Contains("Canvas_Standard/Btn_PlayStandard/AudioSource (playing La)", app.Run("show Canvas_Standard"));
        var source = App.Get<AudioSource>("Canvas_Standard/Btn_PlayStandard/AudioSource");
        // The clip lasts about a second, and 0.2 s after the press it is partway through.
        Assert.InRange(source.clip.length, 0.9f, 1.2f);
        Assert.InRange(source.time, 0.1f, 0.9f);
        app.Run("click Btn_Main", "click Btn_Standard");
        Assert.False(App.Active("Canvas_Standard/Btn_PlayStandard"));
    }

    [Fact]
    public void PianoBuildsNamedKeysPlaysThemAndTogglesNames()
    {
        var app = LoggedInLooking();
        app.Run("click Btn_Main", "click Btn_Keyboard");
        const string keys = "PianoKeyboardUIManager/Panel_Keyboard/Keys/";
        // Four octaves give 4 × 7 = 28 white keys and 4 × 5 = 20 black keys.
        Assert.Equal(28, App.Obj(keys + "WhiteKeys").transform.Cast<Transform>().Count());
        Assert.Equal(20, App.Obj(keys + "BlackKeys").transform.Cast<Transform>().Count());
        Assert.Equal("c1", App.Text(keys + "WhiteKeys/WhiteKey[c_1]/Text_WhiteKey"));
        Assert.Equal("#F2", App.Text(keys + "BlackKeys/BlackKey[#F2]/Text_BlackKey"));
        // Clicking a key plays the quarter-note clip for its pitch.
        Assert.Matches(@"\(playing one_c_quarter\)", app.Run("click WhiteKey[c_1]", "show"));
        // The names button toggles every key label, the white ones and the black ones alike.
        app.Run("click Btn_ShowKeyName");
        Assert.False(App.Get<UnityEngine.UI.Text>(keys + "WhiteKeys/WhiteKey[c_1]/Text_WhiteKey").enabled);
        app.Run("click Btn_ShowKeyName");
        Assert.True(App.Get<UnityEngine.UI.Text>(keys + "BlackKeys/BlackKey[#F2]/Text_BlackKey").enabled);
    }
}
