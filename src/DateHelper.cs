/*
 * Each instance is one calendar cell. Its properties store the date, selection and sign-in state
 * and switch the matching mark objects in the same setter. Calendar sets these properties while
 * drawing a month. A click on a cell with a day number makes this cell the calendar's current
 * selection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DateHelper : MonoBehaviour {
    /// <summary>
    /// 该帮助类的日期
    /// </summary>
    private DateTime _myDate;
    /// <summary>
    /// 是否为选中状态
    /// </summary>
    private bool _isSelected;
    /// <summary>
    /// 是否签到
    /// </summary>
    private bool _isSignIn;
    /// <summary>
    /// 日期文本
    /// </summary>
    public Text m_Text_Date;
    /// <summary>
    /// 今日标记
    /// </summary>
    public GameObject m_TodayMark;
    /// <summary>
    /// 选中标记
    /// </summary>
    public GameObject m_SelectedMark;
    /// <summary>
    /// 签到标记  
    /// </summary>
    public GameObject m_SignInMark;
    /// <summary>
    /// 指向父级
    /// </summary>
    public Calendar m_MyCalendar;

    public DateTime MyDate {
        get {
            return _myDate;
        }

        // Setting a date always rewrites the day text, so every assignment also refreshes the
        // today mark and text colour.
        set {
            _myDate = value;
            //获取该日期的天数，显示
            m_Text_Date.text = value.Day.ToString();

            if (value.Year == DateTime.Now.Year)
                if (value.Month == DateTime.Now.Month)
                    if (value.Day == DateTime.Now.Day) {
                        //当日时间隔离
                        m_TodayMark.SetActive(true);
                        // White text on today's mark. The return skips the reset below.
                        m_Text_Date.color = Color.white;
                        return;
                    }

            //通过隔离处理
            m_TodayMark.SetActive(false);
            // Any other date hides the today mark and uses black text.
            m_Text_Date.color = Color.black;
        }
    }

    public bool IsSelected {
        get {
            return _isSelected;
        }

        // The stored flag and the selection mark's visibility are always set together.
        set {
            _isSelected = value;
            m_SelectedMark.SetActive(value);
        }
    }

    public bool IsSignIn {
        get {
            return _isSignIn;
        }

        set {
            _isSignIn = value;
            m_SignInMark.SetActive(value);
        }
    }

    /// <summary>
    /// 选择日期
    /// </summary>
    public void TriggerEvent_OnClick() {
        // Empty text means Calendar left this cell outside the shown month, so the click is
        // ignored.
        if (!string.IsNullOrEmpty(m_Text_Date.text)) {
            // The selection must be stored before TriggerEvent_SelectDate runs, because that
            // method reads it.
            m_MyCalendar.m_CurSelectedHelper = this;
            m_MyCalendar.TriggerEvent_SelectDate();
        }
    }
}
