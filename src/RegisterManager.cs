/*
 * Drives one panel used both to register an account and to change a password, with s_OperationType
 * choosing the mode when the panel is opened. Input-field events update three flags for phone,
 * password and code, and submit is enabled only when all three are true. Phone checks go to the
 * server through LoginManager, and the reply comes back to GetCheckPhoneExistResult through the
 * static instance set in Awake. Every request opens a connection first and sends its
 * DES-encrypted, hex-encoded fields from the connect callback. Closing the panel clears every
 * field, flag and running countdown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RegisterManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so that the static GetCheckPhoneExistResult can reach this panel's fields; it
    /// holds the most recently awakened object.
    /// </summary>
    public static RegisterManager instance;


    [Header("Register UI elements")]
    public GameObject m_Panel_RegisterRoot;
    public Text m_Text_Title;
    public Text m_Text_SubmitBtn;
    public InputField m_IF_Register_Phone;
    public Text m_Text_Register_VerifyResult;
    public InputField m_IF_Register_Password;
    public Text m_Text_Register_PasswordVerifyResult;
    public InputField m_IF_Register_PasswordRepeat;
    public Text m_Text_Register_PasswordRepeatVerifyResult;
    public InputField m_IF_Register_VerifyCode; 
    public Button m_Btn_Register_VerifyCode;
    public Button m_Btn_Register_Register;
    public Button m_Btn_Register_Close;

    private Coroutine m_VerifyCodeCountdownCoroutine;   //验证码倒计时协程

    /// <summary>
    /// True once a server reply for the current phone text has arrived. Any edit of the phone field
    /// clears it, and while it is true StartVerifyPhoneNumber sends nothing.
    /// </summary>
    private bool m_HasVerifiedPhone = false;
    /// <summary>
    /// These three flags are read by CheckSubmitBtnValid, and ResetRegisterPanel clears them all.
    /// </summary>
    private bool m_IFVerify_Phone = false;
    private bool m_IFVerify_Password = false;
    private bool m_IFVerify_Code = false;

    /// <summary>
    /// Set by the two open-panel handlers and read both when building the submit request and when
    /// interpreting the phone-existence reply, so it must be set before either happens.
    /// </summary>
    public static OperationType s_OperationType;

    private void Awake()
    {
        instance = this;
    }


   /// <summary>
   /// 按下获取验证码按钮
   /// </summary>
    public void BtnEvent_Register_GetVerifyCode()
    {
        // The 60-second lock starts before connecting and does not depend on whether the send
        // happens; null means nothing extra runs when it ends.
        VerifyCodeBtnCountdown(m_Btn_Register_VerifyCode, 60, null);

        IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Parse(LoginManager.c_IPAddress), LoginManager.c_Port);
        // The message is built and sent only inside the callback passed to StartConnectServer,
        // which is where LoginManager.s_MySocket is used.
        LoginManager.StartConnectServer(1, ipEndPoint, () =>
        {
            // The number is DES-encrypted with the shared key and sent as the hex string that
            // DESEncrypt returns, UTF-8 encoded.
            string encryptPhoneNumber = SecurityManager.DESEncrypt(m_IF_Register_Phone.text, SecurityManager.c_Pss);
            string msg = MsgData.RequestMsg_GetVerifyCode(encryptPhoneNumber);
            LoginManager.s_MySocket.Send(Encoding.UTF8.GetBytes(msg));
        });
    }

    /// <summary>
    /// 按下完成按钮
    /// </summary>
    public void BtnEvent_Register_Submit()
    {
        NoticeManager.Show("提交信息...", NoticeType.Type_2);

        IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Parse(LoginManager.c_IPAddress), LoginManager.c_Port);
        LoginManager.StartConnectServer(1, ipEndPoint, () =>
        {
            string encryptPhoneNumber = SecurityManager.DESEncrypt(m_IF_Register_Phone.text, SecurityManager.c_Pss);
            // The repeat field is sent as the password; submit is only enabled once
            // CheckPasswordValid has found it equal to the first field.
            string encryptPassword = SecurityManager.DESEncrypt(m_IF_Register_PasswordRepeat.text, SecurityManager.c_Pss);
            string encryptVerifyCode = SecurityManager.DESEncrypt(m_IF_Register_VerifyCode.text, SecurityManager.c_Pss);
            string encryptDeviceID = SecurityManager.DESEncrypt(SystemInfo.deviceUniqueIdentifier, SecurityManager.c_Pss);

            // Register also sends the encrypted device identifier, while ChangePassword sends only
            // phone, password and code. Any other value sends nothing but still starts receiving.
            switch (s_OperationType)
            {
                case OperationType.Register:
                    string msg = MsgData.RequestMsg_Register(encryptPhoneNumber, encryptPassword, encryptVerifyCode, encryptDeviceID);
                    LoginManager.s_MySocket.Send(Encoding.UTF8.GetBytes(msg));
                    break;
                case OperationType.ChangePassword:
                    msg = MsgData.RequestMsg_ChangePassword(encryptPhoneNumber, encryptPassword, encryptVerifyCode);
                    LoginManager.s_MySocket.Send(Encoding.UTF8.GetBytes(msg));
                    break;
            }
            // Receiving starts after the send so that the reply to this request is read.
            LoginManager.StartReceivingMsg();
        } ); 
    }

    /// <summary>
    /// 按下二合一关闭按钮
    /// </summary>
    public void BtnEvent_Register_Close()
    {
        m_Panel_RegisterRoot.SetActive(false);
        ResetRegisterPanel();
    }
    /// <summary>
    /// Identical to BtnEvent_Register_Close.
    /// </summary>
    public void BtnEvent_ChangePassword_Close()
    {
        m_Panel_RegisterRoot.SetActive(false);
        ResetRegisterPanel();
    }
    /// <summary>
    /// 按下打开注册页面按钮
    /// </summary>
    public void BtnEvent_OpenRegisterPanel()
    {
        // The mode is set before the panel shows so that later phone checks and the submit request
        // follow the registration rules.
        s_OperationType = OperationType.Register;

        m_Text_Title.text = "注  册";
        m_Text_SubmitBtn.text = "注   册";

        m_Panel_RegisterRoot.SetActive(true);
    }

    public void BtnEvent_OpenChangePasswordPanel()
    {
        // Password-change mode inverts how GetCheckPhoneExistResult reads the server's answer and
        // drops the device ID from the submit request.
        s_OperationType = OperationType.ChangePassword;

        m_Text_Title.text = "修改密码";
        m_Text_SubmitBtn.text = "提   交";

        m_Panel_RegisterRoot.SetActive(true);
    }

    /// <summary>
    /// 输入手机号码事件
    /// </summary>
    public void EditEvent_Register_PhoneNumber()
    {
        // Any edit invalidates the earlier server check, so both the cached reply and the phone
        // flag are cleared before checking again.
        m_HasVerifiedPhone = false;
        m_IFVerify_Phone = false;

        // Length is checked on the raw text, so 11 characters trigger a check right away. Any
        // other length clears the message and locks the code button.
        if (m_IF_Register_Phone.text.Length == 11)
        {
            StartVerifyPhoneNumber();
        }
        else
        {
            m_Text_Register_VerifyResult.text = "";
            m_Btn_Register_VerifyCode.interactable = false;
        }

        CheckSubmitBtnValid();
    }

    /// <summary>
    /// Called after every change to any of the three flags, so the button always reflects their
    /// current combination.
    /// </summary>
    private void CheckSubmitBtnValid()
    {
        if(m_IFVerify_Phone && m_IFVerify_Password && m_IFVerify_Code)
        {
            m_Btn_Register_Register.interactable = true;
        }
        else
        {
            m_Btn_Register_Register.interactable = false;
        }
    }
    /// <summary>
    /// 手机号码输入框失去焦点
    /// </summary>
    public void EndEditEvent_Register_PhoneNumber()
    {
      // Checks again on focus loss. It sends nothing if a reply for the current text already
      // arrived, and it shows the invalid-number message for text that fails
      // CheckPhoneNumberValidity.
      StartVerifyPhoneNumber();
    }

    /// <summary>
    /// 输入注册密码事件
    /// </summary>
    public void EditEvent_Register_Password()
    {
        CheckPasswordValid();
        CheckSubmitBtnValid();
    }

    /// <summary>
    /// 注册密码输入框失去焦点
    /// </summary>
    public void EndEditEvent_Register_Password()
    {
        CheckPasswordValid();
        CheckSubmitBtnValid();
    }

    /// <summary>
    /// 输入重复注册密码事件
    /// </summary>
    public void EditEvent_Register_PasswordRepeat()
    {
        CheckPasswordValid();
        CheckSubmitBtnValid();
    }

    /// <summary>
    /// 重复注册密码输入框失去焦点
    /// </summary>
    public void EndEditEvent_Register_PasswordRepeat()
    {
        CheckPasswordValid();
        CheckSubmitBtnValid();
    }

    /// <summary>
    /// 输入验证码事件
    /// </summary>
    public void EditEvent_Register_VerifyCode()
    {
        // Only the length is checked here, so any six characters set the flag.
        if (m_IF_Register_VerifyCode.text.Length == 6)
        {
            m_IFVerify_Code = true;
        }
        else
        {
            m_IFVerify_Code = false;
        }

        CheckSubmitBtnValid();
    }


    /// <summary>
    /// Sets both messages in red and derives the password flag from the two fields. With the repeat
    /// field empty, the flag stays false and at most the length hint shows, for example for
    /// "abc12". With the repeat field filled, a first field of six or more characters that equals
    /// it clears both messages and sets the flag. The pair "abc123"/"abc124" shows the mismatch
    /// message, and a shorter first field shows the length hint.
    /// </summary>
    private void CheckPasswordValid()
    {
        string pw1 = m_IF_Register_Password.text;
        string pw2 = m_IF_Register_PasswordRepeat.text;
        Text txt1 = m_Text_Register_PasswordVerifyResult;
        Text txt2 = m_Text_Register_PasswordRepeatVerifyResult;

        txt1.color = Color.red;
        txt2.color = Color.red;

        if (pw2.Length == 0)
        {
            if (pw1.Length < 6)
            {
                txt1.text = "密码最少为 6 位";
            }
            else
            {
                txt1.text = "";
            }
            txt2.text = "";
            m_IFVerify_Password = false;
        }
        else
        {
            if (pw1.Length >= 6)
            {
                if (pw1 == pw2)
                {
                    txt1.text = "";
                    txt2.text = "";

                    m_IFVerify_Password = true;
                }
                else
                {
                    txt1.text = "";
                    txt2.text = "两次输入的密码不一致";

                    m_IFVerify_Password = false;
                }
            }
            else
            {
                txt1.text = "密码最少为 6 位";

                m_IFVerify_Password = false;
            }
        }
    }


    private void StartVerifyPhoneNumber()
    {
        // Skips the request once a reply for the current text has been received.
        if (m_HasVerifiedPhone) return;

        if (CheckPhoneNumberValidity(m_IF_Register_Phone.text))
        {
            // The notice stays open until GetCheckPhoneExistResult closes it.
            NoticeManager.Show("正在验证数据有效性", NoticeType.Type_2);

            IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Parse(LoginManager.c_IPAddress), LoginManager.c_Port); 

            LoginManager.StartConnectServer(1, ipEndPoint, () =>
            {
                // This request goes through LoginManager.SendCheckPhoneExist, and receiving starts
                // right after so that the reply can be handled.
                LoginManager.SendCheckPhoneExist(SecurityManager.DESEncrypt(m_IF_Register_Phone.text, SecurityManager.c_Pss));
                LoginManager.StartReceivingMsg();
            });
        }
        else
        {
            m_Text_Register_VerifyResult.color = Color.red;
            m_Text_Register_VerifyResult.text = "手机号码无效";
        }
    }

    /// <summary>
    /// _result true means the number exists. What counts as success flips with the mode:
    /// registration needs the number absent, while a password change needs it present. Each success
    /// enables the code button and sets the phone flag. m_HasVerifiedPhone is set in every case, so
    /// the same text is not checked again until it is edited.
    /// </summary>
    public static void GetCheckPhoneExistResult(bool _result)
    {
        instance.m_HasVerifiedPhone = true;
        NoticeManager.Close();

        switch (s_OperationType)
        {
            case OperationType.Register:
                if (!_result)
                {
                    instance.m_Text_Register_VerifyResult.color = Color.green;
                    instance.m_Text_Register_VerifyResult.text = "手机号码未被注册";
                    instance.m_Btn_Register_VerifyCode.interactable = true;

                    instance.m_IFVerify_Phone = true;
                }
                else
                {
                    instance.m_Text_Register_VerifyResult.color = Color.red;
                    instance.m_Text_Register_VerifyResult.text = "手机号码已被注册";

                    instance.m_IFVerify_Phone = false;
                }
                break;
            case OperationType.ChangePassword:
                if (_result)
                {
                    instance.m_Text_Register_VerifyResult.color = Color.green;
                    instance.m_Text_Register_VerifyResult.text = "手机号码有效";
                    instance.m_Btn_Register_VerifyCode.interactable = true;

                    instance.m_IFVerify_Phone = true;
                }
                else
                {
                    instance.m_Text_Register_VerifyResult.color = Color.red;
                    instance.m_Text_Register_VerifyResult.text = "手机号码未注册";

                    instance.m_IFVerify_Phone = false;
                }
                break;
        }
        instance.CheckSubmitBtnValid();
    }


    /// <summary>
    /// Trims, then requires exactly 11 characters and a match of either pattern at the start.
    /// "13812345678" passes the first: 1, then 3, then nine digits. "19912345678" passes the
    /// second: 1, 9, 9, then eight digits. "12812345678" matches neither, because the second
    /// character must be 3 to 9.
    /// </summary>
    private bool CheckPhoneNumberValidity(string _phoneNumber)
    {
        _phoneNumber = _phoneNumber.Trim();
        int _phoneNumberLength = _phoneNumber.Length;
        bool is_ctcc = Regex.IsMatch(_phoneNumber, @"^[1]+[3-8]+\d{9}");     //中国通信
        bool is_cucc = Regex.IsMatch(_phoneNumber, @"^[1]+[9][0-9]+\d{8}");//中国联通
        if ((!is_ctcc && !is_cucc) || _phoneNumberLength != 11)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Stops any running countdown first so that it cannot re-enable the code button or rewrite its
    /// label after the reset; the label is then restored at the end.
    /// </summary>
    private void ResetRegisterPanel()
    {
        if(m_VerifyCodeCountdownCoroutine != null)
        {
            StopCoroutine(m_VerifyCodeCountdownCoroutine);
        }

        m_Btn_Register_VerifyCode.interactable = false;
        m_Btn_Register_Register.interactable = false;

        m_IF_Register_Phone.text = "";
        m_IF_Register_Password.text = "";
        m_IF_Register_PasswordRepeat.text = "";
        m_IF_Register_VerifyCode.text = "";
        m_Text_Register_VerifyResult.text = "";
        m_Text_Register_PasswordVerifyResult.text = "";
        m_Text_Register_PasswordRepeatVerifyResult.text = "";

        m_IFVerify_Phone = false;
        m_IFVerify_Password = false;
        m_IFVerify_Code = false;

        m_Btn_Register_VerifyCode.GetComponentInChildren<Text>(true).text = "获取验证码";
    }


    /// <summary>
    /// 开始验证码倒数
    /// </summary>
    private void VerifyCodeBtnCountdown(Button _btn, int _countdown, UnityAction _action)
    {
        // The button is locked immediately, and the handle is kept so that ResetRegisterPanel and
        // the next countdown can stop this one.
        _btn.interactable = false;
        m_VerifyCodeCountdownCoroutine = StartCoroutine(ICountdown(_btn, _countdown, _action));
    }

    /// <summary>
    /// 倒计时
    /// </summary>
    IEnumerator ICountdown(Button _btn, int _countdown, UnityAction _action)
    {
        // StartCoroutine runs this body up to the first yield before returning, so the field still
        // holds the previous countdown at this point. That countdown is stopped so two of them
        // never write the same label.
        if (m_VerifyCodeCountdownCoroutine != null)
        {
            StopCoroutine(m_VerifyCodeCountdownCoroutine);
        }

        float countdown = _countdown;
        Text btnText = _btn.GetComponentInChildren<Text>(true);

        while (true)
        {
            if (countdown > 0)
            {
                btnText.text = countdown.ToString() + "秒后重新发送";
                // With 60, the label shows 60 down to 1, one step per second. After the 60th wait
                // the value is 0, so the button is re-enabled and the label restored. The clamp
                // keeps the value between 0 and the starting count.
                countdown = Mathf.Clamp(countdown - 1, 0, _countdown);
            }
            else
            {
                // The callback runs before the button is re-enabled; a null callback is skipped.
                _action?.Invoke();
                _btn.interactable = true;
                btnText.text = "获取验证码";

                break;
            }

            yield return new WaitForSeconds(1);
        }
    }
}
