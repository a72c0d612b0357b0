/*
 * Backs one piano key. Setting KeyName labels the key, setting ClipName loads its tone, and each
 * click plays that tone on its own short-lived AudioSource.
 */
using UnityEngine;

public class PianoKeyboardHelper : MonoBehaviour
{
    #region 属性

    /// <summary>
    /// 唱名
    /// </summary>
    public string KeyName
    {
        get
        {
            return _keyName;
        }
        set
        {
            // Looked up here rather than in Start, because the manager sets KeyName right after
            // instantiating the key, before Start has run.
            this.m_Text_KeyName = GetComponentInChildren<UnityEngine.UI.Text>(true);
            this._keyName = value;
            // Underscores are dropped for display only: "c_1" shows as "c1", while _keyName keeps
            // "c_1".
            this.m_Text_KeyName.text = value.Replace("_", "");
        }
    }
    private string _keyName;

    /// <summary>
    /// 需要播放的音频名字
    /// </summary>
    public string ClipName
    {
        get
        {
            return _clipName;
        }
        set
        {
            this._clipName = value;
            this.m_AudioClip_Tone = Utils.LoadClipByName(value);
        }
    }
    private string _clipName;

    #endregion

    #region 组件

    /// <summary>
    /// 需要播放的音频
    /// </summary>
    public AudioClip m_AudioClip_Tone;

    private UnityEngine.UI.Button m_Btn_Key;    // 琴键按钮
    private UnityEngine.UI.Text m_Text_KeyName; // 琴键唱名

    #endregion

    private void Start()
    {
        this.m_Btn_Key = GetComponentInChildren<UnityEngine.UI.Button>(true);

        this.m_Btn_Key.onClick.AddListener(this.BtnEvent_KnockKey);
    }

    private void BtnEvent_KnockKey()
    {
        string key_name = this.m_Text_KeyName == null ? "" : this.m_Text_KeyName.text;
        // A fresh object per press lets quick repeats overlap instead of cutting each other off.
        // It is named after the label, or gets an empty name if KeyName was never set.
        var audioSource = new GameObject(key_name).AddComponent<AudioSource>();
        audioSource.clip = this.m_AudioClip_Tone;
        audioSource.loop = false;
        audioSource.Play();
        audioSource.transform.SetParent(PianoKeyboardUIManager.instance.m_ToneObjParent);
        // Removed once the clip's length has elapsed, which is when its one-shot playback ends.
        Destroy(audioSource.gameObject, this.m_AudioClip_Tone.length);
    }
}
