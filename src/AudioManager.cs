/*
 * Drives one audio player screen with play, pause, stop, mute, seek, speed and a
 * record-and-playback aside, all on m_AudioSource and m_AudioSourceRecord. Awake sets the static
 * instance, fills the speed list and applies speed index 0. After that, Update keeps the time
 * labels and the progress slider in step with the source every frame, unless a drag is in
 * progress, and copies the source time into m_CurPlayTime, which BtnEvent_PlayAudio uses to
 * resume. Each button handler hides one button of its pair or group and shows the other. Clips
 * arrive through the static URL loader, which runs on the instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. StartLoadAudioClipOnURL starts its coroutine on this object, so the loader
    /// cannot be used before Awake has run.
    /// </summary>
    public static AudioManager instance;
    #region 全局变量

    public AudioSource m_AudioSource; // 用于播放音频
    #endregion
    //////////////////////////////////////////////////////////////////
    #region 界面UI和按键
    public AudioSource m_AudioSourceRecord; // 用于播放录音

    public Button m_BtnPlay;
    public Button m_BtnPause;
    public Button m_BtnStop;
    public Button m_BtnMute;
    public Button m_BtnUnmute;
    public Button m_BtnRecord;
    public Button m_BtnRecordPlayback;
    public Button m_BtnRecordPlayStop;

    public RectTransform m_MainMenu;
    /// <summary>
    /// Index into m_SpeedList. Awake and BtnEvent_CloseAudio set it to 0, and BtnEvent_ChangeSpeed
    /// steps it forward with wrap-around.
    /// </summary>
    public int m_SpeedIndex;

    public Slider m_SliderPlayProgress; // 音频的播放进度条
    public Text m_TextSpeed; // 速度大小
    public Text m_TextCurPlayTime; // 当前音频的播放时间
    public Text m_TextTotalPlayTime; // 音频的总播放时间
    public Text m_Text_CurPlayingMediaName; // 当前播放的媒体文件名
    #endregion
    //////////////////////////////////////////////////////////////////

    #region 数据存储
    public bool m_IsDragging;

    /// <summary>
    /// Mirror of m_AudioSource.time, refreshed by UpdatePlayProgress while no drag is in progress.
    /// BtnEvent_PlayAudio seeks to it, and stop and close reset it to 0.
    /// </summary>
    public double m_CurPlayTime;

    /// <summary>
    /// Shown as the playing media name when playback starts.
    /// </summary>
    public string m_AudioName;
    #endregion
    //////////////////////////////////////////////////////////////////

    #region 静态成员
    private bool _isShowMainMenu;

    public void ShowMainMenu()
    {
        m_MainMenu.gameObject.SetActive(true);
    }

    public void HideMainMenu()
    {
        m_MainMenu.gameObject.SetActive(false);
    }

    /// <summary>
    /// The setter stores the flag and then shows or hides the menu. Calling ShowMainMenu or
    /// HideMainMenu directly, as BtnEvent_CloseAudio does, leaves the stored flag unchanged.
    /// </summary>
    public bool m_IsShowMainMenu
    {
        get { return _isShowMainMenu; }
        set
        {
            _isShowMainMenu = value;

            if (value) ShowMainMenu();
            else HideMainMenu();
        }
    }
    #endregion
    //////////////////////////////////////////////////////////////////

    #region Unity回调
    void Awake()
    {
        instance = this;

        // Replaces any list from the field initializer or the Inspector. BtnEvent_ChangeSpeed
        // walks this order, so speeds go 1.0, 0.8, 0.9, 1.1, 1.2 and then back to 1.0.
        m_SpeedList = new List<float>()
        {
            1.0f,
            0.8f,
            0.9f,
            1.1f,
            1.2f,
        };

        m_SpeedIndex = 0;
        // AudioSource pitch changes playback rate and tone together, so index 0 plays at normal
        // speed. The label shows the value followed by x, for example "1x".
        m_AudioSource.pitch = m_SpeedList[m_SpeedIndex];
        m_TextSpeed.text = m_SpeedList[m_SpeedIndex].ToString() + "x";

        m_CurPlayTime = 0;
    }

    void Start()
    {
        // Unmutes every active AudioSource in the scene at startup, clearing any mute set by
        // MuteAllOtherAudioSources.
        RecoverAllAudioSources();

        m_AudioSource.mute = false;
    }

    private void Update()
    {
        // The total time runs first so the slider's maxValue matches the clip before
        // UpdatePlayProgress assigns a value, since a Slider clamps its value to its range.
        UpdateAudioTotalTime();
        UpdatePlayProgress();
    }
    #endregion
    //////////////////////////////////////////////////////////////////
    #region 进度条UI
    public void UpdatePlayProgress()
    {
        // While the user drags, the slider and label show the drag position and are not
        // overwritten here.
        if (!m_IsDragging)
        {
            // The cast binds before the division, so 125.7 s becomes 125, giving 2 minutes and 5
            // seconds, shown as "02:05".
            int curMinute = (int)m_AudioSource.time / 60;
            int curSecond = (int)m_AudioSource.time % 60;
            m_TextCurPlayTime.text = string.Format("{0:00}:{1:00}", curMinute, curSecond);
            m_SliderPlayProgress.value = (float)m_AudioSource.time;

            m_CurPlayTime = m_AudioSource.time;
        }
    }

    public void UpdateAudioTotalTime()
    {
        // With no clip, the label and the slider range keep their previous values.
        if (m_AudioSource.clip == null) return;
        // Example: a 185.4 s clip gives 3 and 5, shown as "03:05", and a slider range of 0 to
        // 185.4.
        int minute = (int)(m_AudioSource.clip.length / 60);
        int second = (int)(m_AudioSource.clip.length % 60);
        m_TextTotalPlayTime.text = string.Format("{0:00}:{1:00}", minute, second);
        m_SliderPlayProgress.minValue = 0;
        m_SliderPlayProgress.maxValue = m_AudioSource.clip.length;
    }

    public void OnDraging()
    {
        // Marks a drag so Update stops writing the slider, and shows the dragged position as mm:ss
        // without seeking yet.
        m_IsDragging = true;

        int curMinute = (int)m_SliderPlayProgress.value / 60;
        int curSecond = (int)m_SliderPlayProgress.value % 60;
        m_TextCurPlayTime.text = string.Format("{0:00}:{1:00}", curMinute, curSecond);
    }

    public void OnPointerUp()
    {
        // Seeking happens only on the release that ends a drag, and the new time is read from the
        // slider value.
        if (m_IsDragging)
        {
            m_IsDragging = false;

            m_AudioSource.time = m_SliderPlayProgress.value;
        }

    }
    #endregion
    //////////////////////////////////////////////////////////////////
    #region 网络上的音频处理
    public static void StartLoadAudioClipOnURL(string _audioURL, UnityAction<AudioClip> _action)
    {
        // A static method cannot start a coroutine itself, so it runs on the singleton.
        instance.StartCoroutine(ILoadAudioOnURL(_audioURL, _action));
    }

    public static IEnumerator ILoadAudioOnURL(string _audioURL, UnityAction<AudioClip> _action)
    {
        // A null or empty URL ends the coroutine without calling the action.
        if (string.IsNullOrEmpty(_audioURL)) yield break;

        using UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequestMultimedia.GetAudioClip(_audioURL, AudioType.MPEG);

        // The request is not yielded on; the loop below checks it once per frame.
        webRequest.SendWebRequest();

        // Polls once per frame; on a connection or protocol error it shows an error notice and
        // ends without calling the action.
        do
        {
            yield return new WaitForEndOfFrame();

            if (webRequest.result == UnityEngine.Networking.UnityWebRequest.Result.ConnectionError
                || webRequest.result == UnityEngine.Networking.UnityWebRequest.Result.ProtocolError)
            {
                NoticeManager.Show("网络错误，请重试", NoticeType.Type_1);
                yield break;
            }

        } while (!webRequest.isDone);


        // Reached only when the request finished without a connection or protocol error. The clip
        // is decoded as MPEG, matching the request type. The using declaration disposes the
        // request when the coroutine ends, both here and on the early exit.
        _action?.Invoke(UnityEngine.Networking.DownloadHandlerAudioClip.GetContent(webRequest));
    }
    #endregion
    //////////////////////////////////////////////////////////////////
    #region 播放和暂停
    public void BtnEvent_PlayAudio()
    {
        m_BtnPlay.gameObject.SetActive(false);
        m_BtnPause.gameObject.SetActive(true);

        m_AudioSource.Play();
        // Setting time after Play makes playback continue from m_CurPlayTime. That value is the
        // last position Update copied, or 0 after stop or close.
        m_AudioSource.time = (float)m_CurPlayTime;

        m_Text_CurPlayingMediaName.text = m_AudioName;

        // Within this class, only BtnEvent_CloseAudio stops the counter; pause and stop leave it
        // running.
        UserCenter.StartLearningCounter();
    }

    public void BtnEvent_PauseAudio()
    {
        m_BtnPlay.gameObject.SetActive(true);
        m_BtnPause.gameObject.SetActive(false);

        m_AudioSource.Pause();
    }

    /// <summary>
    /// Rewinds the source, the stored time and the slider together so the next play starts at 0.
    /// </summary>
    public void BtnEvent_StopVideo()
    {
        m_AudioSource.Stop();
        m_AudioSource.time = 0;
        m_CurPlayTime = 0;

        m_SliderPlayProgress.value = 0;

        m_BtnPlay.gameObject.SetActive(true);
        m_BtnPause.gameObject.SetActive(false);
    }
    #endregion
    //////////////////////////////////////////////////////////////////
    #region 静音 & 取消静音
    public void BtnEvent_Mute()
    {
        m_BtnMute.gameObject.SetActive(false);
        m_BtnUnmute.gameObject.SetActive(true);

        m_AudioSource.mute = true;
    }

    public void BtnEvent_Unmute()
    {
        m_BtnMute.gameObject.SetActive(true);
        m_BtnUnmute.gameObject.SetActive(false);

        m_AudioSource.mute = false;
    }
    #endregion
    //////////////////////////////////////////////////////////////////
    #region 录音和回放录音
    public void BtnEvent_Record()
    {
        m_BtnRecord.gameObject.SetActive(false);
        m_BtnRecordPlayback.gameObject.SetActive(true);
        m_BtnRecordPlayStop.gameObject.SetActive(false);

        // Without a loaded clip the buttons still switch, but nothing is recorded.
        if (m_AudioSource.clip != null)
        {
            // Records from the default device (null), without looping, at 48000 Hz, for the clip
            // length truncated to whole seconds. A 30.9 s clip gives a 30 s recording.
            m_AudioSourceRecord.clip = Microphone.Start(null, false, (int)m_AudioSource.clip.length, 48000);
        }
    }

    public void BtnEvent_RecordPlayback()
    {
        m_BtnRecord.gameObject.SetActive(false);
        m_BtnRecordPlayback.gameObject.SetActive(false);
        m_BtnRecordPlayStop.gameObject.SetActive(true);

        // Stops the default device's recording before playing it, even if the set length has not
        // yet elapsed.
        Microphone.End(null);

        m_AudioSourceRecord.Play();
    }

    public void BtnEvent_RecordPlaybackStop()
    {
        m_BtnRecord.gameObject.SetActive(true);
        m_BtnRecordPlayback.gameObject.SetActive(false);
        m_BtnRecordPlayStop.gameObject.SetActive(false);

        m_AudioSourceRecord.Stop();
    }
    #endregion
    //////////////////////////////////////////////////////////////////
    #region 播放速度
    public List<float> m_SpeedList = new List<float>(); // 播放速度选项：用于加快播放速度（越小越慢，=1为原倍速）

    public void BtnEvent_ChangeSpeed()
    {
        // Wraps to 0 after the last entry: with five speeds, index 4 becomes (4 + 1) % 5 = 0.
        m_SpeedIndex = (m_SpeedIndex + 1) % m_SpeedList.Count;

        m_AudioSource.pitch = m_SpeedList[m_SpeedIndex];
        m_TextSpeed.text = m_SpeedList[m_SpeedIndex].ToString() + "x";
    }
    #endregion
    //////////////////////////////////////////////////////////////////

    #region 关闭音频
    public void BtnEvent_CloseAudio()
    {
        HideMainMenu();
        m_AudioSource.Stop();

        // The speed, its pitch and its label are reset.
        m_SpeedIndex = 0;
        m_AudioSource.pitch = m_SpeedList[m_SpeedIndex];
        m_TextSpeed.text = m_SpeedList[m_SpeedIndex].ToString() + "x";

        // Zeroing both the source time and m_CurPlayTime makes the next BtnEvent_PlayAudio start
        // from the beginning.
        m_AudioSource.time = 0;
        m_CurPlayTime = 0;

        UserCenter.StopLearningCounter();
    }
    #endregion
    //////////////////////////////////////////////////////////////////
    #region 方法

    public void MuteAllOtherAudioSources()
    {
        // FindObjectsOfType returns only active objects, so inactive sources keep their state.
        // m_AudioSource and m_AudioSourceRecord are muted too when they are active.
        List<AudioSource> audioSourceList = new List<AudioSource>(FindObjectsOfType<AudioSource>());

        for (int i = 0; i < audioSourceList.Count; i++)
        {
            var audioSource = audioSourceList[i];

            if (audioSource != null) audioSource.mute = true;
        }
    }

    public void RecoverAllAudioSources()
    {
        // Same scan as above, clearing mute on every active source.
        List<AudioSource> audioSourceList = new List<AudioSource>(FindObjectsOfType<AudioSource>());

        for (int i = 0; i < audioSourceList.Count; i++)
        {
            var audioSource = audioSourceList[i];

            if (audioSource != null) audioSource.mute = false;
        }
    }
    #endregion
}
