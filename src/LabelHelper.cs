/*
 * Makes a navigation button select a label. On click it shows a notice when no page is related;
 * otherwise it sets UIManager's current label from m_ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class LabelHelper : MonoBehaviour
{
    public bool m_HasRelatedPage; // 导航按键是否关联资料页面

    public int m_ID; // 绑定标签ID
    public GameObject m_SelectMark; // 选择标记
    public Button m_Btn_Label; // 标签本体

    public GameObject m_MyRelatedPage; // 该按键关联的资料页面

    //////////////////////////////////////////////////////////////////

    #region Unity回调
    void Start()
    {
        m_Btn_Label.onClick.AddListener(() =>
        {
            if (!m_HasRelatedPage)
            {
                NoticeManager.Show("内容升级中", NoticeType.Type_1, null, null, 0, "确定", "取消");
            }
            else
            {
                // The enum cast does not check range, so m_ID must match a LabelType value.
                UIManager.instance.CurSelectedLabel = (LabelType)m_ID;
            }
        });
    }
    #endregion
}
