/*
 * Logs in a new account for each test, then opens catalogue pages through UIManager handlers. It
 * checks which drawers, folders and lesson buttons get built and how the video, audio and picture
 * players behave. Open waits until a page has built all its drawers and no notice is left. Tap
 * spaces user taps apart and runs one frame after the click. Some tests point the WEB_MIRROR
 * environment variable at an empty folder so that downloads fail, or set Application.platform to
 * Android.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

// Jobs that browse the catalogues under webroot/ after login: pages, drawers, folders, players, update.
public class ContentTests
{
    /// <summary>
    /// Parent of the drawers. Every drawer-style catalogue opened through Open fills this same
    /// content object.
    /// </summary>
    private const string c_Drawers = "Canvas_UI/Panel_UI_PC/Page_PC_SingleTone/Scroll View/Viewport/Content";

    private static Drawer[] Drawers() => App.Obj(c_Drawers).GetComponentsInChildren<Drawer>();
    /// <summary>
    /// Single throws unless exactly one lesson in the scene has this subtitle, so every subtitle
    /// looked up must be unique among the lessons present.
    /// </summary>
    private static DrawerChild Lesson(string subId) => Object.FindObjectsOfType<DrawerChild>().Single(c => c.SubTitle == subId);
    private static bool Shows(Button b) => b.gameObject.activeSelf;

    /// <summary>Opens a page through its handler and waits until it has built its drawers.</summary>
    private static Drawer[] Open(App app, string handler, int drawers)
    {
        app.Run("call UIManager." + handler);
        // Ready means the expected drawer count, two lessons in every drawer and no notice still
        // showing.
        app.WaitFor(() => Drawers().Length == drawers && Drawers().All(d => d.m_DrawerChildList.Count == 2) && App.Notice() == null, handler);
        return Drawers();
    }

    /// <summary>A user's tap, a moment after the last one (the app's requests share one socket).</summary>
    private static void Tap(App app, Button b)
    {
        app.Run("wait 0.3");
        // Invokes onClick directly rather than through a click command. Host.Frame then runs one
        // frame, so what the listener started is under way before the test goes on.
        b.onClick.Invoke();
        app.Host.Frame();
    }

    [Fact]
    public void LiveClassCategoriesShowFoldersContainersAndPlay()
    {
        var (app, _) = Accounts.LoggedIn();
        const string folders = "Canvas_UI/Panel_UI_PC/Page_PC_TrueVideo/Scroll View/Viewport/Content";
        foreach (var (handler, title) in new[] { ("BtnEvent_OpenPage_Manual", "乐理学乐园"), ("BtnEvent_OpenPage_YiQiChangQiLai", "一起唱起来"), ("BtnEvent_OpenPage_YinYueHuiKeTing", "音乐会客厅") })
        {
            app.Run("call UIManager." + handler);
            app.WaitFor(() => UIManager.instance.m_PC_Page_TrueVideo.activeSelf && App.Notice() == null, handler);
            // Each of the three categories lists two folders, the first titled with the category
            // name and episode 1.
            Assert.Equal(2, App.Obj(folders).transform.Cast<Transform>().Count());
            Assert.Equal(title + "第1集", App.Text(folders + "/TrueVideoFolder[" + title + "第1集]/Text"));
        }
        app.Run("click TrueVideoFolder[音乐会客厅第2集]");
        Assert.True(UIManager.instance.m_PC_Page_TrueVideoSub.activeSelf);
        Assert.Equal("音乐会客厅第2集", App.Text("Canvas_UI/Panel_UI_PC/Page_PC_TrueVideoSub/Text_Title"));
        // The show command returns a listing of the subtree as text. Two containers with the same
        // name are told apart by a #2 suffix, as the click below uses.
        string shown = app.Run("show Canvas_UI/Panel_UI_PC/Page_PC_TrueVideoSub/Scroll View/Viewport/Content");
        Assert.Contains("/VideoContainer[音乐会客厅第2集]/Text_Title: 第1节", shown);
        Assert.Contains("/VideoContainer[音乐会客厅第2集]#2/Text_Title: 第2节", shown);
        app.Run("wait 0.3", "click VideoContainer[音乐会客厅第2集]#2");
        var player = VideoManager.instance.m_VideoPlayer;
        app.WaitFor(() => player.isPlaying, "video playing");
        Assert.EndsWith("/lesson_video.mp4", player.url);
        // Precision 1 compares both sides rounded to one decimal, so a length near 3 seconds
        // passes.
        Assert.Equal(3, player.length, 1);
        Assert.True(VideoManager.instance.m_MainScreen.gameObject.activeSelf);
        Assert.Equal("第2节", VideoManager.instance.m_VideoName);
    }

    [Fact]
    public void AccompanimentDrawersLoadWithProgressInTheTitle()
    {
        var (app, _) = Accounts.LoggedIn();
        app.Run("call UIManager.BtnEvent_OpenPage_AccompanimentMusic");
        var titles = new System.Collections.Generic.List<string>();
        // The title is sampled on every poll, so the passing progress title (two of four items
        // loaded) can be asserted afterwards.
        app.WaitFor(() => { titles.Add(UIManager.instance.m_Text_Title.text); return UIManager.instance.m_Text_Title.text == "艺考声乐伴奏音频"; }, "loaded");
        Assert.Contains("艺考声乐伴奏音频[已加载 2/4 项]", titles);
        Assert.Equal(new[] { "伴奏1", "伴奏2" }, Drawers().Select(d => d.MainTitle));
        Assert.Equal(new[] { "伴奏1-1", "伴奏1-2" }, Drawers()[0].m_DrawerChildList.Select(c => c.SubTitle));
    }

    [Fact]
    public void DictationDrawersFoldLockAndPlayVideoAudioAndPictures()
    {
        var (app, _) = Accounts.LoggedIn();
        foreach (var handler in new[] { "BtnEvent_OpenPage_Interval", "BtnEvent_OpenPage_Chord", "BtnEvent_OpenPage_Beat", "BtnEvent_OpenPage_Melody", "BtnEvent_OpenPage_SingleTone" })
            Assert.DoesNotContain(Open(app, handler, 2).SelectMany(x => x.m_DrawerChildList), c => Shows(c.m_Btn_Answer) && c.m_VideoName == "0");
        var d = Drawers();
        Assert.Equal("单音", UIManager.instance.m_Text_Title.text);
        // Unfolding the first drawer must push the second down by 125 units, e.g. y 0 becomes
        // -125, and folding must bring it back.
        float below = d[1].transform.localPosition.y;
        Tap(app, d[0].m_Btn_DrawerSelf);
        Assert.True(d[0].IsUnfolded);
        Assert.Equal(below - 125, d[1].transform.localPosition.y, 1);
        Tap(app, d[0].m_Btn_DrawerSelf);
        Assert.Equal(below, d[1].transform.localPosition.y, 1);

        // The second drawer carries the VIP1 lock. Tapping it opens the pay panel instead of
        // unfolding.
        Assert.True(d[1].m_Icon_Lock_VIP1.activeSelf);
        Tap(app, d[1].m_Btn_DrawerSelf);
        Assert.True(UIManager.instance.m_Panel_WXPay.activeSelf);
        Assert.False(d[1].IsUnfolded);
        app.Run("click WeChatUIManager/Panel_WeChatPay/Btn_Close");

        var video = Lesson("单音1-1");
        Tap(app, video.m_Btn_Listen);
        app.WaitFor(() => VideoManager.instance.m_VideoPlayer.isPlaying && App.Notice() == null, "listen video");
        // The listen video plays without the main screen and the answer video with it.
        Assert.False(VideoManager.instance.m_MainScreen.gameObject.activeSelf);
        app.Run("call VideoManager.BtnEvent_CloseVideo");
        Tap(app, video.m_Btn_Answer);
        app.WaitFor(() => VideoManager.instance.m_VideoPlayer.isPlaying && App.Notice() == null, "answer video");
        Assert.True(VideoManager.instance.m_MainScreen.gameObject.activeSelf);
        app.Run("call VideoManager.BtnEvent_CloseVideo");

        Assert.False(Shows(Lesson("单音1-2").m_Btn_Answer_Picture));

        Tap(app, video.m_Btn_Answer_Picture);
        app.WaitFor(() => UIManager.instance.m_Image_MultiPicture.sprite != null && App.Notice() == null, "answer picture");
        Assert.True(UIManager.instance.m_Panel_MultiPicture.activeSelf);
        // The show listing gives the image size. A width of 200 is expected for this picture.
        Assert.Contains("/m_Image_MultiPicture [200x", app.Run("show"));
    }

    [Fact]
    public void SingPagesBuildTheirKindsOfLessonButtons()
    {
        var (app, _) = Accounts.LoggedIn();
        app.Run("click Canvas_UI/Panel_UI_PC/Page_PC_MainMenu/Labels/Label_Sing");
        Open(app, "BtnEvent_OpenPage_Sing_Child", 2);
        var score = Lesson("视唱1-1");
        Assert.True(Shows(score.m_Btn_ListenAndSingWithDynamicNote));
        // Lesson 1-1 gets only the dynamic-note listen-and-sing button and 1-2 only the plain one.
        // The drill panel then opens with four entries in m_StandardHerzList.
        Assert.False(Shows(score.m_Btn_ListenAndSing) || Shows(score.m_Btn_Listen) || Shows(score.m_Btn_Practice));
        var drill = Lesson("视唱1-2");
        Assert.True(Shows(drill.m_Btn_ListenAndSing));
        Assert.False(Shows(drill.m_Btn_ListenAndSingWithDynamicNote));
        Tap(app, drill.m_Btn_ListenAndSing);
        app.WaitFor(() => ListenAndSing.IsShowListenAndSingMenu, "drill panel");
        Assert.Equal(4, ListenAndSing.instance.m_StandardHerzList.Length);
        app.Run("call ListenAndSing.BtnEvent_Close");

        Open(app, "BtnEvent_OpenPage_Sing_MelodyFrag", 2);
        var answer = Lesson("旋律片段视唱1-1");
        Assert.True(Shows(answer.m_Btn_Answer));
        Assert.False(Shows(answer.m_Btn_Practice));

        // Practice runs through VideoManager.PlayVideo with the clip and video from Resources.
        VideoManager.PlayVideo(PlayType.ListenAndSingMode, answer.m_VideoName);
        // Calling PlayVideo in ListenAndSingMode opens the listen-and-sing menu at once, with no
        // wait, and loads the clip named lesson_video.
        Assert.True(ListenAndSing.IsShowListenAndSingMenu);
        Assert.Equal("lesson_video", ListenAndSing.instance.m_CurAudioClip.name);
        Assert.Equal(VideoSource.VideoClip, VideoManager.instance.m_VideoPlayer.source);
    }

    [Fact]
    public void ExamPagesHideTheAnswerOfLessonsWithoutVideo()
    {
        var (app, _) = Accounts.LoggedIn();
        app.Run("click Canvas_UI/Panel_UI_PC/Page_PC_MainMenu/Labels/Label_Examination");
        foreach (var (handler, title) in new[] { ("BtnEvent_OpenPage_Exam_1", "套题"), ("BtnEvent_OpenPage_Exam_2", "真题"), ("BtnEvent_OpenPage_Exam_3", "旋律听辨") })
        {
            Open(app, handler, 2);
            Assert.Equal(title, UIManager.instance.m_Text_Title.text);
            // Subtitles are the page title plus the lesson number. In each exam page, 1-1 shows
            // its answer and 1-2, which lacks an answer video, hides it.
            Assert.True(Shows(Lesson(title + "1-1").m_Btn_Answer));
            Assert.False(Shows(Lesson(title + "1-2").m_Btn_Answer));
        }
        Tap(app, Lesson("旋律听辨2-2").m_Btn_Listen);   // no video, no audio: the loading notice closes again
        app.WaitFor(() => App.Notice() == null, "no media");
        var practice = Lesson("旋律听辨2-1");
        Tap(app, practice.m_Btn_Practice);
        app.WaitFor(() => ListenAndSing.IsShowListenAndSingMenu, "practice");
        // Practice opens the listen-and-sing panel and hands the video name lesson_video to
        // VideoManager.
        Assert.Equal("lesson_video", VideoManager.instance.m_VideoName);
    }

    [Fact]
    public void TeachingLevelsShowFoldersThatLockOrListTheirLessons()
    {
        var (app, _) = Accounts.LoggedIn();
        app.Run("call UIManager.BtnEvent_OpenPage_Teaching_1");
        app.WaitFor(() => UIManager.instance.m_PC_Page_FolderStyle.activeSelf && App.Notice() == null, "folders");
        Assert.Equal("一级", UIManager.instance.m_Text_Title_Folder.text);
        var folders = FolderManager.instance.m_FolderList;
        Assert.Equal(new[] { "基础乐理", "进阶乐理" }, folders.Select(f => f.FolderName));
        // The message lists each folder's unlock level and lock state, and is shown only when the
        // assertion fails.
        Assert.True(folders[1].m_Icon_Lock_VIP1.activeSelf, string.Join(",", folders.Select(f => f.UnlockVIPLevel + ":" + f.m_Icon_Lock_VIP1.activeSelf)));
        // The locked folder opens the pay panel. The unlocked one opens its lesson list under the
        // folder's name.
        app.Run("click Canvas_UI/Panel_UI_PC/Page_PC_FolderStyle/Scroll View/Viewport/Content/m_Prefab_Folder[进阶乐理]/m_Btn_Folder");
        Assert.True(UIManager.instance.m_Panel_WXPay.activeSelf);
        app.Run("click WeChatUIManager/Panel_WeChatPay/Btn_Close", "click Canvas_UI/Panel_UI_PC/Page_PC_FolderStyle/Scroll View/Viewport/Content/m_Prefab_Folder[基础乐理]/m_Btn_Folder");
        Assert.True(UIManager.instance.m_PC_Page_FolderSub.activeSelf);
        Assert.Equal("基础乐理", UIManager.instance.m_Text_Title_FolderSub.text);
        var lessons = FolderManager.instance.m_DrawerList;
        Assert.Equal(new[] { "第1课", "第2课" }, lessons.Select(l => l.SubTitle));
        // The first lesson offers only an answer and the second only the dynamic-note button.
        Assert.True(Shows(lessons[0].m_Btn_Answer) && !Shows(lessons[0].m_Btn_ListenAndSingWithDynamicNote));
        Assert.True(Shows(lessons[1].m_Btn_ListenAndSingWithDynamicNote) && !Shows(lessons[1].m_Btn_Answer));
    }

    [Fact]
    public void TheoryShowsSinglePictureLabelledPicturesAndTurnsPages()
    {
        var (app, _) = Accounts.LoggedIn();
        app.Run("click Canvas_UI/Panel_UI_PC/Page_PC_MainMenu/Labels/Label_Theory");
        Open(app, "BtnEvent_OpenPage_Theory_1", 2);
        var image = UIManager.instance.m_Image_MultiPicture;
        // The current mirror (null if unset) is kept for restoring. The new temporary folder is
        // empty, so anything fetched through it is missing.
        string mirror = System.Environment.GetEnvironmentVariable("WEB_MIRROR"), empty = Directory.CreateTempSubdirectory("empty").FullName;
        System.Environment.SetEnvironmentVariable("WEB_MIRROR", empty);
        Tap(app, Lesson("理论单图").m_Btn_Answer_Picture);   // the server lacks it: an error, and nothing cached
        app.WaitForNotice("网络错误，请重试");
        app.Run("click m_Btn_Confirm_OneBtn");
        // With the real mirror back, the same tap must succeed. A width of 320 identifies this
        // picture.
        System.Environment.SetEnvironmentVariable("WEB_MIRROR", mirror);
        Tap(app, Lesson("理论单图").m_Btn_Answer_Picture);
        app.WaitFor(() => image.sprite != null && App.Notice() == null, "single picture");
        Assert.Contains("/m_Image_MultiPicture [320x", app.Run("show"));

        Application.platform = RuntimePlatform.Android;   // Android caches under persistentDataPath
        try
        {
            // The first tap downloads into the cache. Then, with the mirror emptied and the sprite
            // cleared, a second tap must still show the 320-wide picture.
            Tap(app, Lesson("理论单图").m_Btn_Answer_Picture);
            app.WaitFor(() => App.Notice() == null, "downloaded on Android");
            System.Environment.SetEnvironmentVariable("WEB_MIRROR", empty);
            image.sprite = null;
            Tap(app, Lesson("理论单图").m_Btn_Answer_Picture);
            app.WaitFor(() => image.sprite != null && App.Notice() == null, "cached picture");
            Assert.Equal(320, image.sprite.texture.width);
        }
        finally
        {
            // Runs even when an assertion fails, so platform and mirror are always restored. The
            // platform goes back to LinuxPlayer whatever it was before.
            Application.platform = RuntimePlatform.LinuxPlayer;
            System.Environment.SetEnvironmentVariable("WEB_MIRROR", mirror);
        }

        Tap(app, Lesson("理论标签图").m_Btn_Answer_Picture);
        // The labelled picture brings two label buttons. The first label's picture is 330 wide and
        // the second's 340, which is how the waits tell them apart.
        app.WaitFor(() => image.sprite != null && image.sprite.texture.width == 330 && App.Notice() == null, "first label's picture");
        var labels = LabelBtnManager.instance.m_LabelBtnList;
        Assert.Equal(2, labels.Count);
        Tap(app, labels[1].m_MyBtn);
        app.WaitFor(() => image.sprite != null && image.sprite.texture.width == 340, "second label's picture");
        app.Run("call UIManager.BtnEvent_CloseMultiPicturePanel");

        Tap(app, Lesson("理论多页图").m_Btn_Answer_Picture);
        // The counter reads page/total. The left arrow is hidden on page 1 and the right one on
        // page 3, and each turn is given half a second.
        app.WaitFor(() => UIManager.instance.m_MultiPicComList.Count == 3 && App.Notice() == null, "pages");
        Assert.Equal("1/3", UIManager.instance.m_Text_PicturePageNum.text);
        Assert.False(UIManager.instance.m_Btn_PageTurnLeft.gameObject.activeSelf);
        app.Run("click m_Btn_PageTurnRight", "wait 0.5");
        Assert.Equal("2/3", UIManager.instance.m_Text_PicturePageNum.text);
        Assert.True(UIManager.instance.m_Btn_PageTurnLeft.gameObject.activeSelf);
        // A drag from x 600 to x 100, 500 units leftward, turns forward one page, from 2/3 to 3/3.
        app.Run("mouse 600 300", "call UIManager.TriggerEvent_MultiPicBeginDrag", "mouse 100 300", "call UIManager.TriggerEvent_MultiPicEndDrag", "wait 0.5");
        Assert.Equal("3/3", UIManager.instance.m_Text_PicturePageNum.text);
        Assert.False(UIManager.instance.m_Btn_PageTurnRight.gameObject.activeSelf);
        app.Run("click m_Btn_PageTurnLeft", "wait 0.5");
        Assert.Equal("2/3", UIManager.instance.m_Text_PicturePageNum.text);
        // Reopening the same lesson starts again at 1/3, and turning right then gives 2/3, so the
        // page state is reset on reopen.
        Tap(app, Lesson("理论多页图").m_Btn_Answer_Picture);
        app.WaitFor(() => UIManager.instance.m_Text_PicturePageNum.text == "1/3" && App.Notice() == null, "pages again");
        app.Run("click m_Btn_PageTurnRight", "wait 0.5");
        Assert.Equal("2/3", UIManager.instance.m_Text_PicturePageNum.text);
    }

    [Fact]
    public void VideoPlayerControls()
    {
        var (app, _) = Accounts.LoggedIn();
        Open(app, "BtnEvent_OpenPage_SingleTone", 2);
        Tap(app, Lesson("单音1-1").m_Btn_Answer);
        var player = VideoManager.instance.m_VideoPlayer;
        app.WaitFor(() => player.isPlaying && App.Notice() == null, "video");
        const string menu = "VideoManager/m_MainMenu/";
        // After 1.2 seconds the clock shows 00:01, in whole seconds only, against a total of 00:03
        // for the 3-second clip.
        app.Run("wait 1.2");
        Assert.Equal("00:01", App.Text(menu + "m_TextCurPlayTime"));
        Assert.Equal("00:03", App.Text(menu + "m_TextTotalPlayTime"));
        app.Run("click " + menu + "m_BtnPause");
        Assert.False(player.isPlaying);
        Assert.True(App.Active(menu + "m_BtnPlay"));
        app.Run("click " + menu + "m_BtnPlay");
        Assert.True(player.isPlaying);
        app.Run("click " + menu + "m_BtnStop");
        Assert.Equal(0, player.time);
        app.Run("click " + menu + "m_BtnMute");
        Assert.True(player.GetDirectAudioMute(0));
        app.Run("click " + menu + "m_BtnUnmute");
        Assert.False(player.GetDirectAudioMute(0));
        // Five presses step the speed 0.8x, 0.9x, 1.1x, 1.2x and back to 1x.
        var speeds = Enumerable.Range(0, 5).Select(_ => { app.Run("click " + menu + "Btn_Speed"); return App.Text(menu + "m_TextSpeed"); }).ToList();
        Assert.Equal(new[] { "0.8x", "0.9x", "1.1x", "1.2x", "1x" }, speeds);
        // Seeking calls the drag handler, sets the slider to 2 seconds, then calls the pointer-up
        // handler. The time must land between 2 and 2.1.
        app.Run("click " + menu + "m_BtnPlay", "call VideoManager.OnDraging", "set " + menu + "m_SliderPlayProgress 2", "call VideoManager.OnPointerUp");
        Assert.InRange(player.time, 2, 2.1);
        app.Run("click " + menu + "m_BtnRecord", "click " + menu + "m_BtnRecordPlayback");
        Assert.NotNull(AudioManager.instance.m_AudioSourceRecord.clip);
        app.Run("wait 0.2");
        Assert.True(AudioManager.instance.m_AudioSourceRecord.time > 0);
        // One speed press sets 0.8x just before closing. After close, speed is still expected at 1
        // with the label 1x, and playback stopped.
        app.Run("click " + menu + "m_BtnRecordPlayStop", "click " + menu + "Btn_Speed", "click " + menu + "Btn_Close");
        Assert.False(App.Active("VideoManager/m_MainMenu"));
        Assert.False(player.isPlaying);
        Assert.Equal((1f, "1x"), (player.playbackSpeed, VideoManager.instance.m_TextSpeed.text));

        // The mirror is left on the empty folder, so the answer tap ends in the network-error
        // notice.
        System.Environment.SetEnvironmentVariable("WEB_MIRROR", Directory.CreateTempSubdirectory("empty").FullName);
        Tap(app, Lesson("单音1-1").m_Btn_Answer);   // the video can't be had
        app.WaitForNotice("网络错误，请重试");
    }

    [Fact]
    public void AudioPlayerControlsAndSpectrum()
    {
        var (app, _) = Accounts.LoggedIn();
        app.Run("click Canvas_UI/Panel_UI_PC/Page_PC_MainMenu/Labels/Label_Examination");
        Open(app, "BtnEvent_OpenPage_Exam_1", 2);
        Tap(app, Lesson("套题1-2").m_Btn_Listen);
        var source = AudioManager.instance.m_AudioSource;
        app.WaitFor(() => source.time > 0.3f, "audio");
        const string menu = "AudioManager/m_MainMenu/";
        Assert.Contains("AudioManager/m_AudioSource (playing lesson_audio)", app.Run("show"));
        Assert.Equal("套题1-2", App.Text(menu + "m_Text_CurPlayingMediaName"));
        // Skip(1) drops the Bars transform itself, which GetComponentsInChildren includes, leaving
        // the 32 bar transforms.
        var bars = App.Obj(menu + "Spectrum/Bars").GetComponentsInChildren<RectTransform>().Skip(1).ToList();
        Assert.Equal(32, bars.Count);
        Assert.Contains(bars, b => b.localScale.y > 0.5f);   // the 660 Hz tone lights its band
        Assert.Equal("00:03", App.Text(menu + "m_TextTotalPlayTime"));
        app.Run("click " + menu + "m_BtnPause");
        // While paused, 0.3 seconds pass with the time unchanged.
        float paused = source.time;
        app.Run("wait 0.3");
        Assert.Equal(paused, source.time);
        app.Run("click " + menu + "m_BtnPlay", "click " + menu + "m_BtnMute");
        Assert.True(source.mute);
        app.Run("click " + menu + "m_BtnUnmute", "click " + menu + "Btn_Speed");
        // The first speed press gives pitch 0.8, the audio player's form of 0.8x.
        Assert.Equal(0.8f, source.pitch);
        app.Run("call AudioManager.OnDraging", "set " + menu + "m_SliderPlayProgress 2.5", "call AudioManager.OnPointerUp");
        Assert.InRange(source.time, 2.5f, 2.6f);
        app.Run("click " + menu + "m_BtnStop");
        Assert.Equal(0, source.time);
        app.Run("click " + menu + "m_BtnRecord", "click " + menu + "m_BtnRecordPlayback", "wait 0.2");
        // Precision 0 rounds the recorded clip length to whole seconds, 3 here.
        Assert.Equal(3, AudioManager.instance.m_AudioSourceRecord.clip.length, 0);
        app.Run("click " + menu + "m_BtnRecordPlayStop", "click " + menu + "Btn_Close");
        Assert.False(App.Active("AudioManager/m_MainMenu"));
        // As with video, closing resets pitch to 1 and the label to 1x.
        Assert.Equal((1f, "1x"), (source.pitch, AudioManager.instance.m_TextSpeed.text));
    }

    [Fact]
    public void UpdateCheckDownloadsAndInstallFailsOffAndroid()
    {
        var app = new App();
        // A new install with no saved account. After 0.3 seconds the update notice shows version
        // 1.0.0 and the 1.1.0 change log.
        app.Run("wait 0.3");
        const string panel = "UpdateManager/m_Panel_UpdateNotice/";
        Assert.True(App.Active("UpdateManager/m_Panel_UpdateNotice"));
        Assert.Equal("当前版本：1.0.0", App.Text(panel + "m_Text_UpdateNotice"));
        Assert.StartsWith("1.1.0 更新内容", App.Text(panel + "m_Text_UpdateLog"));
        app.Run("click " + panel + "m_Btn_Download");
        // Off Android the install button stays hidden and the install attempt ends in a failure
        // notice, with the progress slider at 1.
        Assert.False(App.Active(panel + "m_Btn_Install"));
        app.WaitFor(() => App.Notice() != null, "install notice");
        Assert.StartsWith("安装失败，错误信息", App.Notice());
        Assert.Equal(1, App.Get<Slider>(panel + "m_Slider_DownloadProgress").value);
        // Exactly one apk, 2052 bytes long, is expected in the persistent folder inside the data
        // folder.
        Assert.Equal(2052, new System.IO.DirectoryInfo(System.IO.Path.Combine(app.Data, "persistent")).GetFiles("*.apk").Single().Length);

        PlayerPrefs.SetString(MainManager.c_UserAccount, "13800000000");   // no policy notice on this start
        // The same data folder, plus a second, empty folder named mirror. The version check must
        // fail with its notice.
        new App(app.Data, System.IO.Directory.CreateTempSubdirectory("mirror").FullName).WaitForNotice("获取更新版本号失败");
    }
}
