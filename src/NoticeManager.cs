/*
 * Shows one of four notice panels by type: Type_1 with one confirm button, Type_2 with text only,
 * Type_3 with confirm and cancel, and Type_4, which closes itself after a countdown. Each Show
 * rewires the button listeners, so only the actions from the latest call stay attached; Close
 * hides the first three panels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class NoticeManager : MonoBehaviour
{
    public static NoticeManager instance = null;

    public GameObject m_Panel_Type1;
    public GameObject m_Panel_Type2;
    public GameObject m_Panel_Type3;
    public GameObject m_Panel_Type4;

    public Text m_Text_Notice_Type1;
    public Text m_Text_Notice_Type2;
    public Text m_Text_Notice_Type3;
    public Text m_Text_Notice_Type4;
    public Text m_Text_CountDown_Type4;

    public Text m_Text_OneBtn;
    public Text m_Text_BtnConfirm;
    public Text m_Text_BtnCancel;

    public Button m_Btn_Confirm_OneBtn;
    public Button m_Btn_Confirm_TwoBtn;
    public Button m_Btn_Cancel_TwoBtn;

    private void Awake() {
        instance = this;
    }

    /// <summary>
    /// 一般提示
    /// </summary>
    /// <param name="_content">提示内容</param>
    /// <param name="_type">提示类型</param>
    /// <param name="_action1">确定按钮行为</param>
    /// <param name="_action2">取消按钮行为</param>
    /// <param name="_countDown">倒计时时间(单位：秒)</param>
    /// <param name="_btnText1">第一个按钮文本</param>
    /// <param name="_btnText2">第二个按钮文本</param>
    public static void Show(string _content, NoticeType _type, UnityAction _action1 = null, UnityAction _action2 = null, int _countDown = 0, string _btnText1 = "确定", string _btnText2 = "取消") {
        switch (_type) {
            case NoticeType.Type_1:
                instance.m_Text_Notice_Type1.text = _content;
                instance.m_Text_OneBtn.text = _btnText1;
                instance.m_Panel_Type1.SetActive(true);

                // Listeners are cleared first so repeated Show calls don't stack actions; the
                // caller's action runs before the panel closes.
                instance.m_Btn_Confirm_OneBtn.onClick.RemoveAllListeners();

                instance.m_Btn_Confirm_OneBtn.onClick.AddListener(() => {
                    if (_action1 != null) {
                        _action1.Invoke();
                    }

                    Close();
                });

                break;

            // Type_2 has no button, so it stays open until Close is called, as LoginManager does
            // when a reply is handled.
            case NoticeType.Type_2:
                instance.m_Text_Notice_Type2.text = _content;
                instance.m_Panel_Type2.SetActive(true);
                break;

            case NoticeType.Type_3:
                instance.m_Text_Notice_Type3.text = _content;
                instance.m_Text_BtnConfirm.text = _btnText1;
                instance.m_Text_BtnCancel.text = _btnText2;
                instance.m_Panel_Type3.SetActive(true);

                instance.m_Btn_Confirm_TwoBtn.onClick.RemoveAllListeners();
                instance.m_Btn_Cancel_TwoBtn.onClick.RemoveAllListeners();

                // Close is appended to both delegates, so either button runs the caller's action
                // and then closes; with a null action, += leaves just Close.
                _action1 += Close;
                _action2 += Close;

                instance.m_Btn_Confirm_TwoBtn.onClick.AddListener(_action1);
                instance.m_Btn_Cancel_TwoBtn.onClick.AddListener(_action2);

                break;

            // 倒计时关闭
            case NoticeType.Type_4:
                instance.m_Text_Notice_Type4.text = _content;
                instance.m_Panel_Type4.gameObject.SetActive(true);

                // Type_4 ignores the button texts; _action1 runs when the countdown ends and
                // _action2 is unused.
                instance.StartCountDown(_countDown, _action1);
                break;
        }
    }

    // Close all
    public static void Close() {
        // Type_4's panel is left alone here; it hides only when its countdown ends.
        instance.m_Panel_Type1.SetActive(false);
        instance.m_Panel_Type2.SetActive(false);
        instance.m_Panel_Type3.SetActive(false);
    }

    // 启动倒计时
    private void StartCountDown(int _countDown, UnityAction _action) {
        m_Text_CountDown_Type4.text = _countDown.ToString();
        // A new countdown replaces one still running.
        StopAllCoroutines();
        StartCoroutine(IStartCountDown(_countDown, _action));
    }

    // 倒计时
    private IEnumerator IStartCountDown(int _countDown, UnityAction _action) {
        // Each second lowers the shown number until it would go below 1. Example with 3: shows 3,
        // then 2, then 1, and one second later hides the panel and runs the action, so it is up
        // for 3 seconds. A value of 0 or less acts like 1: one second, then close.
        while (true) {
            yield return new WaitForSeconds(1);

            // 倒计时未到时
            if (_countDown > 1) {
                _countDown--;
            }
            // 倒计时结束
            else {
                instance.m_Panel_Type4.gameObject.SetActive(false);

                _action?.Invoke();

                yield break;
            }

            m_Text_CountDown_Type4.text = _countDown.ToString();
        }
    }
}
