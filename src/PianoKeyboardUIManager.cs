/*
 * Builds and controls an on-screen piano. Start publishes this object as the static instance, then
 * generates the keys from static tables: one white key per entry in the white-key dictionary and
 * one black key per non-blank entry in the black-key name list. Each key receives its name and
 * clip name, which PianoKeyboardHelper turns into a label and a loaded clip. IsShowKeyName swaps
 * the toggle sprite and enables or disables every key label, finding the labels again by object
 * name on each switch. Button handlers open and close the keyboard panel and flip the label
 * toggle.
 */
using System.Collections.Generic;
using UnityEngine;

public class PianoKeyboardUIManager : MonoBehaviour
{
    #region 属性与成员

    /// <summary>
    /// 是否显示唱名
    /// </summary>
    public bool IsShowKeyName
    {
        get { return this._isShowKeyName; }
        set
        {
            this._isShowKeyName = value;
            

            // m_Btn_ShowKeyName must carry an Image; its sprite mirrors the toggle state.
            var btn_Image = this.m_Btn_ShowKeyName.GetComponent<UnityEngine.UI.Image>();
            if (value)
            {
                btn_Image.sprite = this.m_Sprite_ToggleOn;
                this.ShowKeyName();
            }
            else
            {
                btn_Image.sprite = this.m_Sprite_ToggleOff;
                this.HideKeyName();
            }
        }
    }
    /// <summary>
    /// InitKeyboard sets this to true at its end, so false holds only until the keys exist.
    /// </summary>
    private bool _isShowKeyName = false;    // 琴键上的唱名是否显示，默认不显示

    /// <summary>
    /// 静态Instance
    /// </summary>
    public static PianoKeyboardUIManager instance;

    #endregion


    #region 组件
    /// <summary>
    /// 白键的预制体琴键尺寸
    /// </summary>
    public Vector2 m_Size_WhiteKey;

    /// <summary>
    /// 黑键的预制体琴键尺寸
    /// </summary>
    public Vector2 m_Size_BlackKey;

    /// <summary>
    /// 切换按钮的选中态贴图
    /// </summary>
    public Sprite m_Sprite_ToggleOn;

    /// <summary>
    /// 切换按钮的非选中态贴图
    /// </summary>
    public Sprite m_Sprite_ToggleOff;


    // |-< 预制体 >-|

    /// <summary>
    /// 白键的预制体
    /// </summary>
    public PianoKeyboardHelper m_WhiteKey_Prefab;

    /// <summary>
    /// 黑键的预制体
    /// </summary>
    public PianoKeyboardHelper m_BlackKey_Prefab;

    // |-< 生成琴键的父物体 >-|

    /// <summary>
    /// 所有琴键的父物体
    /// </summary>
    public RectTransform m_KeyParent_All;

    /// <summary>
    /// 白色琴键的父物体
    /// </summary>
    public RectTransform m_KeyParent_White;

    /// <summary>
    /// 黑色琴键的父物体
    /// </summary>
    public RectTransform m_KeyParent_Black;

    // |-< 琴键数据表 >-|

    /// <summary>
    /// 白键的名字与音频名字的Map容器
    /// <para>key=唱名  value=音频文件名</para>
    /// </summary>
    public static Dictionary<string, string> s_WhiteKeyClipNameDic = new Dictionary<string, string>()
    {
        // 琴键顺序按照制作顺序排列
        { "C1", "great_c_quarter" },
        { "D1", "great_d_quarter" },
        { "E1", "great_e_quarter" },
        { "F1", "great_f_quarter" },
        { "G1", "great_g_quarter" },
        { "A1", "great_a_quarter" },
        { "B1", "great_b_quarter" },
        { "C2", "small_c_quarter" },
        { "D2", "small_d_quarter" },
        { "E2", "small_e_quarter" },
        { "F2", "small_f_quarter" },
        { "G2", "small_g_quarter" },
        { "A2", "small_a_quarter" },
        { "B2", "small_b_quarter" },
        { "c_1", "one_c_quarter" },
        { "d_1", "one_d_quarter" },
        { "e_1", "one_e_quarter" },
        { "f_1", "one_f_quarter" },
        { "g_1", "one_g_quarter" },
        { "a_1", "one_a_quarter" },
        { "b_1", "one_b_quarter" },
        { "c_2", "two_c_quarter" },
        { "d_2", "two_d_quarter" },
        { "e_2", "two_e_quarter" },
        { "f_2", "two_f_quarter" },
        { "g_2", "two_g_quarter" },
        { "a_2", "two_a_quarter" },
        { "b_2", "two_b_quarter" },
    };

    /// <summary>
    /// 黑键的名字列表
    /// <para>留空表示该位置的琴键是一个固定的空琴键</para>
    /// </summary>
    public static List<string> s_BlackKeyNameList = new List<string>()
    {
        "#C1", "#D1", "", "#F1", "#G1", "#A1", "",
        "#C2", "#D2", "", "#F2", "#G2", "#A2", "",
        "#c_1", "#d_1", "", "#f_1", "#g_1", "#a_1", "",
        "#c_2", "#d_2", "", "#f_2", "#g_2", "#a_2", "",
    };

    /// <summary>
    /// 黑键的名字与音频名字的Map容器
    /// <para>key=唱名  value=音频文件名</para>
    /// </summary>
    public static Dictionary<string, string> s_BlackKeyClipNameDic = new Dictionary<string, string>()
    {
        // 琴键顺序按照制作顺序排列
        { "#C1", "great_#c_quarter" },
        { "#D1", "great_#d_quarter" },
        { "#F1", "great_#f_quarter" },
        { "#G1", "great_#g_quarter" },
        { "#A1", "great_#a_quarter" },
        { "#C2", "small_#c_quarter" },
        { "#D2", "small_#d_quarter" },
        { "#F2", "small_#f_quarter" },
        { "#G2", "small_#g_quarter" },
        { "#A2", "small_#a_quarter" },

        { "#c_1", "one_#c_quarter" },
        { "#d_1", "one_#d_quarter" },
        { "#f_1", "one_#f_quarter" },
        { "#g_1", "one_#g_quarter" },
        { "#a_1", "one_#a_quarter" },
        { "#c_2", "two_#c_quarter" },
        { "#d_2", "two_#d_quarter" },
        { "#f_2", "two_#f_quarter" },
        { "#g_2", "two_#g_quarter" },
        { "#a_2", "two_#a_quarter" },
    };

    /// <summary>
    /// 琴键练习面板
    /// </summary>
    public GameObject m_Panel_Keyboard;

    /// <summary>
    /// 切换唱名显示的按钮
    /// </summary>
    public UnityEngine.UI.Button m_Btn_ShowKeyName;

    #endregion


    #region 生成的物体们
    /// <summary>
    /// 基准音发出声音的父物体
    /// <para>由于基准音播放持续时间很短，频繁反复的播放会导致一瞬间生成许多“发出声音的物体”
    /// 为了方便检查和避免误操作，预先准备一个空物体专门容纳
    /// 这些会自动生成和销毁的物体</para>
    /// </summary>
    public Transform m_ToneObjParent;
    #endregion


    #region 场景管理及实用方法


    // |-< 初始化 >-|

    private void Start()
    {
        // Must come before InitKeyboard, which is static and reaches every field through instance.
        instance = this;

        InitKeyboard();
    }

    /// <summary>
    /// 初始化琴键
    /// </summary>
    public static void InitKeyboard()
    {
        // 初始化所有白字区域
        instance.m_KeyParent_White.GetComponent<UnityEngine.UI.GridLayoutGroup>().cellSize = instance.m_Size_WhiteKey; // 根据预制体设置琴键尺寸
        // The strip is one white-key width per white-key entry and one white key tall. For
        // example, 28 keys 80 wide give a 2240-wide strip.
        instance.m_KeyParent_All.sizeDelta = new Vector2(PianoKeyboardUIManager.s_WhiteKeyClipNameDic.Count * instance.m_Size_WhiteKey.x, instance.m_Size_WhiteKey.y); // 设置所有琴键区域的长宽
        // Keys are created in the order the dictionary enumerates them, and the grid layout places
        // them in that order.
        foreach (string key in PianoKeyboardUIManager.s_WhiteKeyClipNameDic.Keys)
        {
            var go = Instantiate(instance.m_WhiteKey_Prefab);
            // The "(Clone)" suffix is replaced with the key name in brackets, for example "[C1]",
            // so spawned keys can be told apart in the hierarchy.
            go.name = go.name.Replace("(Clone)", "[" + key + "]");
            go.transform.SetParent(instance.m_KeyParent_White);
            go.transform.localScale = Vector3.one;
            go.KeyName = key;
            go.ClipName = PianoKeyboardUIManager.s_WhiteKeyClipNameDic[key];
        }

        // 初始化所有黑键区域
        float count = 0;
        foreach (string key in PianoKeyboardUIManager.s_BlackKeyNameList)
        {
            // count rises before the blank check, so blank slots still advance the position. Index
            // 0 ("#C1") lands at one white-key width, and index 3 ("#F1") at four, past the blank
            // at index 2.
            count++;
            if (!string.IsNullOrEmpty(key))
            {
                var go = Instantiate(instance.m_BlackKey_Prefab);
                go.name = go.name.Replace("(Clone)", "[" + key + "]");
                go.transform.SetParent(instance.m_KeyParent_Black);
                go.transform.localScale = Vector3.one;
                // x is always a whole multiple of the white-key width, so black keys line up with
                // white-key boundaries when both parents share an origin.
                go.transform.localPosition = new Vector3(instance.m_Size_WhiteKey.x * count, 0, 0);
                go.KeyName = key;
                // Every non-blank name in s_BlackKeyNameList must be a key in this dictionary; a
                // missing one makes the indexer throw.
                go.ClipName = PianoKeyboardUIManager.s_BlackKeyClipNameDic[key];
            }
        }

        // Runs after all keys exist so that ShowKeyName finds their labels; it also sets the
        // toggle sprite to the on state.
        instance.IsShowKeyName = true;
    }


    #region -- 按钮事件

    /// <summary>
    /// 打开琴键练习面板
    /// </summary>
    public void BtnEvent_OpenKeyboardPanel()
    {
        instance.m_Panel_Keyboard.SetActive(true);
        // Opening the keyboard also fires FunctionCenter's user-center close event.
        FunctionCenter.instance.TriggerEvent_UserCenterPanel_OnClose();
    }

    /// <summary>
    /// 关闭琴键练习面板
    /// </summary>
    public void BtnEvent_CloseKeyboardPanel()
    {
        instance.m_Panel_Keyboard.SetActive(false);
    }

    /// <summary>
    /// “切换键上的唱名”按钮
    /// </summary>
    public void BtnEvent_ToggleKeyNames()
    {
        this.IsShowKeyName = !IsShowKeyName;
    }

    /// <summary>
    /// 显示键上的唱名
    /// </summary>
    private void ShowKeyName()
    {
        // |-< 显示白键区的唱名 >-|

        this.m_AllWhiteKeyNameLabelList = Utils.GetComponentsByName<UnityEngine.UI.Text>(this.gameObject, "Text_WhiteKey", true);

        // The label lists are fetched again by name on every call. Any Text under this object
        // named Text_WhiteKey or Text_BlackKey is therefore covered, including keys created after
        // startup.
        foreach (var x in this.m_AllWhiteKeyNameLabelList)
        {
            x.enabled = true;
        }


        // |-< 显示黑键区的唱名 >-|

        this.m_AllBlackKeyNameLabelList = Utils.GetComponentsByName<UnityEngine.UI.Text>(this.gameObject, "Text_BlackKey", true);

        foreach (var x in this.m_AllBlackKeyNameLabelList)
        {
            x.enabled = true;
        }
    }

    /// <summary>
    /// 隐藏键上的唱名
    /// </summary>
    private void HideKeyName()
    {
        // |-< 隐藏白键区的唱名 >-|

        this.m_AllWhiteKeyNameLabelList = Utils.GetComponentsByName<UnityEngine.UI.Text>(this.gameObject, "Text_WhiteKey", true);

        // Disabling only the Text components hides the names while the key objects and their
        // buttons stay active.
        foreach (var x in this.m_AllWhiteKeyNameLabelList)
        {
            x.enabled = false;
        }


        // |-< 隐藏黑键区的唱名 >-|
        this.m_AllBlackKeyNameLabelList = Utils.GetComponentsByName<UnityEngine.UI.Text>(this.gameObject, "Text_BlackKey", true);

        foreach (var x in this.m_AllBlackKeyNameLabelList)
        {
            x.enabled = false;
        }
    }

    #endregion


    #endregion

    /// <summary>
    /// 白键区所有的键上面的唱名
    /// </summary>
    public List<UnityEngine.UI.Text> m_AllWhiteKeyNameLabelList = new List<UnityEngine.UI.Text>();

    /// <summary>
    /// 黑键区所有的键上面的唱名
    /// </summary>
    public List<UnityEngine.UI.Text> m_AllBlackKeyNameLabelList = new List<UnityEngine.UI.Text>();
}
