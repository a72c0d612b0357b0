/*
 * Backs one folder button in a teaching list. The UnlockVIPLevel setter compares the level with
 * the user's VIP level at that moment. When the folder is locked, it tints the button gray and
 * shows the lock icon for level 1 or 2; otherwise the button is white and the icon hidden. A click
 * checks the level again: a locked folder opens the payment panel. An open folder builds its child
 * entries from m_TeachingDataList, titles the sub page with FolderName, scrolls to the top and
 * opens the page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FolderHelper : MonoBehaviour
{
    public List<TeachingData> m_TeachingDataList = new List<TeachingData>();

    private string _folderName;
    private int _unlockVipLevel;
    private UnityEngine.Events.UnityAction m_OnClickAction;

    public int m_ID; // 专辑绑定类型：教学、练习、考试

    public string m_SubID; // 绑定的专辑内容ID，通常是文件夹按钮不直接绑定专辑名称，此为分类ID参数

    public Text m_Text_FolderName;
    public Button m_Btn_Folder;

    public GameObject m_Icon_Lock_VIP1; // VIP1锁图片
    public GameObject m_Icon_Lock_VIP2; // VIP2锁图片

    //////////////////////////////////////////////////////////////////
    #region 属性

    public string FolderName
    {
        get { return _folderName; }
        set
        {
            _folderName = value;
            m_Text_FolderName.text = value;
        }
    }

    public int UnlockVIPLevel
    {
        get { return _unlockVipLevel; }
        set
        {
            _unlockVipLevel = value;

            // The look is fixed when the level is set and is not repainted after a VIP change
            // until the property is set again. Levels other than 1 and 2 change only the color.
            if (MainManager.s_VIPData.VIPLevel < value)
            {
                m_Btn_Folder.image.color = Color.gray;

                switch (value)
                {
                    case 1: m_Icon_Lock_VIP1.SetActive(true); break;
                    case 2: m_Icon_Lock_VIP2.SetActive(true); break;
                }
            }
            else
            {
                m_Btn_Folder.image.color = Color.white;

                switch (value)
                {
                    case 1: m_Icon_Lock_VIP1.SetActive(false); break;
                    case 2: m_Icon_Lock_VIP2.SetActive(false); break;
                }
            }
        }
    }
    #endregion
    //////////////////////////////////////////////////////////////////

    #region Unity回调
    void Start()
    {
        // Assigned in Start together with the click listener, so a click always finds the action
        // set.
        m_OnClickAction = new UnityEngine.Events.UnityAction(WeChatUIManager.ShowPaymentPanel);

        m_Btn_Folder.onClick.AddListener(BtnEvent_Click);
    }
    #endregion

    //////////////////////////////////////////////////////////////////

    #region 按键触发
    private void BtnEvent_Click() // 点击文件夹，打开子页面
    {
        if (MainManager.s_VIPData.VIPLevel < UnlockVIPLevel) m_OnClickAction?.Invoke();

        else
        {
            // Always created with LabelType.Teaching, whatever m_ID holds.
            FolderManager.CreateFolderChild(LabelType.Teaching, this, m_TeachingDataList);
            UIManager.instance.m_Text_Title_FolderSub.text = FolderName;
            UIManager.instance.m_Text_SubTitle_FolderSub.text = "";
            // A value of 1 scrolls the sub list back to its top.
            FolderManager.instance.m_FolderSubParent.verticalNormalizedPosition = 1;

            UIManager.OpenPage(UIManager.instance.m_PC_Page_FolderSub);
        }
    }
    #endregion
}
