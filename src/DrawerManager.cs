/*
 * Builds and clears a two-level expandable list inside a ScrollRect: parent Drawer objects, one
 * per data ID, each holding a column of DrawerChild rows whose media names and visible buttons
 * come from data rows. One scene instance, registered in Awake, supplies the prefabs, sizes and
 * spacings to every static method here, so none of them can run before that Awake. The
 * CreateDrawer overloads place a parent and record it in m_DrawerList, and the CreateDrawerChild
 * overloads fill a given parent in a single call. The InitDrawersAsync_ coroutines instead read
 * DataManager's dictionaries, group rows by ID and build one child per frame, reporting progress
 * after each parent. ClearDrawers and IClearDrawersAsync destroy whatever m_DrawerList holds, and
 * each async loader clears first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Acts as a scene singleton and as the MonoBehaviour that hosts the loading coroutines, so
/// deactivating or destroying its GameObject also halts any load or clear in progress.
/// </summary>
public class DrawerManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and read by every static method; all prefab, size and spacing lookups go
    /// through it.
    /// </summary>
    public static DrawerManager instance;

    public Drawer m_DrawerPrefab; // 抽屉预制的
    public DrawerChild m_DrawerChildPrefab; // 子抽屉预制的
    public ScrollRect m_DrawersParent; // 所有的抽屉的父物体
    /// <summary>
    /// Height (y) sets a parent's row pitch together with m_DrawerVerticalSpacing, and width (x)
    /// becomes the scroll content width in the async loaders.
    /// </summary>
    public Vector2 m_DrawerSize; // 抽屉的尺寸
    public float m_DrawerVerticalSpacing; // 抽屉的间隔
    /// <summary>
    /// Height (y) plus m_DrawerChildVerticalSpacing sets each child's row pitch inside its parent;
    /// the same pair gives each parent's m_ChildrenHeightSum.
    /// </summary>
    public Vector2 m_DrawerChildSize; // 子抽屉的尺寸
    public float m_DrawerChildVerticalSpacing; // 子抽屉的间隔
    /// <summary>
    /// Written only by the async loaders as drawers × height + (drawers − 1) × spacing; the scroll
    /// content is then sized to this plus 100.
    /// </summary>
    public float m_HeightSum; // 所有抽屉高度总和

    /// <summary>
    /// Filled by every CreateDrawer overload and emptied by both clear methods, so it defines what
    /// a clear destroys; drawers built outside CreateDrawer would be missed.
    /// </summary>
    public List<Drawer> m_DrawerList = new List<Drawer>(); // 抽屉列表
    /// <summary>
    /// Handle of whichever coroutine last started through this class (a loader or the async clear),
    /// so that StopLoadCoroutine can halt it before a new one starts.
    /// </summary>
    public static Coroutine s_Coroutine_Load;

    private void Awake()
    {
        // Must run before any static call, because every static method dereferences instance.
        instance = this;
    }

    #region 同步加载数据

    /// <summary>
    /// 创建一个抽屉，用两种类型的数据实体填充抽屉 // TrueVideo Listen
    /// </summary>
    /// <param name="_data"></param>
    /// <returns></returns>
    public static Drawer CreateDrawer(TrueVideoData _data)
    {
        // 实例化一个
        Drawer drawer = Instantiate(instance.m_DrawerPrefab);
        // Instantiate names the copy "<prefab>(Clone)", so a prefab called Drawer with title A
        // becomes Drawer[A], which makes drawers easy to tell apart in the hierarchy.
        drawer.name = drawer.name.Replace("(Clone)", "[" + _data.Title + "]");
        // SetParent keeps the world transform here, so any scale inherited from the canvas ends up
        // in localScale; the next line resets it, and localPosition is written after parenting so
        // it is measured inside the content.
        drawer.transform.SetParent(instance.m_DrawersParent.content);
        drawer.transform.localScale = Vector3.one;
        // 重新设置位置
        drawer.transform.localPosition = -Vector3.up * (_data.ID - 1) * (instance.m_DrawerSize.y + instance.m_DrawerVerticalSpacing);
        // 重新设置尺寸
        drawer.GetComponent<RectTransform>().sizeDelta = instance.m_DrawerSize;

        // 重新命名子类抽屉，实则是一个Label按钮下的分类
        drawer.m_ID = _data.ID;
        // ID, title and VIP level are copied onto the Drawer; the ID is what the CreateDrawerChild
        // overloads later match data rows against.
        drawer.MainTitle = _data.Title;
        drawer.UnlockVIPLevel = _data.VipLevel;
        // 加数据加到缓存列表
        instance.m_DrawerList.Add(drawer);
        // The returned drawer has no children yet; callers fill it with CreateDrawerChild or, in
        // the async loaders, with per-frame child creation.
        return drawer;
    }
    /// <summary>
    /// Same steps as the TrueVideoData overload, but fed by a ListenData row. Vertical slot is (ID
    /// − 1) × (height + spacing): with height 80 and spacing 10, ID 1 sits at y 0 and ID 3 at y
    /// −180, and missing IDs leave empty slots.
    /// </summary>
    public static Drawer CreateDrawer(ListenData _data)
    {
        // 实例化一个
        Drawer drawer = Instantiate(instance.m_DrawerPrefab);
        drawer.name = drawer.name.Replace("(Clone)", "[" + _data.Title + "]");
        drawer.transform.SetParent(instance.m_DrawersParent.content);
        drawer.transform.localScale = Vector3.one;
        // 重新设置位置
        drawer.transform.localPosition = -Vector3.up * (_data.ID - 1) * (instance.m_DrawerSize.y + instance.m_DrawerVerticalSpacing);
        // 重新设置尺寸
        drawer.GetComponent<RectTransform>().sizeDelta = instance.m_DrawerSize;

        // 重新命名子类抽屉，实则是一个Label按钮下的分类
        drawer.m_ID = _data.ID;
        drawer.MainTitle = _data.Title;
        drawer.UnlockVIPLevel = _data.VipLevel;
        // 加数据加到缓存列表
        instance.m_DrawerList.Add(drawer);
        return drawer;
    }
    /// <summary>
    /// 创建一个抽屉 // Sing
    /// </summary>
    /// <param name="_data"></param>
    /// <returns></returns>
    public static Drawer CreateDrawer(SingData _data)
    {
        // 实例化一个
        Drawer drawer = Instantiate(instance.m_DrawerPrefab);
        drawer.name = drawer.name.Replace("(Clone)", "[" + _data.Title + "]");
        drawer.transform.SetParent(instance.m_DrawersParent.content);
        drawer.transform.localScale = Vector3.one;
        // 重新设置位置
        drawer.transform.localPosition = -Vector3.up * (_data.ID - 1) * (instance.m_DrawerSize.y + instance.m_DrawerVerticalSpacing);
        // 重新设置尺寸
        drawer.GetComponent<RectTransform>().sizeDelta = instance.m_DrawerSize;

        // 重新命名子类抽屉，实则是一个Label按钮下的分类
        drawer.m_ID = _data.ID;
        drawer.MainTitle = _data.Title;
        drawer.UnlockVIPLevel = _data.VipLevel;
        // 加数据加到缓存列表
        instance.m_DrawerList.Add(drawer);
        return drawer;
    }
    /// <summary>
    /// Same body as the other overloads, fed by an ExamData row; the parent's slot depends only on
    /// the row's ID, not on how many drawers already exist.
    /// </summary>
    public static Drawer CreateDrawer(ExamData _data)
    {
        // 实例化一个
        Drawer drawer = Instantiate(instance.m_DrawerPrefab);
        drawer.name = drawer.name.Replace("(Clone)", "[" + _data.Title + "]");
        drawer.transform.SetParent(instance.m_DrawersParent.content);
        drawer.transform.localScale = Vector3.one;
        // 重新设置位置
        drawer.transform.localPosition = -Vector3.up * (_data.ID - 1) * (instance.m_DrawerSize.y + instance.m_DrawerVerticalSpacing);
        // 重新设置尺寸
        drawer.GetComponent<RectTransform>().sizeDelta = instance.m_DrawerSize;

        // 重新命名子类抽屉，实则是一个Label按钮下的分类
        drawer.m_ID = _data.ID;
        drawer.MainTitle = _data.Title;
        drawer.UnlockVIPLevel = _data.VipLevel;
        // 加数据加到缓存列表
        instance.m_DrawerList.Add(drawer);
        return drawer;
    }
    /// <summary>
    /// 创建一个抽屉
    /// </summary>
    /// <param name="_data"></param>
    /// <returns></returns>
    public static Drawer CreateDrawer(TeachingData _data)
    {
        // 实例化一个
        Drawer drawer = Instantiate(instance.m_DrawerPrefab);
        drawer.name = drawer.name.Replace("(Clone)", "[" + _data.Title + "]");
        drawer.transform.SetParent(instance.m_DrawersParent.content);
        drawer.transform.localScale = Vector3.one;
        // 重新设置位置
        drawer.transform.localPosition = -Vector3.up * (_data.ID - 1) * (instance.m_DrawerSize.y + instance.m_DrawerVerticalSpacing);
        // 重新设置尺寸
        drawer.GetComponent<RectTransform>().sizeDelta = instance.m_DrawerSize;

        // 重新命名子类抽屉，实则是一个Label按钮下的分类
        drawer.m_ID = _data.ID;
        drawer.MainTitle = _data.Title;
        drawer.UnlockVIPLevel = _data.VipLevel;
        // 加数据加到缓存列表
        instance.m_DrawerList.Add(drawer);
        return drawer;
    }
    /// <summary>
    /// Same body as the other overloads, fed by a TheoryData row; two rows with the same ID would
    /// produce two drawers stacked at the same position.
    /// </summary>
    public static Drawer CreateDrawer(TheoryData _data)
    {
        // 实例化一个
        Drawer drawer = Instantiate(instance.m_DrawerPrefab);
        drawer.name = drawer.name.Replace("(Clone)", "[" + _data.Title + "]");
        drawer.transform.SetParent(instance.m_DrawersParent.content);
        drawer.transform.localScale = Vector3.one;
        // 重新设置位置
        drawer.transform.localPosition = -Vector3.up * (_data.ID - 1) * (instance.m_DrawerSize.y + instance.m_DrawerVerticalSpacing);
        // 重新设置尺寸
        drawer.GetComponent<RectTransform>().sizeDelta = instance.m_DrawerSize;

        // 重新命名子类抽屉，实则是一个Label按钮下的分类
        drawer.m_ID = _data.ID;
        drawer.MainTitle = _data.Title;
        drawer.UnlockVIPLevel = _data.VipLevel;
        // 加数据加到缓存列表
        instance.m_DrawerList.Add(drawer);
        return drawer;
    }

    #region 五种创建子级抽屉的方法-同步数据集
    /// <summary>
    /// 创建所有子类抽屉 // Listen
    /// </summary>
    /// <param name="_drawer"></param>
    /// <param name="_dataList"></param>
    public static List<DrawerChild> CreateDrawerChild(Drawer _drawer, List<ListenData> _dataList)
    {
        // 创建子类抽屉
        int index = 0;
        // Scans the whole list and keeps only rows whose ID equals the parent's m_ID, so a single
        // combined list can be passed for every parent.
        foreach (ListenData data in _dataList)
        {
            // index advances only for matching rows, so the children are packed from the top with
            // no gaps even when matches are scattered through the list.
            if (data.ID == _drawer.m_ID)
            {
                // 创建一个子类抽屉
                DrawerChild child = Instantiate(instance.m_DrawerChildPrefab);
                // Uses SubID both for the object name suffix and, on the next line, for the
                // visible subtitle.
                child.name = child.name.Replace("(Clone)", "[" + data.SubID + "]");
                // 重新命名子类抽屉和音频视频标识
                child.SubTitle = data.SubID;
                child.m_AudioName = data.AudioName;
                child.m_VideoName = data.VideoName;
                // A PictureName of "0" marks a row with no picture; any other value both enables
                // the picture button and stores the name it will use.
                if (data.PictureName != "0")
                {
                    child.m_Btn_Answer_Picture.gameObject.SetActive(true);
                    child.m_PictureName = data.PictureName;
                }
                else
                {
                    child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                }
                // Children built for listening rows never show the listen-and-sing button,
                // whatever the prefab's default is.
                child.m_Btn_ListenAndSing.gameObject.SetActive(false);

                // Parented under the drawer's child container rather than the drawer itself; scale
                // is reset afterwards for the same reason as in CreateDrawer.
                child.transform.SetParent(_drawer.m_ChildrenContainer); // 放到父类抽屉的子类容器里
                child.transform.localScale = Vector3.one;
                RectTransform rect = child.GetComponent<RectTransform>();
                rect.sizeDelta = instance.m_DrawerChildSize; // 设置尺寸
                // With child height 60 and spacing 5, the third matching row (index 2) sits at y
                // −130 inside the container.
                rect.localPosition = -Vector3.up * index * (instance.m_DrawerChildSize.y + instance.m_DrawerChildVerticalSpacing); // 设置位置
                index++;
                if (!_drawer.m_DrawerChildList.Contains(child))
                {
                    _drawer.m_DrawerChildList.Add(child); // 添加数据到父抽屉的子类集合，用于管理
                }
            }
        }
        // Counts the drawer's whole child list, not just this call's matches, so a second call on
        // the same drawer appends rows and the sum covers all of them. Three children of height 60
        // with spacing 5 give 190; with none it comes out as minus one spacing.
        _drawer.m_ChildrenHeightSum = instance.m_DrawerChildSize.y * _drawer.m_DrawerChildList.Count + instance.m_DrawerChildVerticalSpacing * (_drawer.m_DrawerChildList.Count - 1);
        // Returns the drawer's own list rather than a copy, so changes by the caller affect the
        // drawer's record of its children.
        return _drawer.m_DrawerChildList;
    }
    /// <summary>
    /// 创建所有子类抽屉 // Sing
    /// </summary>
    /// <param name="_labelType"></param>
    /// <param name="_drawer"></param>
    /// <param name="_dataList"></param>
    public static List<DrawerChild> CreateDrawerChild(LabelType _labelType, TypeName _childType, Drawer _drawer, List<SingData> _dataList)
    {
        // 创建子类抽屉
        int index = 0;
        // Unlike the other overloads, the button layout here depends first on the row's Title and
        // only then on the label and child type passed in.
        foreach (SingData data in _dataList)
        {
            if (data.ID == _drawer.m_ID)
            {
                // 创建一个子类抽屉
                DrawerChild child = Instantiate(instance.m_DrawerChildPrefab);
                child.name = child.name.Replace("(Clone)", "[" + data.SubID + "]");
                // 重新命名子类抽屉和音频视频标识
                child.SubTitle = data.SubID;
                child.m_AudioName = data.AudioName;
                child.m_VideoName = data.VideoName;
                // Speed and note count are copied for every sing row, whatever buttons end up
                // visible.
                child.m_Speed = data.Speed;
                child.m_ListenAndSingNoteCount = data.NoteCount;

                // 全部视唱视唱曲目
                var cases = new List<string>()
                {
                    "单音音准",
                    "视唱教程",
                };
                // haveCase becomes true when the row's Title contains either of the two listed
                // substrings; Contains is an ordinal substring test, so an exact match is not
                // required.
                var haveCase = false;
                foreach (var item in cases)
                {
                    if (data.Title.Contains(item))
                    {
                        haveCase = true;
                        break;
                    }
                }
                // 每个视唱都有自己的化怪模式
                if (haveCase)
                {
                    // For those titles PlayType alone decides: "1" leaves only the dynamic-note
                    // button visible, and any other value, including an empty one, leaves only the
                    // listen-and-sing button.
                    switch (data.PlayType)
                    {
                        case "1":
                            child.m_Btn_Listen.gameObject.SetActive(false);
                            child.m_Btn_Answer.gameObject.SetActive(false);
                            child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                            child.m_Btn_ListenAndSing.gameObject.SetActive(false);
                            child.m_Btn_ListenAndSingWithDynamicNote.gameObject.SetActive(true);
                            child.m_Btn_Practice.gameObject.SetActive(false);
                            break;
                        default:
                            child.m_Btn_Listen.gameObject.SetActive(false);
                            child.m_Btn_Answer.gameObject.SetActive(false);
                            child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                            child.m_Btn_ListenAndSing.gameObject.SetActive(true);
                            child.m_Btn_ListenAndSingWithDynamicNote.gameObject.SetActive(false);
                            child.m_Btn_Practice.gameObject.SetActive(false);
                            break;
                    }
                }
                else
                {
                    // Reached only for titles without either substring; Examination, Teaching and
                    // Theory leave the buttons as the prefab set them.
                    switch (_labelType)
                    {
                        case LabelType.Examination:
                            break;
                        case LabelType.Teaching:
                            break;
                        case LabelType.Theory:
                            break;
                        case LabelType.Listen:
                            if (data.PictureName != "0")
                            {
                                child.m_Btn_Answer_Picture.gameObject.SetActive(true);
                                child.m_PictureName = data.PictureName;
                            }
                            else
                            {
                                child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                            }
                            break;
                        case LabelType.Sing:
                            // SingleTone children get just the listen-and-sing button, and any
                            // other child type gets just the answer button; neither branch touches
                            // the dynamic-note button, so it keeps the prefab state.
                            if (_childType == TypeName.SingleTone)
                            {
                                // 单音练习
                                child.m_Btn_Listen.gameObject.SetActive(false);
                                child.m_Btn_Answer.gameObject.SetActive(false);
                                child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                                child.m_Btn_ListenAndSing.gameObject.SetActive(true);
                                child.m_Btn_Practice.gameObject.SetActive(false);
                            }
                            else
                            {
                                child.m_Btn_Listen.gameObject.SetActive(false);
                                child.m_Btn_Answer.gameObject.SetActive(true);
                                child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                                child.m_Btn_ListenAndSing.gameObject.SetActive(false);
                                child.m_Btn_Practice.gameObject.SetActive(false);
                            }
                            break;
                    }
                }

                // Layout and bookkeeping below match the Listen overload: packed by index among
                // the matching rows only.
                child.transform.SetParent(_drawer.m_ChildrenContainer); // 放到父类抽屉的子类容器里
                child.transform.localScale = Vector3.one;
                RectTransform rect = child.GetComponent<RectTransform>();
                rect.sizeDelta = instance.m_DrawerChildSize; // 设置尺寸
                rect.localPosition = -Vector3.up * index * (instance.m_DrawerChildSize.y + instance.m_DrawerChildVerticalSpacing); // 设置位置
                index++;
                if (!_drawer.m_DrawerChildList.Contains(child))
                {
                    _drawer.m_DrawerChildList.Add(child); // 添加数据到父抽屉的子类集合，用于管理
                }
            }
        }
        // Same height rule as the other overloads, computed over every child the drawer holds
        // after this call.
        _drawer.m_ChildrenHeightSum = instance.m_DrawerChildSize.y * _drawer.m_DrawerChildList.Count + instance.m_DrawerChildVerticalSpacing * (_drawer.m_DrawerChildList.Count - 1);
        return _drawer.m_DrawerChildList;
    }
    /// <summary>
    /// 创建所有子类抽屉 
    /// Examination Listen
    /// </summary>
    /// <param name="_labelType"></param>
    /// <param name="_drawer"></param>
    /// <param name="_dataList"></param>
    /// <returns></returns>
    public static List<DrawerChild> CreateDrawerChild(LabelType _labelType, Drawer _drawer, List<ExamData> _dataList)
    {
        // 创建子类抽屉
        int index = 0;
        // Matches rows to the parent by ID exactly as the other overloads do; only the button
        // rules in the switch differ.
        foreach (ExamData item in _dataList)
        {
            if (item.ID == _drawer.m_ID)
            {
                // 创建一个子类抽屉
                DrawerChild child = Instantiate(instance.m_DrawerChildPrefab);
                child.name = child.name.Replace("(Clone)", "[" + item.SubID + "]");
                // 重新命名子类抽屉和音频视频标识
                child.SubTitle = item.SubID;
                child.m_AudioName = item.AudioName;
                child.m_VideoName = item.VideoName;
                // The label decides which data field controls the buttons: VideoName for
                // Examination and Teaching, PictureName for Listen, and nothing for Theory.
                switch (_labelType)
                {
                    case LabelType.Examination:
                        // A VideoName of "0" means no video, so the answer button is hidden; any
                        // other value shows it.
                        if (item.VideoName == "0")
                        {
                            child.m_Btn_Answer.gameObject.SetActive(false);
                        }
                        else
                        {
                            child.m_Btn_Answer.gameObject.SetActive(true);
                        }
                        break;
                    case LabelType.Teaching:
                        if (item.VideoName == "0")
                        {
                            child.m_Btn_Answer.gameObject.SetActive(false);
                        }
                        else
                        {
                            child.m_Btn_Answer.gameObject.SetActive(true);
                        }
                        break;
                    // Theory rows built through this overload keep the prefab's button state.
                    case LabelType.Theory:
                        break;
                    case LabelType.Listen:
                        if (item.PictureName != "0")
                        {
                            child.m_Btn_Answer_Picture.gameObject.SetActive(true);
                            child.m_PictureName = item.PictureName;
                        }
                        else
                        {
                            child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                        }
                        break;
                    // Sing leaves only the listen-and-sing button visible and does not store a
                    // picture name.
                    case LabelType.Sing:
                        child.m_Btn_Listen.gameObject.SetActive(false);
                        child.m_Btn_Answer.gameObject.SetActive(false);
                        child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                        child.m_Btn_ListenAndSing.gameObject.SetActive(true);
                        break;
                }

                child.transform.SetParent(_drawer.m_ChildrenContainer); // 放到父类抽屉的子类容器里
                child.transform.localScale = Vector3.one;
                RectTransform rect = child.GetComponent<RectTransform>();
                rect.sizeDelta = instance.m_DrawerChildSize; // 设置尺寸
                rect.localPosition = -Vector3.up * index * (instance.m_DrawerChildSize.y + instance.m_DrawerChildVerticalSpacing); // 设置位置
                index++;
                if (!_drawer.m_DrawerChildList.Contains(child))
                {
                    _drawer.m_DrawerChildList.Add(child); // 添加数据到父抽屉的子类集合，用于管理
                }
            }
        }
        // Same height rule as the other overloads; a drawer with five children of height 60 and
        // spacing 5 gets 320.
        _drawer.m_ChildrenHeightSum = instance.m_DrawerChildSize.y * _drawer.m_DrawerChildList.Count + instance.m_DrawerChildVerticalSpacing * (_drawer.m_DrawerChildList.Count - 1);
        return _drawer.m_DrawerChildList;
    }
    /// <summary>
    /// 创建所有子类抽屉 // Teaching
    /// </summary>
    /// <param name="_labelType"></param>
    /// <param name="_drawer"></param>
    /// <param name="_dataList"></param>
    /// <returns></returns>
    public static List<DrawerChild> CreateDrawerChild(LabelType _labelType, Drawer _drawer, List<TeachingData> _dataList)
    {
        // 创建子类抽屉
        int index = 0;
        // Same structure as the ExamData overload; only the Teaching branch differs, by fixing the
        // button set instead of reading VideoName.
        foreach (TeachingData item in _dataList)
        {
            if (item.ID == _drawer.m_ID)
            {
                // 创建一个子类抽屉
                DrawerChild child = Instantiate(instance.m_DrawerChildPrefab);
                child.name = child.name.Replace("(Clone)", "[" + item.SubID + "]");
                // 重新命名子类抽屉和音频视频标识
                child.SubTitle = item.SubID;
                child.m_AudioName = item.AudioName;
                child.m_VideoName = item.VideoName;
                // Examination still hides the answer button when VideoName is "0", while Teaching
                // below always shows it.
                switch (_labelType)
                {
                    case LabelType.Examination:
                        if (item.VideoName == "0")
                        {
                            child.m_Btn_Answer.gameObject.SetActive(false);
                        }
                        else
                        {
                            child.m_Btn_Answer.gameObject.SetActive(true);
                        }
                        break;
                    // Teaching shows only the answer button whatever the row holds; the picture
                    // name is not stored.
                    case LabelType.Teaching:
                        child.m_Btn_Listen.gameObject.SetActive(false);
                        child.m_Btn_Answer.gameObject.SetActive(true);
                        child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                        child.m_Btn_ListenAndSing.gameObject.SetActive(false);
                        break;
                    case LabelType.Theory:
                        break;
                    case LabelType.Listen:
                        if (item.PictureName != "0")
                        {
                            child.m_Btn_Answer_Picture.gameObject.SetActive(true);
                            child.m_PictureName = item.PictureName;
                        }
                        else
                        {
                            child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                        }
                        break;
                    // Sing gives the same single listen-and-sing button as in the ExamData
                    // overload.
                    case LabelType.Sing:
                        child.m_Btn_Listen.gameObject.SetActive(false);
                        child.m_Btn_Answer.gameObject.SetActive(false);
                        child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                        child.m_Btn_ListenAndSing.gameObject.SetActive(true);
                        break;
                }

                child.transform.SetParent(_drawer.m_ChildrenContainer); // 放到父类抽屉的子类容器里
                child.transform.localScale = Vector3.one;
                RectTransform rect = child.GetComponent<RectTransform>();
                rect.sizeDelta = instance.m_DrawerChildSize; // 设置尺寸
                rect.localPosition = -Vector3.up * index * (instance.m_DrawerChildSize.y + instance.m_DrawerChildVerticalSpacing); // 设置位置
                index++;
                if (!_drawer.m_DrawerChildList.Contains(child))
                {
                    _drawer.m_DrawerChildList.Add(child); // 添加数据到父抽屉的子类集合，用于管理
                }
            }
        }
        _drawer.m_ChildrenHeightSum = instance.m_DrawerChildSize.y * _drawer.m_DrawerChildList.Count + instance.m_DrawerChildVerticalSpacing * (_drawer.m_DrawerChildList.Count - 1);
        return _drawer.m_DrawerChildList;
    }
    /// <summary>
    /// 创建所有子类抽屉 
    /// Theory
    /// </summary>
    /// <param name="_labelType"></param>
    /// <param name="_drawer"></param>
    /// <param name="_dataList"></param>
    /// <returns></returns>
    public static List<DrawerChild> CreateDrawerChild(LabelType _labelType, Drawer _drawer, List<TheoryData> _dataList)
    {
        // 创建子类抽屉
        int index = 0;
        // Only the Theory branch is specific to this overload; it reads the picture browse fields
        // that TheoryData carries.
        foreach (TheoryData item in _dataList)
        {
            if (item.ID == _drawer.m_ID)
            {
                // 创建一个子类抽屉
                DrawerChild child = Instantiate(instance.m_DrawerChildPrefab);
                child.name = child.name.Replace("(Clone)", "[" + item.SubID + "]");
                // 重新命名子类抽屉和音频视频标识
                child.SubTitle = item.SubID;
                child.m_AudioName = item.AudioName;
                child.m_VideoName = item.VideoName;
                // Examination, Teaching, Listen and Sing follow the same rules as in the
                // TeachingData overload.
                switch (_labelType)
                {
                    case LabelType.Examination:
                        if (item.VideoName == "0")
                        {
                            child.m_Btn_Answer.gameObject.SetActive(false);
                        }
                        else
                        {
                            child.m_Btn_Answer.gameObject.SetActive(true);
                        }
                        break;
                    case LabelType.Teaching:
                        child.m_Btn_Listen.gameObject.SetActive(false);
                        child.m_Btn_Answer.gameObject.SetActive(true);
                        child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                        child.m_Btn_ListenAndSing.gameObject.SetActive(false);
                        break;
                    // Stores the picture name only when it is not "0", so a "0" row leaves
                    // m_PictureName at whatever the prefab holds.
                    case LabelType.Theory:
                        if (item.PictureName != "0")
                        {
                            child.m_Btn_Answer_Picture.gameObject.SetActive(true);
                            child.m_PictureName = item.PictureName;
                        }
                        else
                        {
                            child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                        }
                        // Button names and browse type are copied onto the child regardless of the
                        // picture check above.
                        child.m_MultiLabelBtnNames = item.ButtonName;
                        child.m_PictureBrowseType = item.PictureBrowseType;
                        // This toggles shared UIManager panels, not the child, and runs once per
                        // matching row, so the row processed last decides whether they stay
                        // visible: rows with types 2, 1, 2 leave them on, and 2, 2, 1 leaves them
                        // off.
                        if (item.PictureBrowseType == 2)
                        {
                            UIManager.instance.m_PictureBackground.SetActive(true);
                            UIManager.instance.m_Panel_PictureBrowerControl.SetActive(true);
                        }
                        else
                        {
                            UIManager.instance.m_PictureBackground.SetActive(false);
                            UIManager.instance.m_Panel_PictureBrowerControl.SetActive(false);
                        }
                        // The picture button follows the "0" check above, so a row with
                        // PictureName "0" shows none.
                        child.m_Btn_Listen.gameObject.SetActive(false);
                        child.m_Btn_Answer.gameObject.SetActive(false);
                        child.m_Btn_Answer_Picture.gameObject.SetActive(item.PictureName != "0");
                        child.m_Btn_ListenAndSing.gameObject.SetActive(false);
                        break;
                    // Listen handles pictures as in the other overloads and leaves the other
                    // buttons untouched.
                    case LabelType.Listen:
                        if (item.PictureName != "0")
                        {
                            child.m_Btn_Answer_Picture.gameObject.SetActive(true);
                            child.m_PictureName = item.PictureName;
                        }
                        else
                        {
                            child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                        }
                        break;
                    // Sing shows just the listen-and-sing button.
                    case LabelType.Sing:
                        child.m_Btn_Listen.gameObject.SetActive(false);
                        child.m_Btn_Answer.gameObject.SetActive(false);
                        child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                        child.m_Btn_ListenAndSing.gameObject.SetActive(true);
                        break;
                }

                child.transform.SetParent(_drawer.m_ChildrenContainer); // 放到父类抽屉的子类容器里
                child.transform.localScale = Vector3.one;
                RectTransform rect = child.GetComponent<RectTransform>();
                rect.sizeDelta = instance.m_DrawerChildSize; // 设置尺寸
                rect.localPosition = -Vector3.up * index * (instance.m_DrawerChildSize.y + instance.m_DrawerChildVerticalSpacing); // 设置位置
                index++;
                if (!_drawer.m_DrawerChildList.Contains(child))
                {
                    _drawer.m_DrawerChildList.Add(child); // 添加数据到父抽屉的子类集合，用于管理
                }
            }
        }
        // Same height rule; the returned list is the drawer's own child list.
        _drawer.m_ChildrenHeightSum = instance.m_DrawerChildSize.y * _drawer.m_DrawerChildList.Count + instance.m_DrawerChildVerticalSpacing * (_drawer.m_DrawerChildList.Count - 1);
        return _drawer.m_DrawerChildList;
    }
    #endregion
    #endregion

    #region 异步加载数据 - 同步加载抽屉和Item 耗时多
    /// <summary>
    /// 异步初始化抽屉 TrueVideo
    /// </summary>
    /// <param name="_typeName"></param>
    /// <param name="_progressAction"></param>
    /// <param name="_finishedAction"></param>
    public static void InitDrawersAsync_TrueVideo(TypeName _typeName, UnityAction<string> _progressAction, UnityAction _finishedAction)
    {
        // 停止之前的其他加载抽屉的携程
        StopLoadCoroutine();
        //开启携程
        s_Coroutine_Load = instance.StartCoroutine(IInitDrawersAsync_TrueVideo(_typeName, _progressAction, _finishedAction));
    }
    /// <summary>
    /// Runs as one coroutine: clear, pick the data list, group by ID, size the scroll content, then
    /// build parents and one child per frame, ending with the finished callback.
    /// </summary>
    static IEnumerator IInitDrawersAsync_TrueVideo(TypeName _typeName, UnityAction<string> _progressAction, UnityAction _finishedAction)
    {
        // 先把之前抽屉都清理干净
        ClearDrawers();
        // Starts empty so that an unmatched TypeName, or a missing dictionary key, ends the
        // coroutine at the Count check below.
        List<TrueVideoData> dataList = new List<TrueVideoData>();
        // Only one TypeName has data for this loader; any other value yields no drawers.
        if (_typeName == TypeName.YiKaoShengYueBanZou)
        {
            // The ContainsKey guard keeps a missing key from throwing; the list is copied so the
            // grouping below works on its own list rather than DataManager's.
            if (DataManager.s_TrueVideoDataDic.ContainsKey("艺考声乐伴奏音频"))
                dataList = new List<TrueVideoData>(DataManager.s_TrueVideoDataDic["艺考声乐伴奏音频"]);
        }

        // On empty data the coroutine ends here, after the clear, without calling either the
        // progress or the finished callback.
        if (dataList.Count == 0)
            yield break;

        // 所有父类抽屉的高度（不需要太精确）
        Dictionary<int, List<TrueVideoData>> trueVideoDic = new Dictionary<int, List<TrueVideoData>>();
        // initedCount rises once per child built; totalCount is fixed during grouping and is shown
        // as the denominator in the progress text.
        int initedCount = 0; // 已加载个数
        int totalCount = 0; // 总加载个数
        // Groups rows by ID: for each ID seen for the first time, the whole list is scanned for
        // rows with that ID. Rows with IDs 1, 1, 2, 1 give 1 → three rows and 2 → one row, and
        // totalCount ends at 4, the list's full length.
        foreach (var typeData in dataList)
        {
            if (!trueVideoDic.ContainsKey(typeData.ID))
            {
                trueVideoDic.Add(typeData.ID, new List<TrueVideoData>());
                // The loop variable named instance here is a data row, not the manager; it only
                // exists inside this inner loop.
                foreach (var instance in dataList)
                {
                    if (instance.ID == typeData.ID)
                    {
                        trueVideoDic[typeData.ID].Add(instance);
                        totalCount++;
                    }
                }
            }
        }
        // One parent per distinct ID: with 2 IDs, height 80 and spacing 10 this gives 2 × 80 + 1 ×
        // 10 = 170. Children are not counted, hence the rough estimate.
        instance.m_HeightSum = trueVideoDic.Count * instance.m_DrawerSize.y + (trueVideoDic.Count - 1) * instance.m_DrawerVerticalSpacing;
        // Content is made as wide as a drawer and 100 taller than the drawer total, so 170 becomes
        // 270.
        instance.m_DrawersParent.content.sizeDelta = new Vector2(instance.m_DrawerSize.x, instance.m_HeightSum + 100);

        // 创建一个父类抽屉
        foreach (var typeData in trueVideoDic.Keys)
        {
            // The group's first row supplies the parent's title, VIP level and ID; later rows in
            // the group only produce children.
            Drawer drawer = CreateDrawer(trueVideoDic[typeData][0]);
            int childIndex = 0; // 一个类别下的抽屉的Index
            foreach (TrueVideoData childData in trueVideoDic[typeData])
            {
                // Waits before each child, so exactly one child is built per frame and a group of
                // 20 rows takes at least 20 frames; a stop in between leaves a partly filled
                // drawer in m_DrawerList for the next clear.
                yield return new WaitForEndOfFrame();
                // 创建一个子类抽屉
                DrawerChild child = Instantiate(instance.m_DrawerChildPrefab);
                child.name = child.name.Replace("(Clone)", "[" + childData.SubID + "]");
                // 重新命名子类抽屉和音频视频标识
                child.SubTitle = childData.SubID;
                child.m_AudioName = childData.AudioName;
                child.m_VideoName = childData.VideoName;
                // Picture handling follows the same "0" rule as CreateDrawerChild.
                if (childData.PictureName != "0")
                {
                    child.m_Btn_Answer_Picture.gameObject.SetActive(true);
                    child.m_PictureName = childData.PictureName;
                }
                else
                {
                    child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                }
                // A VideoName of "0" hides the answer button; any other value leaves it as the
                // prefab set it.
                if (childData.VideoName == "0")
                {
                    child.m_Btn_Answer.gameObject.SetActive(false);
                }
                // The listen-and-sing button is hidden for every child built by this loader.
                child.m_Btn_ListenAndSing.gameObject.SetActive(false);

                child.transform.SetParent(drawer.m_ChildrenContainer); // 放到父类抽屉的子类容器里
                child.transform.localScale = Vector3.one;
                RectTransform rect = child.GetComponent<RectTransform>();
                rect.sizeDelta = instance.m_DrawerChildSize; // 设置尺寸
                // childIndex restarts at 0 for each parent, so positions are relative to that
                // parent's container.
                rect.localPosition = -Vector3.up * childIndex * (instance.m_DrawerChildSize.y + instance.m_DrawerChildVerticalSpacing); // 设置位置
                childIndex++;
                if (!drawer.m_DrawerChildList.Contains(child))
                {
                    drawer.m_DrawerChildList.Add(child); // 添加数据到父抽屉的子类集合，用于管理
                }

                // Counted after the child is placed, so the progress text never runs ahead of the
                // children actually built.
                initedCount++;
            }
            // Set once per parent after all its children exist, with the same formula as
            // CreateDrawerChild.
            drawer.m_ChildrenHeightSum = instance.m_DrawerChildSize.y * drawer.m_DrawerChildList.Count + instance.m_DrawerChildVerticalSpacing * (drawer.m_DrawerChildList.Count - 1);

            // Reported once per parent, not per child: groups of 3 and 2 rows produce "3/5" and
            // then "5/5".
            _progressAction?.Invoke($"{initedCount}/{totalCount}");
        }
        // 异步回调
        _finishedAction?.Invoke();
    }
    /// <summary>
    /// 异步初始化抽屉 Listen
    /// </summary>
    /// <param name="_typeName"></param>
    /// <param name="_progressAction"></param>
    /// <param name="_finishedAction"></param>
    public static void InitDrawersAsync_Listen(TypeName _typeName, UnityAction<string> _progressAction, UnityAction _finishedAction)
    {
        // 停止之前的其他加载抽屉的携程
        StopLoadCoroutine();
        //开启携程
        s_Coroutine_Load = instance.StartCoroutine(IInitDrawersAsync_Listen(_typeName, _progressAction, _finishedAction));
    }
    /// <summary>
    /// 异步加载抽屉和子类抽屉数据
    /// </summary>
    /// <param name="_typeName"></param>
    /// <param name="_progressAction"></param>
    /// <param name="_finishedAction"></param>
    /// <returns></returns>
    static IEnumerator IInitDrawersAsync_Listen(TypeName _typeName, UnityAction<string> _progressAction, UnityAction _finishedAction)
    {
        // 先把之前抽屉都清理干净
        ClearDrawers();
        // Starts empty so that a TypeName outside the switch, or a missing key, ends the load
        // after the clear.
        List<ListenData> dataList = new List<ListenData>();
        // Each of the five listen types maps to one fixed dictionary key; the selected list is
        // copied, leaving DataManager's data unchanged.
        switch (_typeName)
        {
            case TypeName.SingleTone:
                if (DataManager.s_ListenDataDic.ContainsKey("单音"))
                    dataList = new List<ListenData>(DataManager.s_ListenDataDic["单音"]);
                break;
            case TypeName.Interval:
                if (DataManager.s_ListenDataDic.ContainsKey("音程"))
                    dataList = new List<ListenData>(DataManager.s_ListenDataDic["音程"]);
                break;
            case TypeName.Chord:
                if (DataManager.s_ListenDataDic.ContainsKey("和弦"))
                    dataList = new List<ListenData>(DataManager.s_ListenDataDic["和弦"]);
                break;
            case TypeName.Beat:
                if (DataManager.s_ListenDataDic.ContainsKey("节奏"))
                    dataList = new List<ListenData>(DataManager.s_ListenDataDic["节奏"]);
                break;
            case TypeName.Melody:
                if (DataManager.s_ListenDataDic.ContainsKey("旋律"))
                    dataList = new List<ListenData>(DataManager.s_ListenDataDic["旋律"]);
                break;
        }

        // Empty data ends the coroutine without invoking the progress or finished callbacks.
        if (dataList.Count == 0)
            yield break;

        // 所有父类抽屉的高度（不需要太精确）
        Dictionary<int, List<ListenData>> listenDic = new Dictionary<int, List<ListenData>>();
        int initedCount = 0; // 已加载个数
        int totalCount = 0; // 总加载个数
        // Same grouping as the TrueVideo loader: one list per distinct ID, with totalCount equal
        // to the total row count.
        foreach (var typeData in dataList)
        {
            if (!listenDic.ContainsKey(typeData.ID))
            {
                listenDic.Add(typeData.ID, new List<ListenData>());
                // Again the inner variable named instance is a data row; outside this loop
                // instance refers to the manager.
                foreach (var instance in dataList)
                {
                    if (instance.ID == typeData.ID)
                    {
                        listenDic[typeData.ID].Add(instance);
                        totalCount++;
                    }
                }
            }
        }
        // Content height is estimated from the parent count alone; 4 IDs at height 80 with spacing
        // 10 give 350, and the content gets 450.
        instance.m_HeightSum = listenDic.Count * instance.m_DrawerSize.y + (listenDic.Count - 1) * instance.m_DrawerVerticalSpacing;
        instance.m_DrawersParent.content.sizeDelta = new Vector2(instance.m_DrawerSize.x, instance.m_HeightSum + 100);

        // 创建一个父类抽屉
        foreach (var typeData in listenDic.Keys)
        {
            // The first row of each group sets the parent's title, VIP level and ID.
            Drawer drawer = CreateDrawer(listenDic[typeData][0]);
            int childIndex = 0; // 一个类别下的抽屉的Index
            foreach (ListenData childData in listenDic[typeData])
            {
                // One child per frame, as in the TrueVideo loader.
                yield return new WaitForEndOfFrame();
                // 创建一个子类抽屉
                DrawerChild child = Instantiate(instance.m_DrawerChildPrefab);
                child.name = child.name.Replace("(Clone)", "[" + childData.SubID + "]");
                // 重新命名子类抽屉和音频视频标识
                child.SubTitle = childData.SubID;
                child.m_AudioName = childData.AudioName;
                child.m_VideoName = childData.VideoName;
                if (childData.PictureName != "0")
                {
                    child.m_Btn_Answer_Picture.gameObject.SetActive(true);
                    child.m_PictureName = childData.PictureName;
                }
                else
                {
                    child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                }
                // Unlike the TrueVideo loader, the answer button is never touched here, so it
                // keeps the prefab state.
                child.m_Btn_ListenAndSing.gameObject.SetActive(false);

                child.transform.SetParent(drawer.m_ChildrenContainer); // 放到父类抽屉的子类容器里
                child.transform.localScale = Vector3.one;
                RectTransform rect = child.GetComponent<RectTransform>();
                rect.sizeDelta = instance.m_DrawerChildSize; // 设置尺寸
                rect.localPosition = -Vector3.up * childIndex * (instance.m_DrawerChildSize.y + instance.m_DrawerChildVerticalSpacing); // 设置位置
                childIndex++;
                if (!drawer.m_DrawerChildList.Contains(child))
                {
                    drawer.m_DrawerChildList.Add(child); // 添加数据到父抽屉的子类集合，用于管理
                }

                // Progress counts children, while the callback below fires only after each parent
                // is complete.
                initedCount++;
            }
            drawer.m_ChildrenHeightSum = instance.m_DrawerChildSize.y * drawer.m_DrawerChildList.Count + instance.m_DrawerChildVerticalSpacing * (drawer.m_DrawerChildList.Count - 1);

            // With groups of 4, 4 and 2 rows this reports "4/10", "8/10" and "10/10".
            _progressAction?.Invoke($"{initedCount}/{totalCount}");
        }
        // 异步回调
        _finishedAction?.Invoke();
    }
    /// <summary>
    /// 异步初始化抽屉 Sing
    /// </summary>
    /// <param name="_typeName"></param>
    /// <param name="_progressAction"></param>
    /// <param name="_finishedAction"></param>
    public static void InitDrawersAsync_Sing(TypeName _typeName, UnityAction<string> _progressAction, UnityAction _finishedAction)
    {
        // 停止之前的其他加载抽屉的携程
        StopLoadCoroutine();
        //开启携程
        s_Coroutine_Load = instance.StartCoroutine(IInitDrawersAsync_Sing(_typeName, _progressAction, _finishedAction));
    }
    /// <summary>
    /// 异步加载抽屉和子类抽屉数据
    /// </summary>
    /// <param name="_typeName"></param>
    /// <param name="_progressAction"></param>
    /// <param name="_finishedAction"></param>
    /// <returns></returns>
    static IEnumerator IInitDrawersAsync_Sing(TypeName _typeName, UnityAction<string> _progressAction, UnityAction _finishedAction)
    {
        // 先把之前抽屉都清理干净
        ClearDrawers();
        // Starts empty; only the six TypeName values in the switch select a list, and any other
        // value ends the load after the clear.
        List<SingData> dataList = new List<SingData>();
        // Each case copies the list stored under one fixed key, guarded by ContainsKey so a
        // missing key leaves the list empty.
        switch (_typeName)
        {
            case TypeName.Child:
                if (DataManager.s_SingDataDic.ContainsKey("视唱教程"))
                    dataList = new List<SingData>(DataManager.s_SingDataDic["视唱教程"]);
                break;
            case TypeName.Study:
                if (DataManager.s_SingDataDic.ContainsKey("音准测评"))
                    dataList = new List<SingData>(DataManager.s_SingDataDic["音准测评"]);
                break;
            case TypeName.Popular:
                if (DataManager.s_SingDataDic.ContainsKey("流行篇"))
                    dataList = new List<SingData>(DataManager.s_SingDataDic["流行篇"]);
                break;
            case TypeName.MelodyFrag:
                if (DataManager.s_SingDataDic.ContainsKey("旋律片段视唱"))
                    dataList = new List<SingData>(DataManager.s_SingDataDic["旋律片段视唱"]);
                break;
            case TypeName.IntervalTraining:
                if (DataManager.s_SingDataDic.ContainsKey("音程功能性练习"))
                    dataList = new List<SingData>(DataManager.s_SingDataDic["音程功能性练习"]);
                break;
            case TypeName.Classical:
                if (DataManager.s_SingDataDic.ContainsKey("古典篇"))
                    dataList = new List<SingData>(DataManager.s_SingDataDic["古典篇"]);
                break;
        }

        // Empty data ends here with no progress or finished callback.
        if (dataList.Count == 0)
            yield break;

        // 所有父类抽屉的高度（不需要太精确）
        Dictionary<int, List<SingData>> singDic = new Dictionary<int, List<SingData>>();
        int initedCount = 0; // 已加载个数
        int totalCount = 0; // 总加载个数
        foreach (var typeData in dataList)
        {
            if (!singDic.ContainsKey(typeData.ID))
            {
                singDic.Add(typeData.ID, new List<SingData>());
                foreach (var instance in dataList)
                {
                    if (instance.ID == typeData.ID)
                    {
                        singDic[typeData.ID].Add(instance);
                        totalCount++;
                    }
                }
            }
        }
        // Same estimate as the other loaders, counting parents only and padding the content by
        // 100.
        instance.m_HeightSum = singDic.Count * instance.m_DrawerSize.y + (singDic.Count - 1) * instance.m_DrawerVerticalSpacing;
        instance.m_DrawersParent.content.sizeDelta = new Vector2(instance.m_DrawerSize.x, instance.m_HeightSum + 100);

        // 创建一个父类抽屉
        foreach (var typeData in singDic.Keys)
        {
            // Each parent takes its title, VIP level and ID from the first row of its group.
            Drawer drawer = CreateDrawer(singDic[typeData][0]);
            int childIndex = 0; // 一个类别下的抽屉的Index
            foreach (SingData childData in singDic[typeData])
            {
                // One child per frame; stopping the coroutine keeps whatever has been built so far
                // until the next clear.
                yield return new WaitForEndOfFrame();
                // 创建一个子类抽屉
                DrawerChild child = Instantiate(instance.m_DrawerChildPrefab);
                child.name = child.name.Replace("(Clone)", "[" + childData.SubID + "]");
                // 重新命名子类抽屉和音频视频标识
                child.SubTitle = childData.SubID;
                child.m_AudioName = childData.AudioName;
                child.m_VideoName = childData.VideoName;
                // Speed and note count are copied onto every sing child before the buttons are
                // chosen.
                child.m_Speed = childData.Speed;
                child.m_ListenAndSingNoteCount = childData.NoteCount;

                // 全部视唱视唱曲目
                var cases = new List<string>()
                {
                    "单音音准",
                    "视唱教程",
                };
                // Same title test as the SingData overload of CreateDrawerChild: a Title
                // containing either listed substring selects the PlayType switch below.
                var haveCase = false;
                foreach (var item in cases)
                {
                    if (childData.Title.Contains(item))
                    {
                        haveCase = true;
                        break;
                    }
                }
                // 每个视唱都有自己的化怪模式
                if (haveCase)
                {
                    // PlayType "1" leaves only the dynamic-note button; any other value leaves
                    // only the listen-and-sing button.
                    switch (childData.PlayType)
                    {
                        case "1":
                            child.m_Btn_Listen.gameObject.SetActive(false);
                            child.m_Btn_Answer.gameObject.SetActive(false);
                            child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                            child.m_Btn_ListenAndSing.gameObject.SetActive(false);
                            child.m_Btn_ListenAndSingWithDynamicNote.gameObject.SetActive(true);
                            child.m_Btn_Practice.gameObject.SetActive(false);
                            break;
                        default:
                            child.m_Btn_Listen.gameObject.SetActive(false);
                            child.m_Btn_Answer.gameObject.SetActive(false);
                            child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                            child.m_Btn_ListenAndSing.gameObject.SetActive(true);
                            child.m_Btn_ListenAndSingWithDynamicNote.gameObject.SetActive(false);
                            child.m_Btn_Practice.gameObject.SetActive(false);
                            break;
                    }
                }
                else
                {
                    // Unlike CreateDrawerChild, the label comes from UIManager's current selection
                    // at the moment each child is built, not from a parameter.
                    switch (UIManager.instance.CurSelectedLabel)
                    {
                        case LabelType.Examination:
                            break;
                        case LabelType.Teaching:
                            break;
                        case LabelType.Theory:
                            break;
                        case LabelType.Listen:
                            if (childData.PictureName != "0")
                            {
                                child.m_Btn_Answer_Picture.gameObject.SetActive(true);
                                child.m_PictureName = childData.PictureName;
                            }
                            else
                            {
                                child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                            }
                            break;
                        case LabelType.Sing:
                            // Compares the TypeName this loader was started with; matching
                            // SingleTone gives the listen-and-sing button, any other value the
                            // answer button.
                            if (_typeName == TypeName.SingleTone)
                            {
                                // 单音练习
                                child.m_Btn_Listen.gameObject.SetActive(false);
                                child.m_Btn_Answer.gameObject.SetActive(false);
                                child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                                child.m_Btn_ListenAndSing.gameObject.SetActive(true);
                                child.m_Btn_Practice.gameObject.SetActive(false);

                            }
                            else
                            {
                                child.m_Btn_Listen.gameObject.SetActive(false);
                                child.m_Btn_Answer.gameObject.SetActive(true);
                                child.m_Btn_Answer_Picture.gameObject.SetActive(false);
                                child.m_Btn_ListenAndSing.gameObject.SetActive(false);
                                child.m_Btn_Practice.gameObject.SetActive(false);
                            }
                            break;
                    }
                }
                // Placement and child-list bookkeeping match the other loaders.
                child.transform.SetParent(drawer.m_ChildrenContainer); // 放到父类抽屉的子类容器里
                child.transform.localScale = Vector3.one;
                RectTransform rect = child.GetComponent<RectTransform>();
                rect.sizeDelta = instance.m_DrawerChildSize; // 设置尺寸
                rect.localPosition = -Vector3.up * childIndex * (instance.m_DrawerChildSize.y + instance.m_DrawerChildVerticalSpacing); // 设置位置
                childIndex++;
                if (!drawer.m_DrawerChildList.Contains(child))
                {
                    drawer.m_DrawerChildList.Add(child); // 添加数据到父抽屉的子类集合，用于管理
                }

                initedCount++;
            }
            // Computed once the group's children are all built, with the same formula as the other
            // loaders.
            drawer.m_ChildrenHeightSum = instance.m_DrawerChildSize.y * drawer.m_DrawerChildList.Count + instance.m_DrawerChildVerticalSpacing * (drawer.m_DrawerChildList.Count - 1);

            // Progress text is "built/total", sent after each parent is finished.
            _progressAction?.Invoke($"{initedCount}/{totalCount}");
        }
        // 异步回调
        _finishedAction?.Invoke();
    }
    #endregion

    /// <summary>
    /// 停止加载抽屉的携程
    /// </summary>
    public static void StopLoadCoroutine()
    {
        // Only the coroutine recorded in s_Coroutine_Load is stopped, whether a loader or an async
        // clear; the handle is left as it is afterwards.
        if (s_Coroutine_Load != null)
            instance.StopCoroutine(s_Coroutine_Load);
    }
    /// <summary>
    /// 清理抽屉
    /// </summary>
    public static void ClearDrawers()
    {
        // 先重置父容器的滚动
        instance.m_DrawersParent.verticalNormalizedPosition = 1;
        // 重置Content的尺寸
        instance.m_DrawersParent.content.sizeDelta = Vector2.zero;
        // 销毁所有抽屉
        for (int i = 0; i < instance.m_DrawerList.Count; i++)
        {
            // Destroy only takes effect later in the frame, so the objects still exist until then,
            // but the list is emptied right away on the next line.
            Destroy(instance.m_DrawerList[i].gameObject);
        }
        // Clearing the list is what keeps later clears from touching drawers already destroyed.
        instance.m_DrawerList.Clear();
    }
    /// <summary>
    /// 分帧销毁
    /// </summary>
    /// <param name="_finishedAction"></param>
    public static void ClearDrawersAsync(UnityAction _finishedAction)
    {
        // Stored in s_Coroutine_Load, so a load started while it runs stops it first and then
        // clears the drawers itself.
        s_Coroutine_Load = instance.StartCoroutine(IClearDrawersAsync(_finishedAction));
    }
    /// <summary>
    /// Resets scrolling and content size at once, then destroys one drawer per frame and reports
    /// completion.
    /// </summary>
    static IEnumerator IClearDrawersAsync(UnityAction _finishedAction)
    {
        // 先重置父容器的滚动
        instance.m_DrawersParent.verticalNormalizedPosition = 1;
        // 重置Content的尺寸
        instance.m_DrawersParent.content.sizeDelta = Vector2.zero;
        // 销毁所有抽屉
        for (int i = 0; i < instance.m_DrawerList.Count; i++)
        {
            // Yields before each destroy, so 10 drawers take at least 10 frames; the content is
            // already zero-sized, so the remaining drawers sit outside it until they go.
            yield return new WaitForEndOfFrame();
            // The list is not shrunk during the loop, so index i still points to the i-th drawer
            // recorded before the clear started.
            Destroy(instance.m_DrawerList[i].gameObject);
        }
        // Emptied only after every drawer has been scheduled for destruction; if the coroutine is
        // stopped earlier, the list keeps all entries and the next ClearDrawers handles them.
        instance.m_DrawerList.Clear();

        // Reached only when the whole list has been processed; a stop through StopLoadCoroutine
        // skips this callback.
        _finishedAction?.Invoke();
    }
}
