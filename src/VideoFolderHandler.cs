/*
 * Builds folder entries for the silent-video list. CreateFolder instantiates the prefab, whose
 * Awake caches its button, title and the list's Content transform. It then sets the title, click
 * action and parent, and registers the entry with UIManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
/// <summary>
/// 无声视频目录文件夹组件
/// </summary>
public class VideoFolderHandler : MonoBehaviour
{
    /// <summary>
    /// 按钮物体
    /// </summary>
    private Button m_Btn_Self;

    /// <summary>
    /// 标题文本
    /// </summary>
    private Text m_Text_Title;

    /// <summary>
    /// 目录所属面板，Content物体
    /// </summary>
    private Transform m_MyParent;

    public UnityAction OnClick
    {
        // Adds a listener rather than replacing one, so each assignment stacks another listener on
        // the button.
        set { m_Btn_Self.onClick.AddListener(value); }
    }

    public string Title
    {
        set { m_Text_Title.text = value; }
    }

    private void Awake()
    {
        m_Btn_Self = GetComponent<Button>();
        m_Text_Title = transform.Find("Text").GetComponent<Text>();
        // Found by absolute hierarchy path, so the Content object must exist and be active when a
        // folder is created.
        m_MyParent = GameObject.Find("Canvas_UI/Panel_UI_PC/Page_PC_TrueVideo/Scroll View/Viewport/Content").transform;
    }

    /// <summary>
    /// 创建一个无声视频目录文件夹
    /// </summary>
    public static VideoFolderHandler CreateFolder(TrueVideoData _data, UnityAction _onClickAction)
    {
        VideoFolderHandler newFolder = Instantiate(Resources.Load<VideoFolderHandler>("Prefabs/TrueVideoFolder"));
        newFolder.name = newFolder.name.Replace("(Clone)", "[" + _data.Title + "]");
        newFolder.Title = _data.Title;
        newFolder.OnClick = _onClickAction;
        newFolder.transform.SetParent(newFolder.m_MyParent);
        newFolder.transform.localScale = Vector3.one;
        UIManager.s_VideoFolderHandlerList.Add(newFolder);
        return newFolder;
    }
}
