/*
 * Drives the single shared video player and its on-screen controls. PlayVideo loads clips from
 * Resources in one of four modes; StartPlayVideoOnURL prepares a URL or a Resources clip in a
 * coroutine and calls back once playback has begun; the BtnEvent methods handle play, pause, stop,
 * mute, speed, recording and closing. Every frame, Update copies the player's length and time into
 * the progress slider and time labels unless the user is dragging, and stores the position in
 * m_CurPlayTime. BtnEvent_PlayVideo seeks back to that stored position, so playback resumes where
 * it was until stop or close resets it to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoManager : MonoBehaviour
{
    private bool _isShowMainMenu;
    /// <summary>
    /// The setter shows or hides the main menu every time it is assigned, even when the value does
    /// not change.
    /// </summary>
    public bool IsShowMainMenu
    {
        get => _isShowMainMenu;
        set
        {
            _isShowMainMenu = value;
            if(value == true)
            {
                ShowMainMenu();
            }
            else
            {
                HideMainMenu();
            }
        }
    }

    public static VideoManager instance;

    public VideoPlayer m_VideoPlayer;

    public Button m_BtnPlay;
    public Button m_BtnPause;
    public Button m_BtnStop;

    public Button m_BtnMute;
    public Button m_BtnUnmute;

    public Button m_BtnRecord;
    public Button m_BtnRecordPlayback;
    public Button m_BtnRecordPlayStop;

    public Image m_MainScreen;
    public RectTransform m_MainMenu;

    public int m_SpeedIndex = 0;
    public List<float> m_SpeedList = new List<float>();

    public Slider m_SliderPlayProgress;
    public Text m_TextSpeed;
    public Text m_TextCurPlayTime;
    public Text m_TextTotalPlayTime;
    public Text m_Text_CurPlayingMediaName;
    public bool m_IsDragging;
    public double m_CurPlayTime;

    public GameObject m_LoadingCircle;

    public string m_VideoName;

    private void Awake()
    {
        instance = this;

        // Assigned through the property so that the menu starts hidden.
        IsShowMainMenu = false;

        // Index 0 is what closing a video returns to; BtnEvent_ChangeSpeed then cycles through
        // 1.0, 0.8, 0.9, 1.1 and 1.2 and back to 1.0.
        m_SpeedList = new List<float>() { 1.0f, 0.8f, 0.9f, 1.1f, 1.2f };
        m_SpeedIndex = 0;
        m_VideoPlayer.playbackSpeed = m_SpeedList[m_SpeedIndex];
        // A float of 1.0 prints as "1", so the label reads "1x"; 0.8 reads "0.8x".
        m_TextSpeed.text = m_SpeedList[m_SpeedIndex].ToString()+"x";
        m_CurPlayTime = 0;

        m_LoadingCircle.SetActive(false);
    }
    private void Start()
    {
        RecoverAllAudioSources();   // 恢复所有audio source

        // Unmutes only direct-output track 0 of the video; other tracks keep their state.
        m_VideoPlayer.SetDirectAudioMute(0, false); // video clip的声音不静音
    }
    /// <summary>
    /// 记录视频播放进度
    /// </summary>
    private void Update()
    {
        // Length runs first so that the slider's maximum is already the clip length when its value
        // is set, because a Slider clamps its value to its range.
        UpdateVideoTotalTime();
        UpdatePlayProgress();
    }
    public void UpdatePlayProgress()
    {
        if (m_VideoPlayer.isPrepared)
        {
            if (m_IsDragging == false)
            {
                // For example, a time of 125.7 seconds gives 2 minutes and 5 seconds, shown as
                // "02:05".
                var min = (int)(m_VideoPlayer.time / 60);
                var sec = (int)(m_VideoPlayer.time % 60);
                m_TextCurPlayTime.text = string.Format("{0:00}:{1:00}", min, sec);
                m_SliderPlayProgress.value = (float)m_VideoPlayer.time;
                m_CurPlayTime = m_VideoPlayer.time;
            }
            // Hides the spinner that BtnEvent_PlayVideo shows, on the first frame the player is
            // prepared.
            m_LoadingCircle.SetActive(false);
        }
    }
    public void UpdateVideoTotalTime()
    {
        if (m_VideoPlayer.isPrepared)
        {
            var min = Mathf.Floor((float)m_VideoPlayer.length / 60);
            var sec = Mathf.Floor((float)m_VideoPlayer.length % 60);
            m_TextTotalPlayTime.text = string.Format("{0:00}:{1:00}", min, sec);
            m_SliderPlayProgress.minValue = 0;
            m_SliderPlayProgress.maxValue = (float)m_VideoPlayer.length;
        }
    }
    public void OnDraging()
    {
        // While this flag is set, UpdatePlayProgress leaves the slider and the time label alone,
        // so the user's position is not overwritten.
        m_IsDragging = true;

        var min = (int)(m_SliderPlayProgress.value / 60);
        var sec = (int)(m_SliderPlayProgress.value % 60);
        m_TextCurPlayTime.text = string.Format("{0:00}:{1:00}", min, sec);
    }
    public void OnPointerUp()
    {
        // Seeks only after OnDraging has set the flag; the flag is cleared first so the next
        // frame's update takes over again.
        if (m_IsDragging == true)
        {
            m_IsDragging = false;
            m_VideoPlayer.time = m_SliderPlayProgress.value;
        }
    }

    public static void PlayVideo(PlayType _playType, string _videoName)
    {
        // Every mode except ListenAndSingMode assigns the clip before checking it, so an unknown
        // name leaves the player with no clip and changes nothing else. Those modes call Stop and
        // then BtnEvent_PlayVideo, which seeks to m_CurPlayTime rather than to zero.
        switch (_playType)
        {
            case PlayType.NormalMode:
                {
                    instance.m_VideoPlayer.clip = Resources.Load<VideoClip>("Videos/" + _videoName);
                    if (instance.m_VideoPlayer.clip != null)
                    {
                        instance.IsShowMainMenu = true;
                        instance.m_VideoPlayer.SetDirectAudioMute(0, false); // video clip的声音不静音
                        instance.m_VideoPlayer.Stop();
                        instance.m_MainScreen.gameObject.SetActive(true);
                        instance.m_VideoName = _videoName;
                        instance.BtnEvent_PlayVideo();
                    }
                }
                break;
            case PlayType.VideoOnlyMode:
                {
                    instance.m_VideoPlayer.clip = Resources.Load<VideoClip>("Videos/" + _videoName);
                    if (instance.m_VideoPlayer.clip != null)
                    {
                        instance.IsShowMainMenu = true;
                        // Video-only mode mutes the clip's own sound; audio-only mode instead
                        // hides the screen and keeps the sound on.
                        instance.m_VideoPlayer.SetDirectAudioMute(0, true); // video clip的声音静音
                        instance.m_VideoPlayer.Stop();
                        instance.m_MainScreen.gameObject.SetActive(true);
                        instance.m_VideoName = _videoName;
                        instance.BtnEvent_PlayVideo();
                    }
                }
                break;
            case PlayType.AudioOnlyMode:
                {
                    instance.m_VideoPlayer.clip = Resources.Load<VideoClip>("Videos/" + _videoName);
                    if (instance.m_VideoPlayer.clip != null)
                    {
                        instance.IsShowMainMenu = true;
                        instance.m_VideoPlayer.SetDirectAudioMute(0, false); // video clip的声音不静音
                        instance.m_VideoPlayer.Stop();
                        instance.m_MainScreen.gameObject.SetActive(false);
                        instance.m_VideoName = _videoName;
                        instance.BtnEvent_PlayVideo();
                    }
                }
                break;
            case PlayType.ListenAndSingMode:
                {
                    // Needs both a video clip and an audio clip with the same name; if either is
                    // missing, the current clip and state are left as they were.
                    var videoClip = Resources.Load<VideoClip>("Videos/" + _videoName);
                    var audioClip = Resources.Load<AudioClip>("AudioClips/" + _videoName);
                    if (videoClip != null && audioClip != null)
                    {
                        instance.m_VideoPlayer.clip = videoClip;
                        // This mode hides the main menu and does not start playback; instead it
                        // hands the audio clip to ListenAndSing and shows ListenAndSing's menu.
                        instance.IsShowMainMenu = false;
                        instance.m_VideoPlayer.Stop();
                        instance.m_MainScreen.gameObject.SetActive(true);
                        instance.m_VideoName = _videoName;
                        ListenAndSing.IsShowListenAndSingMenu = true;
                        ListenAndSing.instance.m_CurAudioClip = audioClip;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// 通过视频链接加载视频
    /// </summary>
    /// <param name="_videoPlayer"></param>
    /// <param name="_videoURL"></param>
    public static void StartPlayVideoOnURL(VideoPlayer _videoPlayer, string _videoURL, UnityAction _action)
    {
        instance.StartCoroutine(IPlayVideoOnURL(_videoPlayer, _videoURL, _action));
    }
    static IEnumerator IPlayVideoOnURL(VideoPlayer _videoPlayer, string _videoURL,UnityAction _action)
    {
        // A null player or an empty URL ends the coroutine without calling _action.
        if (_videoPlayer == null)
        {
            yield break;
        }

        if (string.IsNullOrEmpty(_videoURL))
        {
            yield break;
        }

        if (DataManager.instance.m_IsLocalLoad == false)
        {
            _videoPlayer.source = VideoSource.Url;
            _videoPlayer.url = _videoURL;
        }
        else
        {
            // Resources paths take no extension, so everything from the last dot on is dropped;
            // for example, "Dir/clip.mp4" becomes "Dir/clip".
            if (_videoURL.Contains("."))
            {
                _videoURL = _videoURL.Substring(0, _videoURL.LastIndexOf('.'));
            }
            _videoPlayer.source = VideoSource.VideoClip;
            _videoPlayer.clip = Resources.Load<VideoClip>(_videoURL);
        }

        // 开始播放
        bool isFailed = false;
        // The handler is removed on both exits, so repeated calls do not stack handlers on the
        // shared player.
        VideoPlayer.ErrorEventHandler onError = (source, message) => isFailed = true;
        _videoPlayer.errorReceived += onError;
        _videoPlayer.Prepare();

        // Polls at each end of frame with no time limit; once the player is prepared, it restarts
        // from zero and calls Play until isPlaying is true, and _action runs only after that,
        // never after an error.
        while (true)
        {
            yield return new WaitForEndOfFrame();

            if (isFailed)
            {
                _videoPlayer.errorReceived -= onError;
                NoticeManager.Show("网络错误，请重试", NoticeType.Type_1);
                yield break;
            }
            if (_videoPlayer.isPrepared)
            {
                _videoPlayer.time = 0;
                _videoPlayer.Play();
                if (_videoPlayer.isPlaying)
                {
                    break;
                }
            }
        }
        _videoPlayer.errorReceived -= onError;
        _action?.Invoke();
    }

    /// <summary>
    /// 通过音频链接加载音频
    /// </summary>
    /// <param name="_audioURL"></param>
    /// <param name="_action"></param>
    public static void StartLoadAudioClipOnURL(string _audioURL,UnityAction<AudioClip> _action)
    {
        instance.StartCoroutine(ILoadAudioOnURL(_audioURL, _action));
    }
    public static IEnumerator ILoadAudioOnURL(string _audioURL, UnityAction<AudioClip> _action)
    {
        if (string.IsNullOrEmpty(_audioURL))
        {
            yield break;
        }

        // The using declaration disposes of the request when the coroutine ends, including on the
        // early error exit.
        using var webRequest = UnityWebRequestMultimedia.GetAudioClip(_audioURL, AudioType.MPEG);
        webRequest.SendWebRequest();

        do
        {
            yield return new WaitForEndOfFrame();
            // On a connection or protocol error, the notice is shown and _action is never called.
            if (webRequest.result == UnityWebRequest.Result.ConnectionError || webRequest.result == UnityWebRequest.Result.ProtocolError)
            {
                NoticeManager.Show("网络错误，请重试", NoticeType.Type_1);
                yield break;
            }
        } while (webRequest.isDone == false);
        _action?.Invoke(DownloadHandlerAudioClip.GetContent(webRequest));
    }

    #region btn events
    public void BtnEvent_PlayVideo()
    {
        m_BtnPlay.gameObject.SetActive(false);
        m_BtnPause.gameObject.SetActive(true);
        // Play is called before the seek to m_CurPlayTime, so playback resumes from the last
        // stored position; the spinner stays until UpdatePlayProgress sees the player prepared.
        m_VideoPlayer.Play();
        m_VideoPlayer.time = m_CurPlayTime;
        m_Text_CurPlayingMediaName.text = m_VideoName;
        m_LoadingCircle.SetActive(true);
        UserCenter.StartLearningCounter();
    }
    public void BtnEvent_PauseVideo()
    {
        m_BtnPlay.gameObject.SetActive(true);
        m_BtnPause.gameObject.SetActive(false);
        // m_CurPlayTime is left unchanged, so the next play resumes from here.
        m_VideoPlayer.Pause();
    }
    public void BtnEvent_StopVideo()
    {
        // Resets every stored position so that the next BtnEvent_PlayVideo starts from the
        // beginning.
        m_VideoPlayer.Stop();
        m_VideoPlayer.time = 0;
        m_CurPlayTime = 0;
        m_SliderPlayProgress.value = 0;
        m_BtnPlay.gameObject.SetActive(true);
        m_BtnPause.gameObject.SetActive(false);
    }

    public void BtnEvent_Mute()
    {
        m_BtnMute.gameObject.SetActive(false);
        m_BtnUnmute.gameObject.SetActive(true);

        // Mutes only the video's direct track 0; AudioSources keep playing.
        m_VideoPlayer.SetDirectAudioMute(0, true);
    }
    public void BtnEvent_Unmute()
    {
        m_BtnMute.gameObject.SetActive(true);
        m_BtnUnmute.gameObject.SetActive(false);

        m_VideoPlayer.SetDirectAudioMute(0, false);
    }

    public void BtnEvent_Record()
    {
        m_BtnRecord.gameObject.SetActive(false);
        m_BtnRecordPlayback.gameObject.SetActive(true);
        m_BtnRecordPlayStop.gameObject.SetActive(false);
        // Records from the default device (null) without looping, for up to 1800 seconds at 48000
        // Hz, into the record source's clip.
        AudioManager.instance.m_AudioSourceRecord.clip = Microphone.Start(null, false, 1800, 48000);
    }
    public void BtnEvent_RecordPlayback()
    {
        m_BtnRecord.gameObject.SetActive(false);
        m_BtnRecordPlayback.gameObject.SetActive(false);
        m_BtnRecordPlayStop.gameObject.SetActive(true);

        // Ends the recording before playback, so the clip holds what was captured.
        Microphone.End(null);
        AudioManager.instance.m_AudioSourceRecord.Play();
    }
    public void BtnEvent_RecordPlaybackStop()
    {
        m_BtnRecord.gameObject.SetActive(true);
        m_BtnRecordPlayback.gameObject.SetActive(false);
        m_BtnRecordPlayStop.gameObject.SetActive(false);
        AudioManager.instance.m_AudioSourceRecord.Stop();
    }

    public void BtnEvent_ChangeSpeed()
    {
        // Wraps with modulo; for example, index 4 of five entries moves back to 0, which is 1.0x.
        m_SpeedIndex = (m_SpeedIndex + 1) % m_SpeedList.Count;
        m_VideoPlayer.playbackSpeed = m_SpeedList[m_SpeedIndex];
        m_TextSpeed.text = m_SpeedList[m_SpeedIndex].ToString() + "x";
    }

    public void BtnEvent_CloseVideo()
    {
        // Returns the player to its starting state: sounds unmuted, speed back to index 0, screen
        // hidden and position zero, so the next PlayVideo begins at the start.
        HideMainMenu();
        RecoverAllAudioSources();
        instance.m_VideoPlayer.Stop();
        m_SpeedIndex = 0;
        m_VideoPlayer.playbackSpeed = m_SpeedList[m_SpeedIndex];
        m_TextSpeed.text = m_SpeedList[m_SpeedIndex].ToString() + "x";
        instance.m_MainScreen.gameObject.SetActive(false);
        m_VideoPlayer.time = 0;
        m_CurPlayTime = 0;
        UserCenter.StopLearningCounter();
    }

    public void TriggerEvent_ClickScreen()
    {
        IsShowMainMenu = !IsShowMainMenu;
    }
    #endregion

    /// <summary>
    /// 显示主菜单
    /// </summary>
    public void ShowMainMenu()
    {
        m_MainMenu.gameObject.SetActive(true);
    }
    /// <summary>
    /// 隐藏主菜单
    /// </summary>
    public void HideMainMenu()
    {
        m_MainMenu.gameObject.SetActive(false);
    }

    /// <summary>
    /// 静音所有其他音频播放源
    /// </summary>
    public void MuteAllOtherAudioSources()
    {
        // FindObjectsOfType returns only active objects, so sources on inactive objects keep their
        // mute state; the video's own sound is handled through SetDirectAudioMute instead.
        List<AudioSource> audioSourceList = new List<AudioSource>(FindObjectsOfType<AudioSource>());
        for (int i = 0; i < audioSourceList.Count; i++)
        {
            var audioSource = audioSourceList[i];
            if (audioSource != null)
            {
                audioSource.mute = true;
            }
        }
    }

    /// <summary>
    /// 启用所有其他音频播放源
    /// </summary>
    public void RecoverAllAudioSources()
    {
        // Unmutes the same set of sources: every AudioSource on an active object, not only those
        // that MuteAllOtherAudioSources muted.
        List<AudioSource> audioSourceList = new List<AudioSource>(FindObjectsOfType<AudioSource>());
        for (int i = 0; i < audioSourceList.Count; i++)
        {
            var audioSource = audioSourceList[i];
            if (audioSource != null)
            {
                audioSource.mute = false;
            }
        }
    }
}
