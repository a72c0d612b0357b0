/*
 * Drives the app through its pitch-scored jobs: the listen-and-sing drill, the score view built
 * from MusicXML, and stage mode. Before each round, Sing writes a mono 16-bit WAV of chosen tones
 * and sets MICROPHONE_FILE to its path, so whatever the app records next is that file. SingPage
 * logs in and opens a Sing page, and Lesson picks one lesson from the drawer. The tests then check
 * the score, the notes marked as played and the notices against the tones the file holds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs scored by pitch: the listen-and-sing drill, the score view from MusicXML, and stage mode. The
// microphone stand-in "hears" WAV files the tests write.
public class PitchTests
{
    /// <summary>Writes a 48 kHz WAV of tones (frequency, from, to in seconds; 0 Hz is silence) and points the microphone at it.</summary>
    private static void Sing(float seconds, params (float hz, float from, float to)[] tones)
    {
        // A fresh GUID in each name means a second Sing call never overwrites a file the app may
        // still be reading.
        string path = Path.Combine(Path.GetTempPath(), "mic-" + Guid.NewGuid() + ".wav");
        // The sample count is truncated. For example, 3 s at 48000 Hz gives n = 144000 samples,
        // which is 288000 data bytes.
        int rate = 48000, n = (int)(seconds * rate);
        using (var w = new BinaryWriter(File.Create(path)))
        {
            // Each char array goes out as one byte per ASCII letter. The RIFF size is 36 header
            // bytes after this field plus the data, so 3 s gives 288036.
            w.Write("RIFF".ToCharArray()); w.Write(36 + n * 2); w.Write("WAVEfmt ".ToCharArray());
            // This is the 16-byte PCM fmt chunk: format 1, one channel, 48000 Hz, a byte rate of
            // rate * 2 and a block align of 2, because each 16-bit mono sample is 2 bytes.
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
            w.Write("data".ToCharArray()); w.Write(n * 2);
            // Samples are generated in time order, so the tones passed in do not need to be
            // sorted.
            for (int i = 0; i < n; i++)
            {
                double t = (double)i / rate;
                // When no tone covers time t, FirstOrDefault returns the default tuple with hz 0,
                // which writes silence. When tones overlap, the first one listed wins.
                var tone = tones.FirstOrDefault(x => t >= x.from && t < x.to);
                // An amplitude of 16000 is about half of the short range, so the sine never clips.
                w.Write((short)(tone.hz > 0 ? 16000 * Math.Sin(2 * Math.PI * tone.hz * t) : 0));
            }
        }
        Environment.SetEnvironmentVariable("MICROPHONE_FILE", path);
    }

    private static App SingPage(string handler)
    {
        var (app, _) = Accounts.LoggedIn();
        app.Run("click Canvas_UI/Panel_UI_PC/Page_PC_MainMenu/Labels/Label_Sing", "call UIManager." + handler);
        // The page counts as ready only once its four drawer entries exist and no notice is
        // covering it.
        app.WaitFor(() => UnityEngine.Object.FindObjectsOfType<DrawerChild>().Length == 4 && App.Notice() == null, handler);
        return app;
    }

    /// <summary>
    /// Single throws if no lesson, or more than one lesson, carries this subtitle, so a changed
    /// catalogue fails here.
    /// </summary>
    private static DrawerChild Lesson(string subId) => UnityEngine.Object.FindObjectsOfType<DrawerChild>().Single(c => c.SubTitle == subId);

    [Fact]
    public void ListenAndSingScoresTheSungToneAgainstTheReference()
    {
        // A steady 440 Hz tone for 3 s matches the reference pitch of this lesson.
        Sing(3, (440, 0, 3));
        var app = SingPage("BtnEvent_OpenPage_Sing_Child");
        Lesson("视唱1-2").m_Btn_ListenAndSing.onClick.Invoke();
        app.WaitFor(() => ListenAndSing.IsShowListenAndSingMenu && App.Notice() == null, "drill panel");
        var drill = ListenAndSing.instance;
        app.Run("click m_Btn_PlayStandard");
        app.WaitFor(() => drill.m_Text_Notice.text == "请听题", "reference playing");
        app.WaitFor(() => drill.m_Btn_StartSing.gameObject.activeSelf, "reference played");
        // Every pitch the reference detects must lie near 440 Hz.
        Assert.All(drill.m_StandardHerzList, hz => Assert.InRange(hz, 430, 445));

        app.Run("click m_Btn_StartSing");
        app.WaitFor(() => drill.m_Text_Notice.text == "回放中...", "playback", 5);
        app.WaitFor(() => drill.m_Text_ScoreTitle.gameObject.activeSelf, "score", 5);
        // Singing exactly the reference pitch must score the full 100.
        Assert.Equal("100", drill.m_Text_Score.text);

        // 330 Hz is 440 × 3/4, a perfect fourth below the reference.
        Sing(3, (330, 0, 3));   // a fourth lower
        app.Run("click m_Btn_StartSing");
        app.WaitFor(() => drill.m_Text_Notice.text == "回放中...", "playback", 5);
        // The score title is already visible from the first round, so the test waits for the start
        // button to return instead.
        app.WaitFor(() => drill.m_Btn_StartSing.gameObject.activeSelf, "score", 5);
        // A fourth off still scores partly, somewhere from 73 to 77.
        Assert.InRange(int.Parse(drill.m_Text_Score.text), 73, 77);

        app.Run("click m_Btn_PlayStandard");
        app.WaitFor(() => drill.m_Text_Notice.text == "请听题", "reference playing again");
        // The test waits 4 s so that the reference has time to finish after the panel has closed.
        app.Run("click m_Btn_Close", "wait 4");   // closed while the reference plays: nothing comes back after it
        Assert.False(drill.m_Btn_StartSing.gameObject.activeSelf);
    }

    [Fact]
    public void ScoreViewBuildsPlaysSeeksAndScoresSinging()
    {
        // 12 s of 440 Hz covers the countdown and the whole score, which runs 11 s.
        Sing(12, (440, 0, 12));
        var app = SingPage("BtnEvent_OpenPage_Sing_Study");
        var ui = DynamicNoteUIManager.instance;
        Lesson("音准1-1").m_Btn_ListenAndSingWithDynamicNote.onClick.Invoke();
        app.WaitFor(() => ui.m_NoteHelperList.Count > 0 && App.Notice() == null, "score");
        Assert.True(ui.m_Panel_DynamicNoteRoot.activeSelf);
        Assert.Equal("音准1-1", ui.m_Text_MainTitle.text);
        var measures = ui.m_MeasureHelperList;
        // The score has five measures. The first shows the head, a 3/4 time signature and the key
        // sign, and the last shows the final bar line in place of the usual one.
        Assert.Equal(5, measures.Count);
        Assert.True(measures[0].m_Obj_MeasureHead.activeSelf && measures[0].m_Fifth_N2.activeSelf);
        Assert.Equal(("3", "4"), (measures[0].m_Text_Beat.text, measures[0].m_Text_BeatType.text));
        Assert.True(measures[4].m_Obj_FinalEndLine.activeSelf && !measures[4].m_Obj_MeasureEndLine.activeSelf);
        var n = ui.m_NoteHelperList;
        Assert.Equal(16, n.Count);   // the pickup's filler rest is not drawn; the empty sound element is no note
        Assert.True(n[2].m_Obj_BeamTop.activeSelf);                                          // beamed eighths
        Assert.Contains(n[1].GetComponentsInChildren<Transform>(), t => t.name.StartsWith("m_SlurPrefab_Above"));   // slur, closed by a note that starts another
        Assert.True(n[5].m_TupletHelper.gameObject.activeSelf);                              // triplet
        Assert.True(n[13].m_Tie_Above.activeSelf);                                           // tie across the bar
        Assert.True(n[8].m_Dot.activeSelf && n[9].m_Obj_BeamMiddle.activeSelf);             // dotted note, sixteenths
        Assert.Contains(n[11].transform.Cast<Transform>(), t => t.name == "m_SingleLinePrefab"); // C#4 below the staff
        Assert.Equal("one_#c_quarter", n[11].m_MyPitchClip.name);                            // sharp by alter alone
        Assert.Single(n[13].transform.Cast<Transform>(), t => t.name == "m_SingleLinePrefab");   // A5 above it, one line
        Assert.Equal("00:11", ui.m_Text_PlayWholeTime.text);

        const string panel = "DynamicNoteUIManager/m_Panel_DynamicNoteRoot/";
        // Waiting 1.7 s lands just after the pickup's 1.5 s rest, so note 0 has sounded and note 3
        // has not.
        app.Run("click " + panel + "m_Btn_Play", "wait 1.7");   // the pickup starts after its 1.5 s filler rest
        Assert.True(n[0].m_IsPlayed && !n[3].m_IsPlayed);
        Assert.True(ui.m_PlayTimeLine.gameObject.activeSelf);
        // The notes scroll left as playback advances.
        Assert.True(ui.m_NotesParent.localPosition.x < 0);
        Assert.Contains(DynamicNoteManager.instance.m_SceneAudioListener.GetComponentsInChildren<AudioSource>(), s => s.clip.name == "one_f_quarter");
        app.Run("click " + panel + "m_Btn_Pause");
        float paused = DynamicNoteManager.instance.m_CurPlayTime;
        app.Run("wait 0.5");
        // While paused, the play time stays exactly where it was.
        Assert.Equal(paused, DynamicNoteManager.instance.m_CurPlayTime);
        // Setting the slider alone does not seek: the drag handler has to run before the play time
        // follows.
        app.Run("set " + panel + "m_Slider_PlayProgress 5", "call DynamicNoteUIManager.TriggerEvent_OnDrag");
        Assert.Equal(5, DynamicNoteManager.instance.m_CurPlayTime, 1);
        // After seeking to 5 s, exactly the notes that start before 5 s are marked as played.
        Assert.Equal(n.Select(x => x.m_MyTime < 5), n.Select(x => x.m_IsPlayed));
        app.Run("click " + panel + "m_Btn_Mute");
        Assert.True(DynamicNoteManager.s_IsMute);
        // Seeking to 8.9 s and playing for 0.3 s reaches the C6 note.
        app.Run("click " + panel + "m_Btn_Unmute", "set " + panel + "m_Slider_PlayProgress 8.9", "call DynamicNoteUIManager.TriggerEvent_OnDrag", "click " + panel + "m_Btn_Play", "wait 0.3");
        Assert.All(DynamicNoteManager.instance.m_SceneAudioListener.GetComponentsInChildren<AudioSource>(), s => Assert.NotNull(s.clip));   // C6 has no clip: silent, gone at once
        app.Run("click " + panel + "m_Btn_StopPlay");
        Assert.Equal(0, DynamicNoteManager.instance.m_CurPlayTime);

        app.Run("click " + panel + "m_Btn_Sing");
        Assert.Equal("请准备开始视唱", App.Text("NoticeManager/m_Panel_Type4/m_Text_Notice_Type4"));
        // Once the countdown ends, the manager starts collecting sung data, within at most 4 s.
        app.WaitFor(() => DynamicNoteManager.instance.m_IsGetSingData, "countdown", 4);
        app.WaitFor(() => App.Notice() != null, "sung through", 13);
        // The final notice repeats the manager's own final score.
        Assert.Equal($"测试完成，太棒了！\n最终得分:{DynamicNoteManager.GetSingFinalScore()}", App.Notice());
        var a4 = n.First(x => x.m_NoteData.m_NoteStep == NoteStep.A && x.m_NoteData.m_Octave == 4);
        // The A4 was sung at its exact pitch, so it scores 98 to 100 and its sign turns green.
        Assert.InRange(a4.m_MyScore, 98, 100);
        Assert.Equal(Color.green, a4.m_TestSign.color);
        Assert.DoesNotContain(n.Where(x => x.NoteType == NoteType.Note && x.m_NoteData.m_Octave < 6), x => x.m_TestSign.color == Color.white);   // C6 has no reference pitch
        // Dismissing the result notice and seeking again checks that the slider is not left locked
        // after singing.
        app.Run("click m_Btn_Cancel_TwoBtn", "set " + panel + "m_Slider_PlayProgress 3", "call DynamicNoteUIManager.TriggerEvent_OnDrag");
        Assert.Equal(3, DynamicNoteManager.instance.m_CurPlayTime, 1);   // seeking works again once singing has finished
    }

    /// <summary>Sings each stage note at its pitch, with a short breath before each.</summary>
    private static void SingStage()
    {
        // The keys are the step name followed by the octave, for example "A4". A note without an
        // entry throws KeyNotFoundException.
        var herz = DynamicNoteManager.instance.m_HerzDataDic;
        var notes = DynamicNoteManager.instance.m_OriginalNoteDataList;
        // Note k gets a 2.5 s slot, and its tone runs from 0.3 s to 2.4 s inside it. For two notes
        // that gives a 6 s file, with tones at 0.3–2.4 s and 2.8–4.9 s.
        Sing(notes.Count * 2.5f + 1, notes.Select((d, k) => (herz[d.m_NoteStep.ToString() + d.m_Octave], k * 2.5f + 0.3f, k * 2.5f + 2.4f)).ToArray());
    }

    [Fact]
    public void StageModePassesOffersTheNextLevelRetriesAndEndsAfterTheLast()
    {
        var (app, _) = Accounts.LoggedIn();
        app.Run("call UIManager.BtnEvent_OpenPage_Sing_Stage");
        // SingStage reads the notes of the level that has just opened, so it must run after the
        // stage page has opened.
        SingStage();
        var ui = DynamicNoteUIManager.instance;
        Assert.Equal("闯关模式[第1关]", ui.m_Text_MainTitle.text);
        // Level 1 holds two whole notes.
        Assert.Equal(2, ui.m_NoteHelperList.Count(x => x.NoteTimeType == NoteTimeType.Whole));
        app.WaitFor(() => App.Notice() != null, "level 1 sung", 10);
        Assert.StartsWith("恭喜您顺利过关！", App.Notice());
        // After a pass, the sing button stays hidden until the player picks the next level or a
        // retry.
        Assert.False(ui.m_Btn_Sing.gameObject.activeSelf);

        app.Run("click m_Btn_Cancel_TwoBtn");   // 下一关
        Assert.Equal("闯关模式[第2关]", ui.m_Text_MainTitle.text);
        // Ten seconds of silence scores 0, below the pass mark.
        Sing(10, (0, 0, 10));
        app.WaitFor(() => App.Notice() != null, "level 2 silent", 12);
        Assert.StartsWith("很抱歉您未能及格，请再接再厉！\n最终得分:0", App.Notice());
        app.Run("click m_Btn_Cancel_TwoBtn");   // 重试
        Assert.Equal("闯关模式[第2关]", ui.m_Text_MainTitle.text);

        // Setting the stage level makes the next pass end the stage. The notes sung are whatever
        // m_OriginalNoteDataList holds for the retried level.
        DynamicNoteManager.instance.m_StageLevel = 21;   // as if this were the last level
        SingStage();
        app.WaitFor(() => App.Notice() != null, "last level sung", 12);
        Assert.StartsWith("恭喜您顺利通过所有关卡！", App.Notice());
        app.Run("click m_Btn_Confirm_OneBtn");
        // Confirming the final notice closes the score view.
        Assert.False(ui.m_Panel_DynamicNoteRoot.activeSelf);
    }
}
