/*
 * Builds and removes the collapsible folder UI. Folders are instantiated from a prefab under
 * m_FolderParent's content and tracked in m_FolderList. Opening a folder replaces the entries
 * under m_FolderSubParent's content, tracked in m_DrawerList, with one DrawerChild per record,
 * whose buttons depend on the LabelType and the record's fields. Every static method goes through
 * instance, which is set in Start, and CreateFolderChild also needs DrawerManager.instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FolderManager : MonoBehaviour
{
    /// <summary>
    /// This stays null until Start runs, so static calls made from other scripts' Awake throw.
    /// </summary>
    public static FolderManager instance;

    /// <summary> 折叠目录预制体 </summary>
    public FolderHelper m_Prefab_Folder;
    /// <summary> 父级元素，折叠目录滚动列表，包含content节点 </summary>
    public ScrollRect m_FolderParent;
    /// <summary> 父级元素，折叠目录滚动列表，包含content节点 </summary>
    public ScrollRect m_FolderSubParent;

    /// <summary> 折叠目录集合 </summary>
    public List<FolderHelper> m_FolderList = new List<FolderHelper>();
    /// <summary> 折叠目录下子物体集合 </summary>
    public List<DrawerChild> m_DrawerList = new List<DrawerChild>();

    void Start()
    {
        instance = this;
    }

    /// <summary>
    /// 在左侧扇形页面创建子级折叠目录
    /// </summary>
    public static FolderHelper CreateSubFolder(TeachingData _data)
    {
        var subFolder = Instantiate(instance.m_Prefab_Folder);
        // Replaces the clone suffix with the title in brackets, so "X(Clone)" becomes "X[title]".
        subFolder.name = subFolder.name.Replace("(Clone)", "[" + _data.Title + "]");
        subFolder.transform.SetParent(instance.m_FolderParent.content);
        // SetParent keeps world scale by default, so the local scale is reset to one to match the
        // layout.
        subFolder.transform.localScale = Vector3.one;
        subFolder.FolderName = _data.Title;
        subFolder.m_ID = _data.ID;
        subFolder.m_SubID = _data.SubID;
        subFolder.UnlockVIPLevel = _data.VipLevel;
        instance.m_FolderList.Add(subFolder);
        return subFolder;
    }

    /// <summary>
    /// Title-only variant that leaves ID, SubID and VIP level at the prefab's values.
    /// </summary>
    public static FolderHelper CreateSubFolder<T>(string _titleName)
    { 
        var subFolder = Instantiate(instance.m_Prefab_Folder);
        subFolder.name = subFolder.name.Replace("(Clone)", "[" + _titleName + "]");
        subFolder.transform.SetParent(instance.m_FolderParent.content);
        subFolder.transform.localScale = Vector3.one;
        subFolder.FolderName = _titleName;
        instance.m_FolderList.Add(subFolder);
        return subFolder;
    }

    /// <summary>
    /// 折叠目录展开后在下方显示的子控件
    /// </summary>
    public static void CreateFolderChild(LabelType _labelType, FolderHelper _folder, List<TeachingData> _dataList)
    {
        // Destroys the previous entries first, so only one folder's children are shown at a time.
        ClearSubContent();
        foreach (var folder in _dataList)
        {
            var child = Instantiate(DrawerManager.instance.m_DrawerChildPrefab);
            child.name = child.name.Replace("(Clone)", "[" + folder.SubID + "]");
            child.SubTitle = folder.SubID;
            child.m_AudioName = folder.AudioName;
            child.m_VideoName = folder.VideoName;
            child.m_Speed = folder.Dspeed;

            // Buttons a case doesn't touch keep their prefab state. Listen shows the
            // picture-answer button unless PictureName is "0". Examination shows the answer button
            // unless VideoName is "0". Teaching shows only the dynamic-note button when PlayType
            // is "1", and otherwise only the answer button. Theory changes nothing.
            switch (_labelType)
            {
                case LabelType.Listen:
                    if (folder.PictureName != "0")
                    {
                        child.m_Btn_Answer_Picture.gameObject.SetActive(true);
                        child.m_PictureName = folder.PictureName;
                    }
                    else
                    {
                        child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                    }
                    break;
                case LabelType.Sing:
                    child.m_Btn_Listen.gameObject.SetActive(false);
                    child.m_Btn_Answer.gameObject.SetActive(false);
                    child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                    child.m_Btn_ListenAndSing.gameObject.SetActive(true);
                    break;
                case LabelType.Examination:
                    if (folder.VideoName == "0")
                    {
                        child.m_Btn_Answer.gameObject.SetActive(false);
                    }
                    else
                    {
                        child.m_Btn_Answer.gameObject.SetActive(true);
                    }
                    break;
                case LabelType.Teaching:
                    if (folder.PlayType == "1")
                    {
                        child.m_Btn_Listen.gameObject.SetActive(false);
                        child.m_Btn_Answer.gameObject.SetActive(false);
                        child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                        child.m_Btn_ListenAndSing.gameObject.SetActive(false);
                        child.m_Btn_ListenAndSingWithDynamicNote.gameObject.SetActive(true);
                        child.m_Btn_Practice.gameObject.SetActive(false);
                    }
                    else
                    {
                        child.m_Btn_Listen.gameObject.SetActive(false);
                        child.m_Btn_Answer.gameObject.SetActive(true);
                        child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                        child.m_Btn_ListenAndSing.gameObject.SetActive(false);
                        child.m_Btn_ListenAndSingWithDynamicNote.gameObject.SetActive(false);
                        child.m_Btn_Practice.gameObject.SetActive(false);
                    }
                    break;
                case LabelType.Theory:
                    break;
            }

            child.transform.SetParent(instance.m_FolderSubParent.content);
            child.transform.localScale = Vector3.one;
            instance.m_DrawerList.Add(child);
        }
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame. The null check skips objects already
    /// destroyed elsewhere, and clearing the list leaves no stale references.
    /// </summary>
    public static void ClearFolders()
    {
        for (int i = 0; i < instance.m_FolderList.Count; i++)
        {
            if (instance.m_FolderList[i] != null) { Destroy(instance.m_FolderList[i].gameObject); }
        }
        instance.m_FolderList.Clear();
    }

    public static void ClearSubContent()
    {
        for (int i = 0; i < instance.m_DrawerList.Count; i++)
        {
            if (instance.m_DrawerList[i] != null) { Destroy(instance.m_DrawerList[i].gameObject); }
        }
        instance.m_DrawerList.Clear();
    }
}
