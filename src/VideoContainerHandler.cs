/*
 * Wraps a video tile's title text, cover image and button. Awake caches the child components by
 * name so the write-only setters can reach them, which means the setters only work after Awake.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 视频容器处理组件
/// </summary>
public class VideoContainerHandler : MonoBehaviour
{
    /// <summary>
    /// 每个版块视频中最大的点击解锁VIP的级别(0为不解锁VIP，1为1级，2为2级)
    /// </summary>
    public int UnlockVIPLevel
    {
        // A plain store. Nothing in this class reads it; callers set and read it.
        get;
        set;
    }

    /// <summary>
    /// 文本框组件
    /// </summary>
    private Text m_Text_VideoTitle;

    /// <summary>
    /// 封面图片组件
    /// </summary>
    private Image m_Img_VideoCover;

    /// <summary>
    /// 视频标题
    /// </summary>
    public string VideoTitle
    {
        set { m_Text_VideoTitle.text = value; }
    }

    /// <summary>
    /// 视频封面图片
    /// </summary>
    public Sprite VideoCover
    {
        set { m_Img_VideoCover.sprite = value; }
    }

    /// <summary>
    /// 视频按钮组件
    /// </summary>
    public Button VideoBtn
    {
        // Looks up the Button on every access instead of caching it.
        get { return GetComponent<Button>(); }
    }

    private void Awake()
    {
        m_Text_VideoTitle = transform.Find("Text_Title").GetComponent<Text>();
        m_Img_VideoCover = transform.Find("Image_Cover").GetComponent<Image>();
    }
}
