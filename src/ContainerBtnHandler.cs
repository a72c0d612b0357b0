/*
 * Drives a container button that can show a locked state. On first use it builds a small lock
 * image under its own RectTransform, finds its Button among its children, stores the payment panel
 * opener as its click action and starts unlocked. Setting IsLocked afterwards tints the button and
 * toggles the lock image, so Init must have run first. Start runs Init only when nothing has
 * called it already.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ContainerBtnHandler : MonoBehaviour
{
    #region 属性 / 成员

    [SerializeField]
    private string m_CategoryName;
    /// <summary>
    /// 里面商品属于的分类
    /// </summary>
    public string CategoryName
    {
        get { return m_CategoryName; }
        set { m_CategoryName = value; }
    }

    /// <summary>
    /// Only written through IsLocked, whose setter also updates the visuals.
    /// </summary>
    private bool m_IsLocked;

    /// <summary>
    /// 是否上锁
    /// </summary>
    public bool IsLocked
    {
        get { return m_IsLocked; }
        set
        {
            // Needs m_MyBtn and m_Icon_Lock, which Init fills, so setting this before Init fails
            // on the empty references. Locked gives a gray tint with the icon visible; unlocked
            // gives a white tint with the icon hidden.
            m_IsLocked = value;
            if (m_IsLocked)
                m_MyBtn.image.color = Color.gray;
            else
                m_MyBtn.image.color = Color.white;

            m_Icon_Lock.SetActive(m_IsLocked);
        }
    }

    private int m_VIPLevelReq;

    /// <summary>
    /// 解锁里面已开通的VIP等级要求
    /// </summary>
    public int VIPLevelReq
    {
        get { return m_VIPLevelReq; }
        set { m_VIPLevelReq = value; }
    }

    #endregion

    #region 组件

    /// <summary>
    /// 按钮组件
    /// </summary>
    private Button m_MyBtn;
    /// <summary>
    /// 未开锁状态 - 左上角的小锁图标
    /// </summary>
    [SerializeField]
    private GameObject m_Icon_Lock;

    #endregion

    #region 成员方法

    /// <summary>
    /// 绑定的点击事件
    /// </summary>
    UnityAction OnClickAction;

    #endregion

    #region 管理方法

    public void Init()
    {
        m_IsInitialized = true;
        CreateLockIcon(); // 动态添加未开锁状态下的图标
        m_MyBtn = GetComponentInChildren<Button>(true);
        OnClickAction = WeChatUIManager.ShowPaymentPanel; // 未开锁状态下点击打开支付面板
        // Must follow the two lines above, because the IsLocked setter uses both the icon and the
        // button they set up.
        IsLocked = false; // 默认开锁状态，方便操作
    }

    private void CreateLockIcon()
    {
        // Replaces whatever object was assigned to m_Icon_Lock in the Inspector with a new one.
        m_Icon_Lock = new GameObject("Icon_Lock");
        var _img = m_Icon_Lock.AddComponent<Image>();
        _img.sprite = Resources.Load<Sprite>("UI/WeChatPay/icon_Lock");
        _img.SetNativeSize();

        var _parent = GetComponent<RectTransform>();

        m_Icon_Lock.transform.SetParent(_parent);
        var _myRect = m_Icon_Lock.GetComponent<RectTransform>();
        // Anchor and pivot (1,0) put the icon's lower-right corner on the parent's lower-right
        // corner. With zero offset and 0.35 scale, a 100-pixel native sprite shows 35 pixels wide.
        _myRect.anchorMin = Vector2.right;
        _myRect.anchorMax = Vector2.right;
        _myRect.pivot = Vector2.right;
        _myRect.anchoredPosition3D = Vector3.zero;
        _myRect.localScale = 0.35f * Vector3.one;
    }

    #endregion

    /// <summary>
    /// Set by Init so that Start does not build a second lock icon when Init was already called
    /// from outside.
    /// </summary>
    bool m_IsInitialized = false;

    void Start()
    {
        if (!m_IsInitialized)
            Init();
    }
}
