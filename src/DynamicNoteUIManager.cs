/*
 * Runs the score-playback and sight-singing panel through flags shared on
 * DynamicNoteManager.instance: m_IsPlaying, m_IsGetSingData and m_CurPlayTime. While playing,
 * Update moves the playhead into the measure that holds the current time and scrolls the notes
 * container in step with elapsed time, then stops everything once the time reaches the whole
 * length. Most button handlers rewrite those shared flags and swap which buttons are visible.
 * Dragging the slider seeks by rewriting the time and each note's m_IsPlayed flag. The static
 * helpers all go through the singleton, so Awake must have run before any of them is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DynamicNoteUIManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; every static method dereferences it, so calling one before Awake throws a
    /// NullReferenceException.
    /// </summary>
    public static DynamicNoteUIManager instance;

    /// <summary>
    /// When true, BtnEvent_Sing also shows each note's sing-data text.
    /// </summary>
    public bool m_IsDebug;

    public GameObject m_Panel_DynamicNoteRoot;

    public Text m_Text_MainTitle;

    /// <summary>
    /// Scrolled content holding the measures; MoveScrollView sets its localPosition, and
    /// ClearNoteHelperList parks the playhead here before measures are destroyed.
    /// </summary>
    public RectTransform m_NotesParent;

    public NoteHelper m_NotePrefab;

    public MeasureHelper m_MeasurePrefab;

    public Button m_Btn_Play, m_Btn_Pause, m_Btn_StopPlay;

    public Button m_Btn_Sing, m_Btn_StopSinging;

    public Button m_Btn_Mute, m_Btn_Unmute;

    public Button m_Btn_Quit;

    public Slider m_Slider_PlayProgress;

    public Text m_Text_CurPlayTime, m_Text_PlayWholeTime;

    /// <summary>
    /// Playhead marker, reparented into whichever measure contains the current time; hidden on
    /// enable and shown by Play or by a confirmed Sing.
    /// </summary>
    public Transform m_PlayTimeLine;

    /// <summary>
    /// Same time unit as m_CurPlayTime; MoveTimeLine divides by it, so it must be nonzero.
    /// </summary>
    public float m_TimePerMeasure;

    public RectTransform m_ScrollRect_Notes;

    public GameObject m_Panel_Figures;

    [HideInInspector] public List<NoteHelper> m_NoteHelperList = new List<NoteHelper>();

    [HideInInspector] public List<MeasureHelper> m_MeasureHelperList = new List<MeasureHelper>();

    public delegate void OnSingFinished();

    /// <summary>
    /// Fired by CheckPlayFinished when playback reaches the end, and cleared by BtnEvent_Quit so
    /// that handlers do not carry over to the next opening.
    /// </summary>
    public OnSingFinished OnSingFinishedEvent;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        m_PlayTimeLine.gameObject.SetActive(false);
    }

    private void Start()
    {
        m_Btn_Play.gameObject.SetActive(true);
        m_Btn_Pause.gameObject.SetActive(false);
        m_Btn_StopPlay.gameObject.SetActive(true);

        m_Btn_Sing.gameObject.SetActive(true);
        m_Btn_StopSinging.gameObject.SetActive(false);
    }

    void Update()
    {
        // Nothing moves while stopped or paused; seeking in that state goes through
        // TriggerEvent_OnDrag instead.
        if (DynamicNoteManager.instance.m_IsPlaying == false)
        {
            return;
        }

        MoveTimeLine(DynamicNoteManager.instance.m_CurPlayTime);
        MoveScrollView(DynamicNoteManager.instance.m_CurPlayTime);
        CheckPlayFinished();
    }

    /// <summary>
    /// Measure numbers start at 1, hence the +1. Example: 2 per measure at time 5 gives measure 3,
    /// and (5 % 2) / 2 = 0.5 puts the line halfway across. Width comes from the prefab's notes
    /// area, so every measure is expected to share that size. If no measure has that Number, the
    /// line stays where it was.
    /// </summary>
    void MoveTimeLine(float _curPlayTime)
    {
        int measureIndex = (int)(_curPlayTime / m_TimePerMeasure) + 1;

        float measureWidth = m_MeasurePrefab.m_NotesParent.GetComponent<RectTransform>().sizeDelta.x;

        float measureHeight = m_MeasurePrefab.m_NotesParent.GetComponent<RectTransform>().sizeDelta.y;

        float newX = (_curPlayTime % m_TimePerMeasure) / m_TimePerMeasure * measureWidth;

        float newY = measureHeight * 0.5f;

        foreach (MeasureHelper tmpMeasure in m_MeasureHelperList)
        {
            if (tmpMeasure.Number == measureIndex)
            {
                // SetParent keeps the world transform by default, so scale is reset and the
                // position is then set in the measure's local space, vertically centred.
                m_PlayTimeLine.SetParent(tmpMeasure.m_NotesParent);
                m_PlayTimeLine.localScale = Vector3.one;
                m_PlayTimeLine.localPosition = new Vector3(newX, newY);
            }
        }
    }

    /// <summary>
    /// Slides content left by the elapsed fraction of the overflow width. Example: content 3000
    /// wide at scale 1 in a 1000-wide view gives an overflow of 2000, so at half the duration x is
    /// -1000. y stays at -133, matching OpenDynamicNotePanel. The duration is expected to be above
    /// zero.
    /// </summary>
    void MoveScrollView(float _curPlayTime)
    {
        float duration = DynamicNoteManager.instance.m_CurPlayWholeTime;
        float scaleX = m_NotesParent.localScale.x;
        float widthDiff = m_NotesParent.sizeDelta.x * scaleX - m_ScrollRect_Notes.sizeDelta.x;
        m_NotesParent.localPosition = (_curPlayTime / duration) * widthDiff * Vector3.left - Vector3.up * 133f;
    }

    void CheckPlayFinished()
    {
        bool isPlaying = DynamicNoteManager.instance.m_IsPlaying;
        float curPlayTime = DynamicNoteManager.instance.m_CurPlayTime;
        float curPlayWholeTime = DynamicNoteManager.instance.m_CurPlayWholeTime;

        if (isPlaying && curPlayTime >= curPlayWholeTime)
        {
            // StopPlay rewinds to zero and redraws; clearing m_IsGetSingData afterwards also ends
            // a sing session, and subscribers are notified only after that reset.
            BtnEvent_StopPlay();
            DynamicNoteManager.instance.m_IsGetSingData = false;

            if (OnSingFinishedEvent != null)
            {
                OnSingFinishedEvent.Invoke();
            }
        }
    }

    /// <summary>
    /// Ignored while sing data is being gathered. Otherwise it pauses, jumps the view to the slider
    /// value and writes that value as the current time. Notes at or after that time are flagged
    /// unplayed and earlier ones played; a note exactly at the value counts as unplayed.
    /// </summary>
    public void TriggerEvent_OnDrag()
    {
        if (DynamicNoteManager.instance.m_IsGetSingData)
        {
            return;
        }

        BtnEvent_Pause();
        MoveTimeLine(m_Slider_PlayProgress.value);
        MoveScrollView(m_Slider_PlayProgress.value);
        DynamicNoteManager.instance.m_CurPlayTime = m_Slider_PlayProgress.value;

        foreach (NoteHelper noteHelper in m_NoteHelperList)
        {
            if (noteHelper.m_MyTime >= m_Slider_PlayProgress.value)
            {
                noteHelper.m_IsPlayed = false;
            }
            else
            {
                noteHelper.m_IsPlayed = true;
            }
        }
    }

    /// <summary>
    /// Leaves m_CurPlayTime untouched, so it resumes from a pause or seek; it also hides the test
    /// signs left from a singing pass.
    /// </summary>
    public void BtnEvent_Play()
    {
        DynamicNoteManager.instance.m_IsPlaying = true;

        m_Btn_Play.gameObject.SetActive(false);
        m_Btn_Pause.gameObject.SetActive(true);
        m_Btn_StopPlay.gameObject.SetActive(true);

        m_Btn_Sing.gameObject.SetActive(true);
        m_Btn_StopSinging.gameObject.SetActive(false);

        m_PlayTimeLine.gameObject.SetActive(true);

        foreach (NoteHelper noteHelper in m_NoteHelperList)
        {
            noteHelper.m_TestSign.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Keeps the current time and the visible playhead so that Play continues from here.
    /// </summary>
    public void BtnEvent_Pause()
    {
        DynamicNoteManager.instance.m_IsPlaying = false;

        m_Btn_Play.gameObject.SetActive(true);
        m_Btn_Pause.gameObject.SetActive(false);
        m_Btn_StopPlay.gameObject.SetActive(true);

        m_Btn_Sing.gameObject.SetActive(true);
        m_Btn_StopSinging.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rewinds to zero, redraws playhead and scroll at the start, and clears every note's played
    /// flag.
    /// </summary>
    public void BtnEvent_StopPlay()
    {
        DynamicNoteManager.instance.m_IsPlaying = false;
        DynamicNoteManager.instance.m_CurPlayTime = 0f;

        m_Btn_Play.gameObject.SetActive(true);
        m_Btn_Pause.gameObject.SetActive(false);
        m_Btn_StopPlay.gameObject.SetActive(true);

        m_Btn_Sing.gameObject.SetActive(true);
        m_Btn_StopSinging.gameObject.SetActive(false);

        MoveTimeLine(DynamicNoteManager.instance.m_CurPlayTime);
        MoveScrollView(DynamicNoteManager.instance.m_CurPlayTime);

        foreach (NoteHelper noteHelper in m_NoteHelperList)
        {
            noteHelper.m_IsPlayed = false;
        }
    }

    /// <summary>
    /// Works in two phases. It first stops and rewinds, hides all playback buttons, shows the
    /// figures panel and resets each note's sing values and sign. The delegate passed to the notice
    /// holds the actual start, so m_IsPlaying stays false until it runs.
    /// </summary>
    public void BtnEvent_Sing()
    {
        DynamicNoteManager.instance.m_IsPlaying = false;
        DynamicNoteManager.instance.m_CurPlayTime = 0f;

        m_Btn_Play.gameObject.SetActive(false);
        m_Btn_Pause.gameObject.SetActive(false);
        m_Btn_StopPlay.gameObject.SetActive(false);

        m_Btn_Sing.gameObject.SetActive(false);
        m_Btn_StopSinging.gameObject.SetActive(true);

        m_Panel_Figures.SetActive(true);

        MoveTimeLine(DynamicNoteManager.instance.m_CurPlayTime);
        MoveScrollView(DynamicNoteManager.instance.m_CurPlayTime);

        foreach (NoteHelper noteHelper in m_NoteHelperList)
        {
            noteHelper.m_TestSign.color = Color.white;
            noteHelper.m_TestSign.gameObject.SetActive(true);
            noteHelper.m_Text_SingData.gameObject.SetActive(m_IsDebug);
            noteHelper.m_IsPlayed = true;
            noteHelper.m_MySingData = 0;
            noteHelper.m_MySingLevel = 0f;
        }

        NoticeManager.Show("请准备开始视唱", NoticeType.Type_4, delegate
        {
            DynamicNoteManager.instance.m_IsPlaying = true;
            DynamicNoteManager.instance.m_IsGetSingData = true;
            m_PlayTimeLine.gameObject.SetActive(true);

            string microphoneDeviceName = ListenAndSing.instance.m_CurMicroPhoneDeviceName;

            // Microphone.Start takes whole seconds, so the length truncates (12.7 becomes 12). It
            // records in looping mode at 48000 Hz into the user-data AudioSource, which is then
            // set to 1% volume.
            int lengthSec = (int)DynamicNoteManager.instance.m_CurPlayWholeTime;
            int frequency = 48000;

            ListenAndSing.instance.m_AudioSource_UserData.clip = Microphone.Start(microphoneDeviceName, true, lengthSec, frequency);
            ListenAndSing.instance.m_AudioSource_UserData.volume = 0.01f;

            // Waits a frame at a time until the microphone has written samples, so playback does
            // not start on an empty clip.
            StartCoroutine(IPlayUserDataWhenRecording(microphoneDeviceName));
        }, null, 3, "确定", "取消");
    }

    private IEnumerator IPlayUserDataWhenRecording(string _microphoneDeviceName)
    {
        while (Microphone.GetPosition(_microphoneDeviceName) <= 0)
        {
            yield return null;
        }
        ListenAndSing.instance.m_AudioSource_UserData.Play();
    }

    /// <summary>
    /// Clears both shared flags and rewinds. It restores the idle buttons and hides the figures
    /// panel. Test signs go back to white but stay visible until Play hides them.
    /// </summary>
    public void BtnEvent_StopSing()
    {
        DynamicNoteManager.instance.m_IsPlaying = false;
        DynamicNoteManager.instance.m_IsGetSingData = false;
        DynamicNoteManager.instance.m_CurPlayTime = 0f;

        m_Btn_Play.gameObject.SetActive(true);
        m_Btn_Pause.gameObject.SetActive(false);
        m_Btn_StopPlay.gameObject.SetActive(true);

        m_Btn_Sing.gameObject.SetActive(true);
        m_Btn_StopSinging.gameObject.SetActive(false);

        m_Panel_Figures.SetActive(false);

        MoveTimeLine(DynamicNoteManager.instance.m_CurPlayTime);
        MoveScrollView(DynamicNoteManager.instance.m_CurPlayTime);

        foreach (NoteHelper noteHelper in m_NoteHelperList)
        {
            noteHelper.m_IsPlayed = false;
            noteHelper.m_TestSign.color = Color.white;
        }
    }

    /// <summary>
    /// Only the static DynamicNoteManager.s_IsMute flag and the button pair change; reading the
    /// flag happens outside this class.
    /// </summary>
    public void BtnEvent_Mute()
    {
        m_Btn_Mute.gameObject.SetActive(false);
        m_Btn_Unmute.gameObject.SetActive(true);

        DynamicNoteManager.s_IsMute = true;
    }

    public void BtnEvent_Unmute()
    {
        m_Btn_Mute.gameObject.SetActive(true);
        m_Btn_Unmute.gameObject.SetActive(false);

        DynamicNoteManager.s_IsMute = false;
    }

    /// <summary>
    /// Stops and rewinds, hides the panel root, shows the slider again, drops all sing-finished
    /// subscribers, then destroys every created note and measure.
    /// </summary>
    public void BtnEvent_Quit()
    {
        DynamicNoteManager.instance.m_IsPlaying = false;
        DynamicNoteManager.instance.m_IsGetSingData = false;
        DynamicNoteManager.instance.m_CurPlayTime = 0f;

        instance.m_Panel_DynamicNoteRoot.SetActive(false);
        instance.m_Slider_PlayProgress.gameObject.SetActive(true);

        instance.OnSingFinishedEvent = null;

        ClearNoteHelperList();
    }

    /// <summary>
    /// The cast binds before the division, so 125.9 becomes 125, shown as 02:05. Setting the slider
    /// value keeps it in step with playback.
    /// </summary>
    public static void DisplayCurPlayTime(float _time)
    {
        int minute = (int)_time / 60;
        int second = (int)_time % 60;

        instance.m_Text_CurPlayTime.text = string.Format("{0:00}:{1:00}", minute, second);

        instance.m_Slider_PlayProgress.value = _time;
    }

    /// <summary>
    /// Sets the slider range to the whole time; "{0:00}" pads to at least two digits, so 100
    /// minutes prints three.
    /// </summary>
    public static void SetPlayWholeTime(float _time)
    {
        int minute = (int)_time / 60;
        int second = (int)_time % 60;
        instance.m_Text_PlayWholeTime.text = string.Format("{0:00}:{1:00}", minute, second);

        instance.m_Slider_PlayProgress.maxValue = _time;
    }

    /// <summary>
    /// The playhead may sit inside a measure, and destroying a measure destroys its children, so it
    /// is moved back to the content first.
    /// </summary>
    public static void ClearNoteHelperList()
    {
        instance.m_PlayTimeLine.SetParent(instance.m_NotesParent);

        for (int i = 0; i < instance.m_NoteHelperList.Count; i++)
        {
            Destroy(instance.m_NoteHelperList[i].gameObject);
        }

        instance.m_NoteHelperList.Clear();

        for (int i = 0; i < instance.m_MeasureHelperList.Count; i++)
        {
            Destroy(instance.m_MeasureHelperList[i].gameObject);
        }

        instance.m_MeasureHelperList.Clear();
    }

    /// <summary>
    /// Resets to the idle state; the (0, -133) position equals what MoveScrollView yields at time
    /// zero.
    /// </summary>
    public static void OpenDynamicNotePanel()
    {
        instance.m_Btn_Play.gameObject.SetActive(true);
        instance.m_Btn_Pause.gameObject.SetActive(false);
        instance.m_Btn_StopPlay.gameObject.SetActive(true);
        instance.m_Btn_Sing.gameObject.SetActive(true);
        instance.m_Btn_StopSinging.gameObject.SetActive(false);
        instance.m_Panel_Figures.SetActive(false);

        DynamicNoteManager.instance.m_CurPlayTime = 0f;
        instance.m_PlayTimeLine.gameObject.SetActive(false);
        instance.m_NotesParent.localPosition = Vector3.down * 133f;
    }

    /// <summary>
    /// For each note whose first beam is Begin, it collects that note, every later Continue note
    /// and the first End note into the Begin note's group. Other notes in between are skipped, and
    /// with no End the scan runs to the list's end. The list must be in score order, and group
    /// lists are appended to, never cleared.
    /// </summary>
    public static void CreateNoteGroup()
    {
        for (int i = 0; i < instance.m_NoteHelperList.Count; i++)
        {
            NoteHelper noteHelper = instance.m_NoteHelperList[i];

            if (noteHelper.m_NoteData.m_Beam_1 == NoteBeamType.Begin)
            {
                noteHelper.m_MyGroupNoteList.Add(noteHelper);

                for (int j = i + 1; j < instance.m_NoteHelperList.Count; j++)
                {
                    NoteHelper tmpNoteHelper = instance.m_NoteHelperList[j];

                    if (tmpNoteHelper.m_NoteData.m_Beam_1 == NoteBeamType.Continue)
                    {
                        noteHelper.m_MyGroupNoteList.Add(tmpNoteHelper);
                    }
                    else if (tmpNoteHelper.m_NoteData.m_Beam_1 == NoteBeamType.End)
                    {
                        noteHelper.m_MyGroupNoteList.Add(tmpNoteHelper);
                        break;
                    }
                }
            }
        }
    }

    public static void UnifyNoteTailHeight()
    {
        foreach (NoteHelper noteHelper in instance.m_NoteHelperList)
        {
            noteHelper.UnifyStemHeight();
        }
    }

    /// <summary>
    /// Linear search by m_NoteID that returns the first match, or null when none matches.
    /// </summary>
    public static NoteHelper GetNoteHelper(NoteData _noteData)
    {
        foreach (NoteHelper noteHelper in instance.m_NoteHelperList)
        {
            if (noteHelper.m_NoteData.m_NoteID == _noteData.m_NoteID)
            {
                return noteHelper;
            }
        }

        return null;
    }
}
