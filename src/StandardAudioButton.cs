/*
 * A draggable button that plays a reference tone when clicked. It loads the clip again on every
 * click and ignores clicks while a drag is in progress.
 */
using UnityEngine;

/// <summary>
/// 标准音按钮组件，可拖动，点击播放标准音
/// </summary>
public class StandardAudioButton : MonoBehaviour
{
    /// <summary>
    /// 标准音音源
    /// </summary>
    private AudioSource m_AudioSource_Standard;
    /// <summary>
    /// 是否正在拖动
    /// </summary>
    public bool isDraging;

    private void Start()
    {
        m_AudioSource_Standard = GetComponentInChildren<AudioSource>(true);
    }

    /// <summary>
    /// 点击播放标准音
    /// </summary>
    public void OnClick()
    {
        if (isDraging)
            return;

        VideoManager.StartLoadAudioClipOnURL(DataManager.AudioFilePath + "La.mp3", (downloadedAudioClip) =>
        {
            m_AudioSource_Standard.clip = downloadedAudioClip;
            m_AudioSource_Standard.Play();
        });
    }

    /// <summary>
    /// 拖动中
    /// </summary>
    public void OnDrag()
    {
        // Sets the world position straight from the mouse's screen coordinates and flags the drag,
        // so a click fired during the drag is ignored.
        transform.position = Input.mousePosition;
        isDraging = true;
    }

    /// <summary>
    /// 拖动结束
    /// </summary>
    public void OnDragEnd()
    {
        isDraging = false;
    }
}
