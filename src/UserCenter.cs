/*
 * Keeps the user's learning statistics and VIP badge in the user-center panel. s_LearningDataList
 * holds per-day records and s_CurLearningData is the one being counted. One coroutine adds a
 * second each second to the listen, sing or exam total whose flag is set. The other raises LDT at
 * a caller-given interval, refreshes the labels and uploads the record through LoginManager. The
 * static members reach the panel through instance, so Start must have run and s_CurLearningData
 * must be assigned before timers or counters touch it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserCenter : MonoBehaviour
{
    /// <summary>
    /// Set in Start; every static method below that changes UI dereferences it.
    /// </summary>
    public static UserCenter instance;
    public static List<LearningData> s_LearningDataList = new List<LearningData>();
    public static LearningData s_CurLearningData;

    #region Private Field
    /// <summary>
    /// StartLearningCounter sets at most one of these, and ILearningTimer reads them once per
    /// second.
    /// </summary>
    private bool m_IsLearningListen;
    private bool m_IsLearningSing;
    private bool m_IsLearningExam;
    /// <summary>
    /// Kept so that restarting a timer stops the running coroutine instead of leaving two loops
    /// running.
    /// </summary>
    private Coroutine m_Coroutine_UpdateTimer;
    private Coroutine m_Coroutine_LearningTimer;
    #endregion

    #region Public Field
    public GameObject m_ContainerRoot;
    public Text m_Text_Account;
    public Text m_Text_LearnedTimeToday;
    public Text m_Text_LearnedCount;
    public Text m_Text_SignInCount;
    public TaskHelper m_TaskListen;
    public TaskHelper m_TaskSing;
    public TaskHelper m_TaskExam;
    public Calendar m_Calendar;
    public Button m_UpdateVIP;
    public Button m_Btn_VIP_Silver;
    public Button m_Btn_VIP_Golden;
    public Text m_Text_VIP_ExpireDate;
    #endregion

    private void Start()
    {
        instance = this;
        // All three buttons open the same panel; ShowPaymentPanel decides which tier can be
        // bought.
        m_UpdateVIP.onClick.AddListener(WeChatUIManager.ShowPaymentPanel);
        m_Btn_VIP_Silver.onClick.AddListener(WeChatUIManager.ShowPaymentPanel);
        m_Btn_VIP_Golden.onClick.AddListener(WeChatUIManager.ShowPaymentPanel);
    }

    public void BtnEvent_Close()
    {
        m_ContainerRoot.SetActive(false);
    }

    /// <summary>
    /// An expiry earlier than now counts as no VIP whatever the stored level is, and the level is
    /// set to 0 in the shared MainManager.s_VIPData so later checks see that too. Levels 1 and 2
    /// show their badge and the expiry as unpadded year, month and day; any other level falls back
    /// to the upgrade button.
    /// </summary>
    public static void UpdateUserVIPState()
    {
        if (MainManager.s_VIPData.ExpireDate < System.DateTime.Now)
        {
            instance.m_UpdateVIP.gameObject.SetActive(true);
            instance.m_Btn_VIP_Silver.gameObject.SetActive(false);
            instance.m_Btn_VIP_Golden.gameObject.SetActive(false);
            instance.m_Text_VIP_ExpireDate.gameObject.SetActive(false);
            MainManager.s_VIPData.VIPLevel = 0;
            return;
        }

        switch (MainManager.s_VIPData.VIPLevel)
        {
            case 0:
                instance.m_UpdateVIP.gameObject.SetActive(true);
                instance.m_Btn_VIP_Silver.gameObject.SetActive(false);
                instance.m_Btn_VIP_Golden.gameObject.SetActive(false);
                instance.m_Text_VIP_ExpireDate.gameObject.SetActive(false);
                break;
            case 1:
                instance.m_UpdateVIP.gameObject.SetActive(false);
                instance.m_Btn_VIP_Silver.gameObject.SetActive(true);
                instance.m_Btn_VIP_Golden.gameObject.SetActive(false);
                // C# scopes these locals to the whole switch block, so case 2 assigns the ones
                // declared here.
                string strDateYear = MainManager.s_VIPData.ExpireDate.Year.ToString();
                string strDateMonth = MainManager.s_VIPData.ExpireDate.Month.ToString();
                string strDateDay = MainManager.s_VIPData.ExpireDate.Day.ToString();
                instance.m_Text_VIP_ExpireDate.gameObject.SetActive(true);
                instance.m_Text_VIP_ExpireDate.text = "至 " + strDateYear + "年" + strDateMonth + "月" + strDateDay + "日";
                break;
            case 2:
                instance.m_UpdateVIP.gameObject.SetActive(false);
                instance.m_Btn_VIP_Silver.gameObject.SetActive(false);
                instance.m_Btn_VIP_Golden.gameObject.SetActive(true);
                strDateYear = MainManager.s_VIPData.ExpireDate.Year.ToString();
                strDateMonth = MainManager.s_VIPData.ExpireDate.Month.ToString();
                strDateDay = MainManager.s_VIPData.ExpireDate.Day.ToString();
                instance.m_Text_VIP_ExpireDate.gameObject.SetActive(true);
                instance.m_Text_VIP_ExpireDate.text = "至 " + strDateYear + "年" + strDateMonth + "月" + strDateDay + "日";
                break;
            default:
                instance.m_UpdateVIP.gameObject.SetActive(true);
                instance.m_Btn_VIP_Silver.gameObject.SetActive(false);
                instance.m_Btn_VIP_Golden.gameObject.SetActive(false);
                instance.m_Text_VIP_ExpireDate.gameObject.SetActive(false);
                break;
        }
    }
    #region 广播学习时长

    public void StartUpdateTimer(float _updateInterval)
    {
        if (m_Coroutine_UpdateTimer != null)
        {
            StopCoroutine(m_Coroutine_UpdateTimer);
        }
        m_Coroutine_UpdateTimer = StartCoroutine(IUpdateTimer(_updateInterval));
    }

    /// <summary>
    /// Each pass writes the account name and the number of stored day records, waits, then raises
    /// LDT and uploads the current record. The name is read again after the wait, so the upload
    /// uses whatever the input field holds then. Example: with an interval of 60, LDT rises by 1
    /// and one request goes out every 60 seconds.
    /// </summary>
    private IEnumerator IUpdateTimer(float _updateInterval)
    {
        while (true)
        {
            m_Text_Account.text = UIManager.instance.m_InputField_PC_UserName.text;
            m_Text_SignInCount.text = s_LearningDataList.Count.ToString();
            yield return new WaitForSeconds(_updateInterval);
            string curUserAccountName = UIManager.instance.m_InputField_PC_UserName.text;
            UpdateUIData();
            LoginManager.SendUpdateAccountDataRequest(curUserAccountName, s_CurLearningData);
        }
    }

    /// <summary>
    /// LDT grows by one per update tick, not per second; the per-section totals come from
    /// ILearningTimer instead.
    /// </summary>
    private void UpdateUIData()
    {
        s_CurLearningData.LDT += 1;
        m_Text_LearnedTimeToday.text = s_CurLearningData.LDT.ToString();
        UpdateUIState(s_CurLearningData);
    }

    /// <summary>
    /// Null input shows zeros everywhere. Section totals are kept in seconds and use unsigned
    /// integer division by 60, so 659 seconds shows 10 minutes and marks the task finished, while
    /// 599 shows 9.
    /// </summary>
    public void UpdateUIState(LearningData _learningData)
    {
        var learnedTimeToday = 0u;
        var learnedCount = 0u;
        var learnedTimeToday_Listen = 0u;
        var learnedTimeToday_Sing = 0u;
        var learnedTimeToday_Exam = 0u;
        if (_learningData != null)
        {
            learnedTimeToday = _learningData.LDT;
            learnedCount = _learningData.LCT;
            learnedTimeToday_Listen = _learningData.LDL / 60;
            learnedTimeToday_Sing = _learningData.LDS / 60;
            learnedTimeToday_Exam = _learningData.LDE / 60;
        }
        m_Text_LearnedTimeToday.text = learnedTimeToday.ToString();
        m_Text_LearnedCount.text = learnedCount.ToString();
        m_TaskListen.SetLearnedTime((int)learnedTimeToday_Listen);
        m_TaskSing.SetLearnedTime((int)learnedTimeToday_Sing);
        m_TaskExam.SetLearnedTime((int)learnedTimeToday_Exam);
    }

    #endregion

    #region 学习时长计时器

    public void StartLearningTimer()
    {
        if (m_Coroutine_LearningTimer != null)
        {
            StopCoroutine(m_Coroutine_LearningTimer);
        }
        m_Coroutine_LearningTimer = StartCoroutine(ILearningTimer());
    }

    /// <summary>
    /// The wait comes first, so a second is credited only after it has passed; with every flag
    /// false the loop keeps running but adds nothing.
    /// </summary>
    private IEnumerator ILearningTimer()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            if (m_IsLearningListen)
            {
                s_CurLearningData.LDL += 1;
            }
            if (m_IsLearningSing)
            {
                s_CurLearningData.LDS += 1;
            }
            if (m_IsLearningExam)
            {
                s_CurLearningData.LDE += 1;
            }
        }
    }

    #endregion

    #region 已学习次数的计数器
    /// <summary>
    /// Updates the count label directly rather than through UpdateUIState.
    /// </summary>
    public static void AddLearnedCount()
    {
        s_CurLearningData.LCT += 1;
        instance.m_Text_LearnedCount.text = s_CurLearningData.LCT.ToString();
    }

    #endregion

    #region 学习时长的计数器
    /// <summary>
    /// Every call counts one more learning session before the flags are chosen.
    /// </summary>
    public static void StartLearningCounter()
    {
        AddLearnedCount();
        switch (UIManager.instance.CurSelectedLabel)
        {
            case LabelType.Listen:
                instance.m_IsLearningListen = true;
                instance.m_IsLearningSing = false;
                instance.m_IsLearningExam = false;
                break;
            case LabelType.Sing:
                instance.m_IsLearningListen = false;
                instance.m_IsLearningSing = true;
                instance.m_IsLearningExam = false;
                break;
            case LabelType.Examination:
                instance.m_IsLearningListen = false;
                instance.m_IsLearningSing = false;
                instance.m_IsLearningExam = true;
                break;
            default:
                break;
        }
    }

    public static void StopLearningCounter()
    {
        instance.m_IsLearningListen = false;
        instance.m_IsLearningSing = false;
        instance.m_IsLearningExam = false;
    }

    #endregion

    /// <summary>
    /// Matches year, month and day only, so a record stamped at any time of that day is found;
    /// returns the first match in list order, or null when there is none.
    /// </summary>
    public static LearningData GetLearningDataByDate(DateTime _date)
    {
        for (int i = 0; i < s_LearningDataList.Count; i++)
        {
            if (s_LearningDataList[i].Date.Year.Equals(_date.Year))
            {
                if (s_LearningDataList[i].Date.Month.Equals(_date.Month))
                {
                    if (s_LearningDataList[i].Date.Day.Equals(_date.Day))
                    {
                        return s_LearningDataList[i];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Compares the full DateTime, time of day included, and replaces every matching entry; a
    /// record whose date is not already listed is not added.
    /// </summary>
    public static void UpdateLearningData(LearningData _learningData)
    {
        for (int i = 0; i < s_LearningDataList.Count; i++)
        {
            if (s_LearningDataList[i].Date.Equals(_learningData.Date))
            {
                s_LearningDataList[i] = _learningData;
            }
        }
    }
}
