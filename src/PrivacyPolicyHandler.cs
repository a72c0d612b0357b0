/*
 * Drives the first-run privacy policy panel. ShowPolicy downloads the policy text and opens the
 * panel, Agree moves on to the user agreement and closes this panel, and Disagree quits the
 * application.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 隐私政策处理组件，用于新手引导的初次使用声明页面，挂在Panel_PrivacyPolicy上
/// </summary>
public class PrivacyPolicyHandler : MonoBehaviour
{
    /// <summary>
    /// 条约内容文件URL
    /// </summary>
    private const string c_ContentURL = "https://files.example/apk/Clairaudience/Clairaudience_PrivacyPolicy.txt";

    /// <summary>
    /// 单件实例
    /// </summary>
    public static PrivacyPolicyHandler instance;

    public Text m_Text_PolicyContent;
    public GameObject m_Panel_Content;
    public Button m_Btn_OpenPanel;
    public Button m_Btn_Agree;
    public Button m_Btn_Disagree;
    public ScrollRect m_ScrollRect_Content;
    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Agreeing chains to the user agreement, which is shown before this panel closes.
        m_Btn_Agree.onClick.AddListener(() =>
        {
            UserAgreementHandler.ShowAgreement();
            ClosePolicy();
        });
        m_Btn_Disagree.onClick.AddListener(BtnEvent_Disagree);
    }

    public static void ShowPolicy()
    {
        // Scrolls back to the top so that reopening the panel starts at the beginning of the text.
        instance.m_ScrollRect_Content.verticalNormalizedPosition = 1;
        NoticeManager.Show("加载中...", NoticeType.Type_2);
        // The panel opens and the loading notice closes only once the download callback delivers
        // the text.
        DataManager.DownloadFileString(c_ContentURL, (str) =>
        {
            instance.m_Text_PolicyContent.text = str;
            instance.m_Panel_Content.SetActive(true);
            NoticeManager.Close();
        });
    }

    public static void ClosePolicy()
    {
        instance.m_Panel_Content.SetActive(false);
    }

    /// <summary>
    /// 不同意
    /// </summary>
    private void BtnEvent_Disagree()
    {
        Application.Quit();
    }
}
