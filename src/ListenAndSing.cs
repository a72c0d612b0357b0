/*
 * Runs a listen-then-sing pitch exercise. First the reference video plays muted while its mp3
 * plays through m_AudioSource_Standard. Then the microphone records for the same clip length, and
 * the recording plays back through m_AudioSource_UserData. Every frame, Update reads the audio
 * spectrum and writes the peak frequency into the current time segment of the herz array of each
 * source that is mid-clip. When playback ends, IGetUserData compares the two herz arrays segment
 * by segment with GetScore and shows the average. The reference clip must have loaded before
 * singing starts, because the recording length comes from m_CurAudioClip.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ListenAndSing : MonoBehaviour
{
    #region 全局变量
    /// <summary>
    /// 数组的最大长度，用于缓存Herz数据
    /// </summary>
    public float[] m_StandardList = new float[c_DataArrayLength]; // 标准音读取到的最大频率列表
    /// <summary>
    /// Within this class these float arrays are only cleared. m_UserDataList.Length bounds the
    /// scoring loop, so it must equal the herz arrays' length, which HerzDataArrayLength keeps for
    /// all four.
    /// </summary>
    public float[] m_UserDataList = new float[c_DataArrayLength]; // 用户的Herz数据列表

    public int[] m_StandardHerzList = new int[c_DataArrayLength];
    public int[] m_UserHerzList = new int[c_DataArrayLength];

    /// <summary>
    /// 为了提高Demo性能，简化数据的处理，将每段音频的数据总数设定为一个固定值
    /// </summary>
    public const int c_DataArrayLength = 11;

    /// <summary>
    /// Only stored; nothing in this class reads it back.
    /// </summary>
    private int _HerzDataArrayLength;

    /// <summary>
    /// 当设置实际的数组长度时
    /// </summary>
    public int HerzDataArrayLength
    {
        // Set-only. Replaces all four arrays with new zero-filled ones of the given length, so set
        // it before a round rather than during one.
        set
        {
            _HerzDataArrayLength = value;

            m_StandardList = new float[value];
            m_UserDataList = new float[value];

            m_StandardHerzList = new int[value];
            m_UserHerzList = new int[value];
        }
    }
    #endregion

    private bool _isShowListenAndSingMenu;

    #region UI按键和面板
    public Button m_Btn_PlayStandard; // 播放标准音
    public Button m_Btn_Stop; // 暂停

    public Button m_Btn_StartSing; // 开始跟唱

    public Button m_Btn_Close; // 关闭听唱菜单

    public Text m_Text_ScoreTitle; // 分数标识，初始化时需要隐藏他
    public Text m_Text_Score;
    public Text m_Text_Notice; // 提示文字

    public RectTransform m_ListenAndSingPanel;
    #endregion
    //////////////////////////////////////////////////////////////////
    #region 音频与麦克风相关
    public AudioSource m_AudioSource_Standard; // 播放标准音用的AudioSource

    public AudioSource m_AudioSource_UserData; // 播放用户自己的声音用的AudioSource

    public AudioClip m_CurAudioClip; // 当前的音频文件

    public bool m_IsHaveMicroPhone; // 是否有麦克风
    public string m_CurMicroPhoneDeviceName; // 当前麦克风设备的名称
    #endregion
    //////////////////////////////////////////////////////////////////

    #region 静态成员
    public static ListenAndSing instance;

    /// <summary>
    /// 显示和隐藏听唱菜单
    /// </summary>
    public static bool IsShowListenAndSingMenu
    {
        // Dereferences the instance, so it needs Awake to have run.
        get { return instance._isShowListenAndSingMenu; }
        set
        {
            instance._isShowListenAndSingMenu = value;
            if (value) instance.ShowListenAndSingMenu();
            else instance.HideListenAndSingMenu();
        }
    }
    #endregion
    //////////////////////////////////////////////////////////////////

    #region Unity回调
    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        m_Btn_PlayStandard.onClick.AddListener(BtnEvent_PlayStandard);
        m_Btn_StartSing.onClick.AddListener(BtnEvent_StartSing);
        m_Btn_Stop.onClick.AddListener(BtnEvent_Stop);
        m_Btn_Close.onClick.AddListener(BtnEvent_Close);

        // Clears any values the arrays received from the Inspector.
        for (int i = 0; i < m_StandardList.Length; i++)
        {
            m_StandardList[i] = 0;
        }
        for (int i = 0; i < m_UserDataList.Length; i++)
        {
            m_UserDataList[i] = 0;
        }

        // Takes the first listed device name when any exist; recording itself uses the default
        // device.
        string[] devices = Microphone.devices;

        if (devices.Length != 0)
        {
            m_IsHaveMicroPhone = true;
            m_CurMicroPhoneDeviceName = devices[0];
        }
        else m_IsHaveMicroPhone = false;
    }

    private void Update()
    {
        // Both calls read the same spectrum. Only the source whose time is inside its clip writes,
        // so during the reference the standard array fills, and during playback of the recording
        // the user array fills.
        GetHerzDataArray(m_AudioSource_Standard, m_StandardHerzList);
        GetHerzDataArray(m_AudioSource_UserData, m_UserHerzList);

        // Mirrors each array into its text list every frame.
        DebugHerzDataList(m_DebugList_Standard, m_StandardHerzList);
        DebugHerzDataList(m_DebugList_User, m_UserHerzList);
    }
    #endregion  
    //////////////////////////////////////////////////////////////////

    #region 按键回调方法

    /// <summary>
    /// 按下'播放标准音'按键，视频播放然后启动协程自动停止音频和视频的播放
    /// </summary>
    private void BtnEvent_PlayStandard()
    {
        // All three buttons stay hidden until IPlayStandard restores two of them after the clip
        // length.
        m_Btn_PlayStandard.gameObject.SetActive(false);
        m_Btn_StartSing.gameObject.SetActive(false);
        m_Btn_Stop.gameObject.SetActive(false);

        string videoUrl = DataManager.VideoFilePath + VideoManager.instance.m_VideoName + ".mp4";

        // The callbacks nest: the video callback sets up the player UI and then requests the mp3
        // with the same name. Only when that clip arrives do the standard audio, the timer
        // coroutine and the learning counter start.
        VideoManager.StartPlayVideoOnURL(VideoManager.instance.m_VideoPlayer, videoUrl, () =>
        {
            VideoManager.instance.IsShowMainMenu = true;
            // Silences the video's own track 0 so only the separate mp3 is heard.
            VideoManager.instance.m_VideoPlayer.SetDirectAudioMute(0, true);
            VideoManager.instance.m_MainScreen.gameObject.SetActive(true);

            VideoManager.instance.m_BtnPlay.gameObject.SetActive(false);
            VideoManager.instance.m_BtnPause.gameObject.SetActive(true);
            VideoManager.instance.m_LoadingCircle.SetActive(true);

            VideoManager.instance.m_Text_CurPlayingMediaName.text = VideoManager.instance.m_VideoName;

            VideoManager.StartLoadAudioClipOnURL(DataManager.AudioFilePath + VideoManager.instance.m_VideoName + ".mp3", (downloadedAudioClip) =>
            {
                m_AudioSource_Standard.clip = downloadedAudioClip;
                m_CurAudioClip = downloadedAudioClip;
                m_AudioSource_Standard.Play();

                // Waits one clip length before stopping and restoring the buttons. The sing button
                // appears only after this or BtnEvent_Stop, so m_CurAudioClip is set before
                // BtnEvent_StartSing reads it.
                StartCoroutine(IPlayStandard(downloadedAudioClip.length));

                m_Text_Notice.text = "请听题";
                UserCenter.StartLearningCounter();
            });
        });
    }

    /// <summary>
    /// Rewinds and stops video and reference audio. A running IPlayStandard still finishes its wait
    /// and then restores the buttons.
    /// </summary>
    private void BtnEvent_Stop()
    {
        VideoManager.instance.m_VideoPlayer.time = 0;
        VideoManager.instance.m_VideoPlayer.Stop();

        m_AudioSource_Standard.time = 0;
        m_AudioSource_Standard.Stop();

        m_Btn_StartSing.gameObject.SetActive(true);

        m_Btn_Stop.gameObject.SetActive(false);
    }

    private void BtnEvent_StartSing()
    {
        m_Btn_PlayStandard.gameObject.SetActive(false);
        m_Btn_StartSing.gameObject.SetActive(false);
        m_Btn_Stop.gameObject.SetActive(false);

        // Cleared so values from an earlier round do not enter the score. Segments the recording
        // never reaches stay 0.
        for (int i = 0; i < m_UserDataList.Length; i++)
        {
            m_UserDataList[i] = 0;
        }
        for (int i = 0; i < m_UserHerzList.Length; i++)
        {
            m_UserHerzList[i] = 0;
        }

        string videoUrl = DataManager.VideoFilePath + VideoManager.instance.m_VideoName + ".mp4";

        VideoManager.StartPlayVideoOnURL(VideoManager.instance.m_VideoPlayer, videoUrl, () =>
        {
            VideoManager.instance.m_VideoPlayer.SetDirectAudioMute((ushort)0, true);

            // Default device, no looping, whole seconds at 48000 Hz: a 12.8 s reference gives a 12
            // s recording.
            m_AudioSource_UserData.clip = Microphone.Start(null, false, (int)m_CurAudioClip.length, 48000);
            // Uses the unrounded length, so the wait before playback can run slightly past the
            // recording.
            StartCoroutine(IGetUserData(m_CurAudioClip.length));

            m_Text_Notice.text = "请答题";
        });
    }

    /// <summary>
    /// 关闭听唱面板
    /// </summary>
    public void BtnEvent_Close()
    {
        // The reference playback and the recording wait in coroutines; they end with the panel.
        StopAllCoroutines();
        // Undoes the mutes made during the round, both the flags on every active source and the
        // video's track 0.
        VideoManager.instance.RecoverAllAudioSources();
        VideoManager.instance.m_VideoPlayer.SetDirectAudioMute((ushort)0, false);

        m_ListenAndSingPanel.gameObject.SetActive(false);

        m_Btn_PlayStandard.gameObject.SetActive(true);
        m_Btn_StartSing.gameObject.SetActive(false);
        m_Btn_Stop.gameObject.SetActive(false);

        VideoManager.instance.HideMainMenu();
        VideoManager.instance.m_VideoPlayer.Stop();
        VideoManager.instance.m_VideoPlayer.time = 0;
        VideoManager.instance.m_SpeedIndex = 0;
        VideoManager.instance.m_CurPlayTime = 0;
        VideoManager.instance.m_MainScreen.gameObject.SetActive(false);

        m_AudioSource_Standard.Stop();
        m_AudioSource_Standard.time = 0;

        m_AudioSource_UserData.Stop();
        m_AudioSource_UserData.time = 0;

        m_Text_ScoreTitle.gameObject.SetActive(false);
        m_Text_Score.text = "0";
        m_Text_Notice.text = "";

        // The herz arrays keep their values; the user array is cleared at the next
        // BtnEvent_StartSing.
        for (int i = 0; i < m_StandardList.Length; i++)
        {
            m_StandardList[i] = 0;
        }
        for (int i = 0; i < m_UserDataList.Length; i++)
        {
            m_UserDataList[i] = 0;
        }

        UserCenter.StopLearningCounter();
    }
    #endregion
    //////////////////////////////////////////////////////////////////

    /// <summary>
    /// 将音频文件数据总数分成若干份，快速获取一串数据里里每一份的音高
    /// </summary>
    public static void GetHerzDataArray(AudioSource _audioSource, int[] _herzDataArray)
    {
        // Null or empty target arrays are ignored.
        if (_herzDataArray == null) return;
        if (_herzDataArray.Length == 0) return;

        if (_audioSource == null) return;
        // A source at time 0 or exactly at the clip end is skipped, so only a source partway
        // through its clip writes.
        if (_audioSource.time == 0) return;
        if (_audioSource.time == _audioSource.clip.length) return;

        // GetSpectrumData reads the AudioListener's mixed output, not this source alone; the
        // source only decides which segment receives the result. The 4096-entry buffer is a power
        // of two, as that call requires.
        float[] spectrumDatas = new float[256 * 16]; // 临时频谱数据，数组总长度为固定值
        float[] maxValues = new float[_herzDataArray.Length]; // 获取的最大频谱数值（所有的采样点，数值越大，人声音高越高）

        // 获取音频的频谱信息存储到spectrumDatas中
        AudioListener.GetSpectrumData(spectrumDatas, 0, FFTWindow.Rectangular);

        // Example: a 22 s clip split into 11 entries gives 2 s segments, and time 5.3 s falls into
        // index 2.
        float clipInterval = _audioSource.clip.length / _herzDataArray.Length; // 音频文件长度 / 指定数组长度 = 每一等分的时长
        int curPlayIndex = (int)(_audioSource.time / clipInterval); // 当前音频的播放时间 / 每一等分的时长 = 当前播放的等分索引

        // maxValues is new on every call, so the current segment's entry is overwritten each frame
        // by that frame's peak bin. The last frame played in a segment decides its value.
        for (int i = 0; i < spectrumDatas.Length; i++)
        {
            if (curPlayIndex < spectrumDatas.Length // 防止指针越界
                && curPlayIndex < maxValues.Length // 防止指针越界
                && spectrumDatas[i] > maxValues[curPlayIndex]) // 每次循环都取出新节点与该等分索引下最大的数值做对比
            {
                maxValues[curPlayIndex] = spectrumDatas[i]; // 记录该等分索引下的频谱最大值
                // Bin index times a fixed factor: bin 100 becomes (int)585.9375 = 585 Hz.
                _herzDataArray[curPlayIndex] = (int)(i * 5.859375f); // 频谱索引 i 对应的频率值（Hz）
            }
        }
    }

    /// <summary>
    /// 获取音高（当随时间获取数据时需要使用该方法）
    /// </summary>
    public static void GetHerzData(AudioSource _audioSource, ref int _herzData)
    {
        // Same guards as above, but the result goes into one value that persists across calls.
        if (_audioSource == null) return;
        if (_audioSource.time == 0) return;
        if (_audioSource.time == _audioSource.clip.length) return;

        float[] spectrumDatas = new float[256 * 16]; // 临时频谱数据，数组总长度为固定值
        float maxValue = 0; // 获取的最大频谱数值（所有的采样点，数值越大，人声音高越高）

        // 获取音频的频谱信息存储到spectrumDatas中
        AudioListener.GetSpectrumData(spectrumDatas, 0, FFTWindow.Rectangular);

        // The bin recorded rises with each new maximum, so the final candidate is this frame's
        // peak bin.
        for (int i = 0; i < spectrumDatas.Length; i++)
        {
            if (spectrumDatas[i] > maxValue)
            {
                maxValue = spectrumDatas[i];
                int tempData = (int)(i * 5.859375f);
                // The value is only ever raised, so across calls it keeps the highest peak seen.
                // With 300 Hz stored, a frame peaking at 234 Hz leaves it unchanged.
                if (tempData > _herzData)
                {
                    _herzData = tempData;
                }
            }
        }
    }
    //////////////////////////////////////////////////////////////////
    #region 方法

    /// <summary>
    /// 在界面上输出
    /// </summary>
    private void DebugHerzDataList(List<Text> _textList, int[] _herzDataList)
    {
        if (_textList == null || _herzDataList == null) return;
        if (_textList.Count == 0 || _herzDataList.Length == 0) return;

        // Extra text entries beyond the array length keep their old text.
        for (int i = 0; i < _textList.Count; i++)
        {
            if (i < _herzDataList.Length)
            {
                _textList[i].text = _herzDataList[i].ToString() + " Hz";
            }
        }
    }

    /// <summary>
    /// Stops video and reference audio after the clip length and restores the play and sing
    /// buttons.
    /// </summary>
    private IEnumerator IPlayStandard(float _delay)
    {
        yield return new WaitForSeconds(_delay);

        VideoManager.instance.m_VideoPlayer.Stop();

        m_AudioSource_Standard.Stop();

        m_Btn_PlayStandard.gameObject.SetActive(true);
        m_Btn_StartSing.gameObject.SetActive(true);
        m_Text_Notice.text = "";
    }

    private IEnumerator IGetUserData(float _delay)
    {
        // First wait: the recording is running.
        yield return new WaitForSeconds(_delay);

        // While the recording plays, Update fills m_UserHerzList from the spectrum.
        m_AudioSource_UserData.Play();
        m_Text_Notice.text = "回放中...";

        // Second wait: playback of the recording, after which both arrays are final.
        yield return new WaitForSeconds(_delay);

        m_Text_Notice.text = "";

        List<int> scoreList = new List<int>();

        for (int i = 0; i < m_UserDataList.Length; i++)
        {
            // A segment whose reference stayed 0 scores 100 if the user was silent there too,
            // else 0.
            float standardHerzData = m_StandardHerzList[i];
            float userHerzData = m_UserHerzList[i];

            int score = GetScore(standardHerzData, userHerzData);

            scoreList.Add(score);
        }

        m_Text_ScoreTitle.gameObject.SetActive(true);
        // The average is truncated: scores 100, 90 and 0 average to 63.33, shown as 63.
        m_Text_Score.text = ((int)scoreList.Average()).ToString();

        // Resets video and recording playback so the next round starts from 0.
        VideoManager.instance.m_VideoPlayer.time = 0;
        VideoManager.instance.m_VideoPlayer.Stop();

        m_AudioSource_UserData.time = 0;
        m_AudioSource_UserData.Stop();

        m_Btn_PlayStandard.gameObject.SetActive(true);
        m_Btn_StartSing.gameObject.SetActive(true);
        m_Btn_Stop.gameObject.SetActive(false);
    }

    private int GetScore(float _standardHerzData, float _userHerzData)
    {
        float deviationData = Mathf.Abs(_userHerzData - _standardHerzData);

        // Score falls linearly with relative deviation, and a deviation of 100% or more gives 0.
        // Example: reference 440 Hz and user 400 Hz give 40/440 ≈ 0.09, so the score is 90. The
        // Max with 1 keeps the divisor at 1 or above when the reference is 0.
        int scoreData = (int)((1 - Mathf.Clamp01(deviationData / Mathf.Max(_standardHerzData, 1))) * 100);

        return scoreData;
    }

    private void ShowListenAndSingMenu()
    {
        m_ListenAndSingPanel.gameObject.SetActive(true);
    }

    private void HideListenAndSingMenu()
    {
        m_ListenAndSingPanel.gameObject.SetActive(false);
    }
    #endregion
    //////////////////////////////////////////////////////////////////
    #region 输出
    public List<Text> m_DebugList_Standard = new List<Text>();

    /// <summary>
    /// Each list entry receives the matching array element as "N Hz".
    /// </summary>
    public List<Text> m_DebugList_User = new List<Text>();
    #endregion
}
