/*
 * Drives a month-view calendar made of 42 DateHelper cells laid out in a Sunday-first grid.
 * InitDates must run first: it builds the cells, shows the current month and simulates a click on
 * today. UpdateCalendarDate blanks every cell, then numbers the cells that fall in the shown month
 * and sets each cell's sign-in mark from UserCenter.s_LearningDataList. The month buttons move
 * m_CurDate and redraw. A cell click stores the cell in m_CurSelectedHelper before
 * TriggerEvent_SelectDate highlights it and passes that day's learning data to UserCenter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Calendar : MonoBehaviour {
    /// <summary>
    /// 标题中的年月文本
    /// </summary>
    public Text m_Text_Title;
    /// <summary>
    /// 年
    /// </summary>
    public Text m_Text_Year;
    /// <summary>
    /// 月
    /// </summary>
    public Text m_Text_Month;
    /// <summary>
    /// 任务日期框中的标题
    /// </summary>
    public Text m_Text_TaskDateTitle;
    /// <summary>
    /// 当前日期
    /// </summary>
    public DateTime m_CurDate;
    /// <summary>
    /// 日期容器
    /// </summary>
    public GameObject m_DatesContainer;
    /// <summary>
    /// 单个日期帮助类预设
    /// </summary>
    public DateHelper m_DateHelperPrefab;
    /// <summary>
    /// 单个日期帮助类列表
    /// </summary>
    public List<DateHelper> m_DateHelperList = new List<DateHelper>();
    /// <summary>
    /// 当前选中的日期帮助类
    /// </summary>
    public DateHelper m_CurSelectedHelper;

    /// <summary>
    /// 生成日期列表
    /// </summary>
    public void InitDates() {
        // 6 weeks × 7 days = 42 cells, enough for any month whatever weekday it starts on. They are
        // created on the first call only; the dates, marks and today's selection are set on every call.
        for (int _index = m_DateHelperList.Count; _index < 42; _index++) {
            //一个日期42格，得引用42个子物体
            var _instance = Instantiate(m_DateHelperPrefab);
            // Instantiate adds "(Clone)" to the name, so each cell is renamed with its grid index,
            // for example "_7" for the eighth cell.
            _instance.name = _instance.name.Replace("(Clone)", "_" + _index);
            _instance.transform.SetParent(m_DatesContainer.transform);
            // SetParent keeps the world transform by default, which can change the local scale, so
            // the scale is reset to match the prefab.
            _instance.transform.localScale = Vector3.one;
            //初始化
            _instance.m_MyCalendar = this;
            // The list order is the grid order, and UpdateCalendarDate treats each list index as a
            // weekday column within a week row.
            m_DateHelperList.Add(_instance);
        }

        //现在
        m_CurDate = DateTime.Today;
        m_Text_Year.text = m_CurDate.Year.ToString();
        m_Text_Month.text = m_CurDate.Month.ToString();
        UpdateCalendarDate(m_CurDate, UserCenter.s_LearningDataList);

        //todaydate标记
        foreach (var _helper in m_DateHelperList) {
            // The year, month and day are compared, not the whole DateTime, so the time of day is
            // ignored.
            if (_helper.MyDate.Year == DateTime.Now.Year)
                if (_helper.MyDate.Month == DateTime.Now.Month)
                    if (_helper.MyDate.Day == DateTime.Now.Day)
                        //初始化时，模拟选中当天。
                        _helper.TriggerEvent_OnClick();
        }
    }

    /// <summary>
    /// 更新日期，显示用
    /// </summary>
    /// <param name="_dateTime"></param>
    private void UpdateCalendarDate(DateTime _dateTime, List<LearningData> _dataList) {
        //该月第一天
        DateTime _theFirstDay = new DateTime(_dateTime.Year, _dateTime.Month, 1);
        //该月第一天是星期几
        var _theFirstDayOfWeek = _theFirstDay.DayOfWeek;
        // Counts the days of the month already placed, and advances only when a cell gets a date.
        int _day = 1;

        //先初始化一遍显示
        foreach (var _helper in m_DateHelperList) {
            // Cells left blank here are outside the shown month, and DateHelper ignores clicks on
            // cells with empty text.
            _helper.m_Text_Date.text = "";
            _helper.IsSignIn = false;
        }

        // DayOfWeek runs from Sunday = 0 to Saturday = 6, so the first day lands in that column.
        // For a 30-day month starting on a Tuesday, cells 2 to 31 get days 1 to 30.
        for (int _index = (int)_theFirstDayOfWeek; _index < m_DateHelperList.Count; _index++) {
            //只显示该月所含的天数
            if (_day <= DateTime.DaysInMonth(_dateTime.Year, _dateTime.Month)) {
                // The MyDate setter also writes the day number and sets the today mark and text
                // colour.
                m_DateHelperList[_index].MyDate = new DateTime(_dateTime.Year, _dateTime.Month, _day);

                // If the list is null, no cell gets a sign-in mark.
                if (_dataList != null) {
                    foreach (var _learningData in _dataList) {
                        int _dataYear = _learningData.Date.Year;
                        int _dataMonth = _learningData.Date.Month;
                        int _dataDay = _learningData.Date.Day;
                        int _targetYear = _dateTime.Year;
                        int _targetMonth = _dateTime.Month;
                        int _targetDay = _day;

                        // A cell is marked when any record falls on its day. Several records on
                        // the same day give the same result.
                        if (_dataYear == _targetYear && _dataMonth == _targetMonth && _dataDay == _targetDay)
                            m_DateHelperList[_index].IsSignIn = true;
                    }
                }

                _day++;
            }
        }
    }

    /// <summary>
    /// 上一月
    /// </summary>
    public void BtnEvent_PreviousMonth() {
        // AddMonths keeps the day where it can and otherwise clamps it, so 31 March becomes 28 or
        // 29 February. Only the year and month are used for drawing.
        m_CurDate = m_CurDate.AddMonths(-1);
        m_Text_Year.text = m_CurDate.Year.ToString();
        m_Text_Month.text = m_CurDate.Month.ToString();
        UpdateCalendarDate(m_CurDate, UserCenter.s_LearningDataList);

        // The cells now hold other dates, so any earlier highlight is cleared.
        foreach (var _helper in m_DateHelperList) {
            _helper.IsSelected = false;
        }
    }

    /// <summary>
    /// 下一月
    /// </summary>
    public void BtnEvent_NextMonth() {
        m_CurDate = m_CurDate.AddMonths(1);
        m_Text_Year.text = m_CurDate.Year.ToString();
        m_Text_Month.text = m_CurDate.Month.ToString();
        UpdateCalendarDate(m_CurDate, UserCenter.s_LearningDataList);

        foreach (var _helper in m_DateHelperList) {
            _helper.IsSelected = false;
        }
    }

    /// <summary>
    /// 选择日期
    /// </summary>
    public void TriggerEvent_SelectDate() {
        // Needs m_CurSelectedHelper to be set first, as DateHelper.TriggerEvent_OnClick does.
        int _year = m_CurSelectedHelper.MyDate.Year;
        int _month = m_CurSelectedHelper.MyDate.Month;
        int _day = m_CurSelectedHelper.MyDate.Day;

        m_Text_TaskDateTitle.text = _year + "年" + _month + "月" + _day + "日学习情况";

        foreach (var _helper in m_DateHelperList) {
            if (m_CurSelectedHelper.MyDate == _helper.MyDate) {
                _helper.IsSelected = true;
                // Looks up the learning record for the selected day and passes it to UserCenter to
                // refresh the task panel.
                LearningData _learningData = UserCenter.GetLearningDataByDate(new DateTime(_year, _month, _day));
                UserCenter.instance.UpdateUIState(_learningData);
            }
            else
                _helper.IsSelected = false;
        }
    }
}
