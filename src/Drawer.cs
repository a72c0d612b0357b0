/*
 * Implements one entry of an accordion menu whose peers are listed in
 * DrawerManager.instance.m_DrawerList. A click opens the payment panel when the current VIP level
 * is below UnlockVIPLevel, and otherwise toggles IsUnfolded. Unfolding sizes the child container,
 * folds every other open drawer, grows the scroll content and pushes later drawers down. Folding
 * shrinks everything back and returns every drawer to the position it recorded in Start. The
 * property setters write straight to the assigned UI components, so those must be set before any
 * setter runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 每个抽屉
/// <para>===================================</para>
/// <para>0 - 抽菜单控制总统一组件</para>
/// <para>1 - 配置单个抽屉的内容及逻辑</para>
/// <para>2 - 程序动态生成的项内容</para>
/// </summary>
public class Drawer : MonoBehaviour
{
    #region 组件

    //  ===========================

    /// <summary>
    /// 按钮组件 - 抽屉的背景(会扩展)
    /// </summary>
    [Header("Need Assigning Components")]
    public Button m_Btn_DrawerSelf;
    /// <summary>
    /// 抽屉的题目
    /// </summary>
    public Text m_Text_MainTitle;
    /// <summary>
    /// 抽屉向下打开图标
    /// </summary>
    public Image m_Img_Arrow;
    /// <summary>
    /// 装抽屉的容器
    /// </summary>
    public RectTransform m_ChildrenContainer;
    /// <summary>
    /// VIP等级不足时遮罩图标 - VIP1
    /// </summary>
    public GameObject m_Icon_Lock_VIP1;
    /// <summary>
    /// VIP等级不足时遮罩图标 - VIP2
    /// </summary>
    public GameObject m_Icon_Lock_VIP2;

    #endregion

    //  ===========================

    #region 成员

    /// <summary>
    /// 当前抽屉的ID
    /// </summary>
    [Header("Runtime parameters")]
    public int m_ID;
    private string _mainTitle;
    private bool _isUnfolded;
    private int _unlockVipLevel = 0;

    /// <summary>
    /// Invoked instead of unfolding when the VIP level is too low; assigned in Start.
    /// </summary>
    UnityAction m_OnClickAction;
    #endregion

    #region 属性

    /// <summary>
    /// 抽屉打开时子容器的总高度
    /// </summary>
    public float m_ChildrenHeightSum = 0;

    /// <summary>
    /// 抽屉的题目
    /// </summary>
    public string MainTitle
    {
        get { return _mainTitle; }
        set
        {
            this._mainTitle = value;
            // m_Text_MainTitle must be assigned, because the label is updated together with the
            // stored title.
            m_Text_MainTitle.text = value;
        }
    }

    /// <summary>
    /// 当前是否展开
    /// </summary>
    public bool IsUnfolded
    {
        get { return this._isUnfolded; }
        set
        {
            this._isUnfolded = value;
            // 展开时显示子项容器
            if (value)
            {
                // 母抽屉的图标箭头向下
                m_Img_Arrow.transform.localScale = new Vector3(1, -1, 1);

                // 子容器显示出来并设置尺寸
                m_ChildrenContainer.sizeDelta = new Vector2(DrawerManager.instance.m_DrawerChildSize.x, m_ChildrenHeightSum);

                // 关闭其他所有抽屉
                foreach (var drawer in DrawerManager.instance.m_DrawerList)
                {
                    // Folding another drawer resets every drawer, this one included, to
                    // m_DefaultPos. This loop must therefore run before the shift below, or the
                    // reset would undo the shift. The check on this drawer keeps the setter from
                    // recursing into itself.
                    if (drawer != this && drawer.IsUnfolded)
                    {
                        drawer.IsUnfolded = false;
                    }
                }

                // 计算抽屉树总容器的新高度
                DrawerManager.instance.m_DrawersParent.content.sizeDelta = new Vector2(
                    DrawerManager.instance.m_DrawerSize.x,
                    DrawerManager.instance.m_HeightSum + m_ChildrenHeightSum + 100);

                // 使自己所有需要调整的子物体往下移动对应的y值
                for (int i = DrawerManager.instance.m_DrawerList.IndexOf(this) + 1; i < DrawerManager.instance.m_DrawerList.Count; i++)
                {
                    // Only drawers after this one in m_DrawerList move, each by exactly the opened
                    // height. Example: with m_ChildrenHeightSum 240, each later drawer drops 240
                    // units and the content grows to m_HeightSum + 240 + 100.
                    DrawerManager.instance.m_DrawerList[i].transform.localPosition -= new Vector3(0, m_ChildrenHeightSum, 0);
                }
            }
            // 收起时恢复图标箭头，恢复子会有容器尺寸
            else
            {
                // 母抽屉的图标箭头向右恢复
                m_Img_Arrow.transform.localScale = Vector3.one;

                // 隐藏子项容器
                m_ChildrenContainer.sizeDelta = Vector2.zero;

                // 恢复抽屉树容器的长度
                DrawerManager.instance.m_DrawersParent.content.sizeDelta = new Vector2(DrawerManager.instance.m_DrawerSize.x, DrawerManager.instance.m_HeightSum + 100);

                // 还原每个抽屉的位置
                foreach (var drawer in DrawerManager.instance.m_DrawerList)
                {
                    // Every drawer is restored, not only the later ones, so any shift left by
                    // whichever drawer was open is undone.
                    drawer.transform.localPosition = drawer.m_DefaultPos;
                }
            }
        }
    }

    /// <summary>
    /// 打开该抽屉需要的VIP等级
    /// </summary>
    public int UnlockVIPLevel
    {
        get { return _unlockVipLevel; }
        set
        {
            _unlockVipLevel = value;

            // The level is read once, when the requirement is assigned, so the lock visuals
            // reflect the VIP level at that moment. The click handler re-checks the level on its
            // own.
            var vipLevel = MainManager.s_VIPData.VIPLevel;

            // 权限不够，加锁，显示对应的图标
            if (vipLevel < value)
            {
                m_Btn_DrawerSelf.image.color = Color.gray;
                // Only requirements 1 and 2 have an icon; any other value changes only the tint.
                // Only the icon matching the new value is touched.
                switch (value)
                {
                    case 1:
                        m_Icon_Lock_VIP1.SetActive(true);
                        break;
                    case 2:
                        m_Icon_Lock_VIP2.SetActive(true);
                        break;
                    default:
                        break;
                }
            }
            // 开锁
            else
            {
                // With the default requirement of 0, this branch runs for any non-negative VIP
                // level.
                m_Btn_DrawerSelf.image.color = Color.white;
                switch (value)
                {
                    case 1:
                        m_Icon_Lock_VIP1.SetActive(false);
                        break;
                    case 2:
                        m_Icon_Lock_VIP2.SetActive(false);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// 抽屉在未打开时的默认位置
    /// </summary>
    public Vector3 m_DefaultPos;

    #endregion

    #region 后续追加物体
    /// <summary>
    /// 这个抽屉里面包含的项
    /// </summary>
    public List<DrawerChild> m_DrawerChildList = new List<DrawerChild>();
    #endregion

    #region 抽屉管理方法

    private void Start()
    {
        // Captured before any unfolding can move the drawer, so this is the base position that
        // folding restores.
        m_DefaultPos = transform.localPosition;

        m_OnClickAction = WeChatUIManager.ShowPaymentPanel;

        this.m_Btn_DrawerSelf.onClick.AddListener(() =>
        {
            var vipLevel = MainManager.s_VIPData.VIPLevel;
            // The VIP level is read again on every click, so a higher level takes effect without
            // reassigning UnlockVIPLevel.
            if (vipLevel < UnlockVIPLevel)
            {
                m_OnClickAction?.Invoke();
            }
            else
            {
                this.IsUnfolded = !this.IsUnfolded;
            }
        });
    }

    #endregion
}
