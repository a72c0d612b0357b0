/*
 * Runs the client side of a request/reply exchange with a TCP server. Each Send...Request method
 * opens a fresh connection through StartConnectServer, which retries until connected, then writes
 * one UTF-8 request built by MsgData and starts IReceiveMsg. IReceiveMsg polls the shared static
 * socket every frame and joins text until it contains the <EOM> marker. It then hands that text to
 * MsgProcessor, which dispatches on the message type, updates static state in UserCenter,
 * MainManager and the UI, runs the caller's callback, closes the socket and stops the receive
 * loop. Because the socket and both coroutine handles are shared, a new request replaces any
 * connection or receive loop still in progress.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LoginManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Every static method goes through it, so calling any of them before this
    /// component has awoken throws a NullReferenceException.
    /// </summary>
    public static LoginManager instance = null;

    private bool m_IsLogined = false;
    /// <summary>
    /// Setting false works as a full logout: it shuts the socket if connected, opens the login
    /// page, stops every UserCenter coroutine and stops video and both audio sources. Setting true
    /// only records the flag.
    /// </summary>
    public bool IsLogined { 
        set {
            m_IsLogined = value;

            if (value == false) {
                // Logout

                if (s_MySocket != null && s_MySocket.Connected) {
                    // Guarded by Connected because Shutdown throws on a socket that is not
                    // connected; Shutdown ends both directions before Close releases the socket.
                    s_MySocket.Shutdown(SocketShutdown.Both);
                    s_MySocket.Close();
                }

                UIManager.OpenPage(UIManager.instance.m_PC_Page_Login);
                UserCenter.instance.StopAllCoroutines();

                VideoManager.instance.BtnEvent_CloseVideo();
                VideoManager.instance.m_VideoPlayer.Stop();

                ListenAndSing.instance.BtnEvent_Close();
                ListenAndSing.instance.m_AudioSource_Standard.Stop();
                ListenAndSing.instance.m_AudioSource_UserData.Stop();
            }
        }
        get { return m_IsLogined; }
    }

    /// <summary>
    /// Copied from the user-name field when login succeeds; SendQuitApplicationRequest sends
    /// nothing while this is null or empty.
    /// </summary>
    private string m_CurAccount = null;

    /// <summary>
    /// Handles of the single connect loop and the single receive loop, kept so a new request can
    /// stop the previous one before starting its own.
    /// </summary>
    private Coroutine m_Coroutine_ConnectServer = null;
    private Coroutine m_Coroutine_ReceiveMsg = null;

    /// <summary>
    /// Shared by every request: IConnectServer replaces it on each new connection, while the
    /// receive loop, logout, MsgProcessor and the send methods all read it.
    /// </summary>
    public static Socket s_MySocket = null;                             // 服务通信套接字

    // 使用前请查看外网和内网IP并修改
    public static readonly string c_IPAddress = Environment.GetEnvironmentVariable("SERVER_IP") ?? "203.0.113.10";                 // 外网IP
    public const int c_Port = 13000;                                    // 端口号

    private const int c_MsgBufferLength = 1024;                         // 消息缓冲区长度
    /// <summary>
    /// One Receive reads at most 1024 bytes, so a longer reply arrives over several frames and is
    /// joined in IReceiveMsg.
    /// </summary>
    private byte[] m_MsgBuffer = new byte[c_MsgBufferLength];           // 消息缓冲区

    private void Awake() {
        // A second LoginManager would overwrite this, and all static calls would then use the
        // newer one.
        instance = this;
    }

    // Send Quit request on close application.
    private void OnApplicationQuit() {
        // StartCoroutine runs IConnectServer up to its first yield at once, so if the first
        // blocking Connect succeeds the quit message is sent before this returns; later retries
        // depend on further frames.
        SendQuitApplicationRequest();
    }


    /// <summary>
    /// 开始连接服务器
    /// </summary>
    public static void StartConnectServer(float _interval, IPEndPoint _endPoint, UnityAction _callback) {
        // Only one connect loop runs at a time: a retry loop left from an earlier request is
        // stopped here, so that request's callback never fires.
        if (instance.m_Coroutine_ConnectServer != null) {
            instance.StopCoroutine(instance.m_Coroutine_ConnectServer);
        }

        instance.m_Coroutine_ConnectServer = instance.StartCoroutine(instance.IConnectServer(_interval, _endPoint, _callback));
    }

    /// <summary>
    /// Disposes the previous socket, creates a new IPv4 TCP socket, then tries Connect on each
    /// pass. Exceptions are swallowed and the attempt repeats after _interval seconds until it
    /// succeeds, after which _callback runs once. With the 1.0f every caller passes, an unreachable
    /// server means one attempt per second.
    /// </summary>
    private IEnumerator IConnectServer(float _interval, IPEndPoint _endPoint, UnityAction _callback) {
        if (s_MySocket != null) {
            s_MySocket.Dispose();
        }
        s_MySocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        while (true)
        {
            try
            {
                // Connect blocks, and coroutines run on Unity's main thread, so each attempt holds
                // the frame until it succeeds or fails.
                s_MySocket.Connect(_endPoint);
            }
            catch
            {
            }

            // Success is judged by Connected, not by whether Connect threw.
            if (s_MySocket.Connected)
            {
                _callback?.Invoke();
                yield break;
            }
            else
            {
                // WaitForSeconds uses scaled time, so a Time.timeScale of 0 holds the retries
                // back.
                yield return new WaitForSeconds(_interval);
            }
        }
    }


    /// <summary>
    /// 开始接收消息
    /// </summary>
    /// <param name="_action">回调动作, 登录时可选择登录成功后的回调</param>
    public static void StartReceivingMsg(UnityAction _action = null) {
        // Stopping the old loop discards any partial reply it had gathered, because receivedMsg is
        // local to each coroutine run.
        if (instance.m_Coroutine_ReceiveMsg != null) {
            instance.StopCoroutine(instance.m_Coroutine_ReceiveMsg);
        }

        instance.m_Coroutine_ReceiveMsg = instance.StartCoroutine(IReceiveMsg(_action));
    }

    /// <summary>
    /// Polls once per frame instead of blocking: Receive is called only when Available reports
    /// buffered bytes, so it returns without waiting. Each chunk is decoded and appended; as soon
    /// as the joined text contains &lt;EOM&gt; anywhere, the whole text, marker included, goes to
    /// MsgProcessor. Example: a reply of 1024 bytes then 300 bytes ending in the marker is
    /// dispatched on the second read.
    /// </summary>
    private static IEnumerator IReceiveMsg(UnityAction _action) {
        string receivedMsg = string.Empty;

        while (true) {
            yield return new WaitForEndOfFrame();

            // A null or disconnected socket does not end the loop; it keeps polling until stopped
            // by StartReceivingMsg or MsgProcessor.
            if (s_MySocket != null) {
                if (s_MySocket.Connected) {

                    if (s_MySocket.Available > 0)
                    {
                        int temp_ReceivedCount = s_MySocket.Receive(instance.m_MsgBuffer);

                        if (temp_ReceivedCount > 0)
                        {
                            receivedMsg = receivedMsg + Encoding.UTF8.GetString(instance.m_MsgBuffer, 0, temp_ReceivedCount);

                            if (receivedMsg.IndexOf("<EOM>") > -1)
                            {
                                instance.MsgProcessor(receivedMsg, _action);
                            }
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// 消息处理
    /// </summary>
    /// <param name="_msgStr">消息类型字符串</param>
    private void MsgProcessor(string _msgStr, UnityAction _action) {
        // Gets the whole joined reply; MsgData pulls out the type and fields. A reply of type None
        // returns before the teardown at the end, so the socket and this receive loop stay as they
        // are; other types without a case go straight to the teardown.
        MsgType msgType = MsgData.GetMsgType(_msgStr);

        if (msgType == MsgType.None) {
            return;
        }

        switch (msgType) {
            case MsgType.Response_PhoneExist:
                {
                    // Passes the server's yes/no to RegisterManager; _action is not run for this
                    // type.
                    RegisterManager.GetCheckPhoneExistResult(MsgData.GetResponseBool(_msgStr));
                }
                break;

            case MsgType.Response_Login:
                {
                    LoginResult temp_LoginResult = MsgData.GetLoginResult(_msgStr);

                    // Login success
                    if (temp_LoginResult == LoginResult.Success) {
                        // Runs before _action so that IsLogined and m_CurAccount are already set
                        // when the callback starts any follow-up request.
                        LoginSuccessful();

                        if (_action != null)
                        {
                            // Login OtherData, UserData, VideoData, SongData.
                            _action.Invoke();                        
                        }
                    }
                    // Login failed
                    else {
                        LoginFailed(temp_LoginResult);
                    }
                }
                break;

            case MsgType.Response_Register:
                {
                    // The loading notice is closed before the result is shown; on success the
                    // register panel is closed too.
                    NoticeManager.Close();

                    if (MsgData.GetResponseBool(_msgStr))
                    {
                        NoticeManager.Show("注册成功！", NoticeType.Type_1);
                        RegisterManager.instance.BtnEvent_Register_Close();
                    }
                    else
                    {
                        NoticeManager.Show("验证码不正确，注册失败！", NoticeType.Type_1);
                    }
                }
                break;

            case MsgType.Response_ChangePassword:
                {
                    NoticeManager.Close();

                    if (MsgData.GetResponseBool(_msgStr))
                    {
                        NoticeManager.Show("修改密码成功！", NoticeType.Type_1);
                        // Success calls the same RegisterManager close handler as registration
                        // does.
                        RegisterManager.instance.BtnEvent_Register_Close();
                    }
                    else
                    {
                        NoticeManager.Show("验证码不正确，修改密码失败！", NoticeType.Type_1);
                    }
                }
                break;


            case MsgType.Response_VerifyAccount:
                {
                    // True only closes the loading notice and runs _action; false shows a notice
                    // and sets IsLogined to false, which runs the full logout in its setter.
                    if (MsgData.GetResponseBool(_msgStr))
                    {
                        NoticeManager.Close();

                        if (_action != null)
                        {
                            _action.Invoke();
                        }
                    }
                    else
                    {
                        NoticeManager.Close();
                        NoticeManager.Show("您的账号在其他地点登录", NoticeType.Type_1);
                        IsLogined = false;
                    }
                }
                break;

            case MsgType.Response_GetAccountData:
                {
                    // The account comes from the user-name field, not from the request, so that
                    // field must still hold the same account when the reply arrives.
                    string temp_Account = UIManager.instance.m_InputField_PC_UserName.text;
                    // Field 2 is read as a JSON list of LearningData; null or the literal text
                    // Null means the account has none stored.
                    string temp_DataStr = MsgData.GetData(_msgStr, 2);

                    if (temp_DataStr == null || temp_DataStr == "Null")
                    {
                        // With nothing stored, the list starts with one entry dated now, which
                        // becomes the current record.
                        UserCenter.s_CurLearningData = new LearningData();
                        UserCenter.s_CurLearningData.Date = DateTime.Now;
                        UserCenter.s_LearningDataList = new List<LearningData> { UserCenter.s_CurLearningData };
                    }
                    else
                    {
                        UserCenter.s_LearningDataList = JsonConvert.DeserializeObject<List<LearningData>>(temp_DataStr);                        
                       
                        // Reuses the entry GetLearningDataByDate finds for today; otherwise a new
                        // entry dated now is appended, so the list holds a current record in
                        // either case.
                        LearningData temp_SameDateData = UserCenter.GetLearningDataByDate(DateTime.Now);

                        if (temp_SameDateData != null)
                        {
                            UserCenter.s_CurLearningData = temp_SameDateData;
                        }
                        else
                        {
                            UserCenter.s_CurLearningData = new LearningData();
                            UserCenter.s_CurLearningData.Date = DateTime.Now;
                            UserCenter.s_LearningDataList.Add(UserCenter.s_CurLearningData);
                        }
                    }

                    UserCenter.instance.UpdateUIState(UserCenter.s_CurLearningData);
                    // The shown sign-in count is the list length including the current entry.
                    // Example: 4 stored days and none for today gives one appended entry and a
                    // count of 5.
                    UserCenter.instance.m_Text_SignInCount.text = UserCenter.s_LearningDataList.Count.ToString();

                    // Writes the list, including any entry just added, back to the server at once;
                    // this opens a new connection, replacing the socket this reply arrived on.
                    SendUpdateAccountDataRequest(temp_Account, UserCenter.s_CurLearningData);

                    UserCenter.instance.m_Calendar.InitDates();
                    UserCenter.instance.StartUpdateTimer(60);
                    UserCenter.instance.StartLearningTimer();

                    if (_action != null)
                    {
                        _action.Invoke();
                    }
                }
                break;

            case MsgType.Response_GetUserVIPData:
                {
                    string temp_DataStr = MsgData.GetData(_msgStr, 2);

                    // Field 2 is a JSON VIPData or the literal Null. An expiry earlier than now
                    // sends the same data back through SendSetVIPDataRequest with no callback.
                    if (temp_DataStr != "Null")
                    {
                        MainManager.s_VIPData = JsonConvert.DeserializeObject<VIPData>(temp_DataStr);

                        if (MainManager.s_VIPData.ExpireDate < DateTime.Now)
                        {
                            // VIP expired !
                            SendSetVIPDataRequest(MainManager.s_VIPData, null);
                        }

                        UserCenter.UpdateUserVIPState();
                    }
                    else
                    {
                        // An account with no VIP data gets level 0 expiring now; it is stored
                        // locally and also sent to the server.
                        VIPData temp_NoVIPData = new VIPData()
                        {
                            VIPLevel = 0,
                            ExpireDate = DateTime.Now
                        };

                        MainManager.s_VIPData = temp_NoVIPData;
                        SendSetVIPDataRequest(temp_NoVIPData, null);

                        UserCenter.UpdateUserVIPState();
                    }

                    if (_action != null)
                    {
                        _action.Invoke();
                    }
                }
                break;

            case MsgType.Response_SetUserVIPData:
                {
                    string temp_DataStr = MsgData.GetData(_msgStr, 2);

                    // Local VIP state is replaced by whatever the server returns in field 2.
                    MainManager.s_VIPData = JsonConvert.DeserializeObject<VIPData>(temp_DataStr);

                    if (_action != null)
                    {
                        _action.Invoke();
                    }
                }
                break;

            case MsgType.Response_GetDiscountInfo:
                {
                    string temp_DataStr = MsgData.GetData(_msgStr, 2);

                    float temp_Discount;
                    // Field 2 must parse as a float; if it does not, this case does nothing, not
                    // even closing the loading notice or running _action. The value -1 marks a
                    // rejected code; any other value, such as 0.8, is passed on as the discount.
                    if (float.TryParse(temp_DataStr, out temp_Discount))
                    {
                        NoticeManager.Close();

                        if (temp_Discount.Equals(-1f))
                        {
                            // Invalid Discount Code !
                            NoticeManager.Show("您输入的优惠码无效", NoticeType.Type_1);
                        }
                        else
                        {
                            WeChatUIManager.SaveDiscountCode();
                            WeChatUIManager.UpdateDiscountPriceInfo(temp_Discount);
                            NoticeManager.Show("优惠码使用成功！", NoticeType.Type_1);

                            WeChatUIManager.instance.BtnEvent_ClosePanel_Discount();

                            // Recording the accepted code is what lets
                            // SendAddDiscountPurchaseDataRequest send anything; it returns early
                            // while this is empty.
                            WeChatManager.s_CurUsedDiscountCode = WeChatUIManager.CurInputDiscountCode;
                        }

                        if (_action != null)
                        {
                            _action.Invoke();
                        }
                    }
                }
                break;
        }

        // Every handled reply ends the exchange: the socket is shut down and disposed, and the
        // receive loop stops itself, since MsgProcessor is called from inside it.
        if (s_MySocket != null && s_MySocket.Connected) {
            s_MySocket.Shutdown(SocketShutdown.Both);
            s_MySocket.Close();
            s_MySocket.Dispose();
        }

        instance.StopCoroutine(instance.m_Coroutine_ReceiveMsg);
    }

    // Send Login Request
    public static void SendLoginRequest(UnityAction _action = null) {
        // IPAddress.Parse throws on anything that is not an IP literal, so c_IPAddress cannot be a
        // host name.
        IPEndPoint temp_EndPoint = new IPEndPoint(IPAddress.Parse(c_IPAddress), c_Port);                             // 连接的IP地址和端口号
        StartConnectServer(1.0f, temp_EndPoint, () =>
        {
            NoticeManager.Close();
            NoticeManager.Show("正在验证登录", NoticeType.Type_2);

            // Account and password go through SecurityManager.DESEncrypt before being put into the
            // request together with Unity's device identifier.
            string temp_Account = SecurityManager.DESEncrypt(UIManager.instance.m_InputField_PC_UserName.text, SecurityManager.c_Pss);
            string temp_Password = SecurityManager.DESEncrypt(UIManager.instance.m_InputField_PC_UserPassword.text, SecurityManager.c_Pss);
            string temp_MsgStr = MsgData.RequestMsg_Login(SystemInfo.deviceUniqueIdentifier, temp_Account, temp_Password);

            s_MySocket.Send(Encoding.UTF8.GetBytes(temp_MsgStr));

            // Receiving starts only after the send, inside the connect callback, so it reads from
            // the socket just connected.
            StartReceivingMsg(_action);
        });
    }

    // Send Query user that if has vip request
    public static void SendGetVIPDataRequest(UnityAction _action = null)
    {
        // The connection starts after 0.2 seconds and the request is built only once it succeeds,
        // so the user-name field is read then, not when this method is called.
        ExecuteDelay(0.2f, () =>
        {
            IPEndPoint temp_EndPoint = new IPEndPoint(IPAddress.Parse(c_IPAddress), c_Port);
            StartConnectServer(1.0f, temp_EndPoint, () => {

                string temp_Account = SecurityManager.DESEncrypt(UIManager.instance.m_InputField_PC_UserName.text, SecurityManager.c_Pss);
                string temp_MsgStr = MsgData.RequestMsg_GetUserVIPLevel(temp_Account);
                s_MySocket.Send(Encoding.UTF8.GetBytes(temp_MsgStr));

                StartReceivingMsg(_action);
            });
        });
    }

    // Send Set user that VIP request
    public static void SendSetVIPDataRequest(VIPData _newData, UnityAction _action = null)
    {
        // _newData is serialized inside the callback, so changes made to it before the connection
        // succeeds are sent too.
        ExecuteDelay(0.2f, () =>
        {
            IPEndPoint temp_EndPoint = new IPEndPoint(IPAddress.Parse(c_IPAddress), c_Port);
            StartConnectServer(1.0f, temp_EndPoint, () => {

                string temp_Account = SecurityManager.DESEncrypt(UIManager.instance.m_InputField_PC_UserName.text, SecurityManager.c_Pss);
                string temp_DataStr = JsonConvert.SerializeObject(_newData);

                string temp_MsgStr = MsgData.RequestMsg_SetUSerVIPData(temp_Account, temp_DataStr);
                s_MySocket.Send(Encoding.UTF8.GetBytes(temp_MsgStr));

                StartReceivingMsg(_action);
            });
        });
    }

    // Send Set user that purchase record request
    public static void SendAddPurchaseDataRequest(string _newRecord)
    {
        ExecuteDelay(0.2f, () =>
        {
            IPEndPoint temp_EndPoint = new IPEndPoint(IPAddress.Parse(c_IPAddress), c_Port);
            StartConnectServer(1.0f, temp_EndPoint, () => {

                string temp_Account = SecurityManager.DESEncrypt(UIManager.instance.m_InputField_PC_UserName.text, SecurityManager.c_Pss);

                string temp_MsgStr = MsgData.RequestMsg_AddUserPurchaseRecord(temp_Account, _newRecord);
                s_MySocket.Send(Encoding.UTF8.GetBytes(temp_MsgStr));

                // No callback is passed; the reply still goes through MsgProcessor, which closes
                // the connection.
                StartReceivingMsg();
            });
        });
    }

    // Send Set discount code that purchase record request
    public static void SendAddDiscountPurchaseDataRequest()
    {
        // Nothing is sent unless a discount code was accepted earlier in MsgProcessor.
        if (string.IsNullOrEmpty(WeChatManager.s_CurUsedDiscountCode))
        {
            return;
        }

        ExecuteDelay(0.2f, () =>
        {
            IPEndPoint temp_EndPoint = new IPEndPoint(IPAddress.Parse(c_IPAddress), c_Port);
            StartConnectServer(1.0f, temp_EndPoint, () => {

                // Each part is zero-padded, so month 3 becomes 03 and the joined local timestamp
                // is always 14 digits in year, month, day, hour, minute, second order.
                string temp_YearStr = DateTime.Now.Year.ToString("0000");
                string temp_MonthStr = DateTime.Now.Month.ToString("00");
                string temp_DayStr = DateTime.Now.Day.ToString("00");
                string temp_HourStr = DateTime.Now.Hour.ToString("00");
                string temp_MinuteStr = DateTime.Now.Minute.ToString("00");
                string temp_SecondStr = DateTime.Now.Second.ToString("00");
                string temp_TimeStr = temp_YearStr + temp_MonthStr + temp_DayStr + temp_HourStr + temp_MinuteStr + temp_SecondStr;

                // PhoneNum takes the user-name text as typed, whereas other requests pass that
                // field through DESEncrypt.
                UserPurchaseData temp_RecordData = new UserPurchaseData()
                {
                    DiscountCode = WeChatManager.s_CurUsedDiscountCode,
                    PhoneNum = UIManager.instance.m_InputField_PC_UserName.text,
                    TotalFee = WeChatUIManager.s_TotalFee,
                    PurchaseTime = temp_TimeStr
                };

                string temp_RecordStr = JsonConvert.SerializeObject(temp_RecordData);
                string temp_MsgStr = MsgData.RequestMsg_AddDiscountPurchaseRecord(temp_RecordData.DiscountCode, temp_RecordStr);
                s_MySocket.Send(Encoding.UTF8.GetBytes(temp_MsgStr));

                StartReceivingMsg();
            });
        });
    }

    // Check phone exist
    public static void SendCheckPhoneExist(string _phoneNumber)
    {
        // Sends on the current socket without connecting and starts no receive loop, so a
        // connection must already be open.
        string temp_MsgStr = MsgData.RequestMsg_PhoneExist(_phoneNumber);
        s_MySocket.Send(Encoding.UTF8.GetBytes(temp_MsgStr));
    }

    // Send GetAccountData Request
    public static void SendGetAccountDataRequest(string _account, UnityAction _action)
    {
        ExecuteDelay(0.2f, () =>
        {
            IPEndPoint temp_EndPoint = new IPEndPoint(IPAddress.Parse(c_IPAddress), c_Port);
            StartConnectServer(1.0f, temp_EndPoint, () => {
                string temp_MsgStr = MsgData.RequestMsg_GetAccountData(SecurityManager.DESEncrypt(_account, SecurityManager.c_Pss));
                s_MySocket.Send(Encoding.UTF8.GetBytes(temp_MsgStr));

                StartReceivingMsg(_action);
            });
        });
    }

    // Send UpdateAccountData Request
    public static void SendUpdateAccountDataRequest(string _account, LearningData _newLearningData)
    {
        // Nothing is sent until account data has been loaded into UserCenter's list.
        if (UserCenter.s_LearningDataList == null || UserCenter.s_LearningDataList.Count == 0)
        {
            return;
        }

        UserCenter.UpdateLearningData(_newLearningData);

        // Serialized before connecting, so the request carries the list as it is right after
        // UpdateLearningData.
        string temp_DataStr = JsonConvert.SerializeObject(UserCenter.s_LearningDataList);
        IPEndPoint temp_EndPoint = new IPEndPoint(IPAddress.Parse(c_IPAddress), c_Port);
        // No receive loop is started, so the reply to this request is not read.
        StartConnectServer(1.0f, temp_EndPoint, () => {
            _account = SecurityManager.DESEncrypt(_account, SecurityManager.c_Pss);
            string temp_MsgStr = MsgData.RequestMsg_UpdateAccountData(_account, temp_DataStr);
            s_MySocket.Send(Encoding.UTF8.GetBytes(temp_MsgStr));
        });
    }


    // Send Verify Account Request
    public static void SendVerifyAccountRequest(UnityAction _action)
    {
        // This loading notice stays up until MsgProcessor handles the verify reply.
        NoticeManager.Show("加载中...", NoticeType.Type_2);

        IPEndPoint temp_EndPoint = new IPEndPoint(IPAddress.Parse(c_IPAddress), c_Port);                             // 连接的IP地址和端口号
        StartConnectServer(1.0f, temp_EndPoint, () => {
            string temp_Account = SecurityManager.DESEncrypt(UIManager.instance.m_InputField_PC_UserName.text, SecurityManager.c_Pss);
            string temp_Password = SecurityManager.DESEncrypt(UIManager.instance.m_InputField_PC_UserPassword.text, SecurityManager.c_Pss);
            string temp_MsgStr = MsgData.RequestMsg_VerifyAccount(SystemInfo.deviceUniqueIdentifier, temp_Account, temp_Password);

            s_MySocket.Send(Encoding.UTF8.GetBytes(temp_MsgStr));

            StartReceivingMsg(_action);
        });
    }

    // Send GetDiscountInfo Request
    public static void SendGetDiscountInfoRequest(string _discountCode, UnityAction _action)
    {
        NoticeManager.Show("加载中...", NoticeType.Type_2);

        IPEndPoint temp_EndPoint = new IPEndPoint(IPAddress.Parse(c_IPAddress), c_Port);
        StartConnectServer(1.0f, temp_EndPoint, () => {
            string temp_MsgStr = MsgData.RequestMsg_GetDiscountInfo(_discountCode);

            s_MySocket.Send(Encoding.UTF8.GetBytes(temp_MsgStr));

            StartReceivingMsg(_action);
        });
    }

    // Send Quit application Request
    public static void SendQuitApplicationRequest()
    {
        IPEndPoint temp_EndPoint = new IPEndPoint(IPAddress.Parse(c_IPAddress), c_Port);                             // 连接的IP地址和端口号
        StartConnectServer(1.0f, temp_EndPoint, () => {
            // The connection is made even with no recorded account; in that case the callback
            // returns without sending.
            if (string.IsNullOrEmpty(instance.m_CurAccount))
            {
                return;
            }

            string temp_MsgStr = MsgData.RequestMsg_Quit(instance.m_CurAccount);

            s_MySocket.Send(Encoding.UTF8.GetBytes(temp_MsgStr));

            if (s_MySocket != null && s_MySocket.Connected)
            {
                s_MySocket.Shutdown(SocketShutdown.Both);
                s_MySocket.Close();
            }
        });
    }


    // Called after logged in successful
    private void LoginSuccessful() {
        // Clear
        DataManager.s_TrueVideoDataDic.Clear();
        // All six dictionaries are emptied before any download starts, so entries from an earlier
        // login cannot mix with this one; each callback fills its dictionary from the downloaded
        // text.
        DataManager.s_ListenDataDic.Clear();
        DataManager.s_SingDataDic.Clear();
        DataManager.s_ExamDataDic.Clear();
        DataManager.s_TeachingDataDic.Clear();
        DataManager.s_TheoryDataDic.Clear();

        // Load data from server
        DataManager.DownloadFileString(DataManager.JsonFilePath + "TrueVideoData.json", (string _downloadText) => {
            DataManager.StringToDrawerDataList<TrueVideoData>(_downloadText, DataManager.s_TrueVideoDataDic);
        });

        // VideoData.json fills the listen dictionary and TestData.json the exam dictionary; file
        // names and dictionaries are paired only here.
        DataManager.DownloadFileString(DataManager.JsonFilePath + "VideoData.json", (string _downloadText) => {
            DataManager.StringToDrawerDataList<ListenData>(_downloadText, DataManager.s_ListenDataDic);
        });

        DataManager.DownloadFileString(DataManager.JsonFilePath + "SingData.json", (string _downloadText) => {
            DataManager.StringToDrawerDataList<SingData>(_downloadText, DataManager.s_SingDataDic);
        });

        DataManager.DownloadFileString(DataManager.JsonFilePath + "TestData.json", (string _downloadText) => {
            DataManager.StringToDrawerDataList<ExamData>(_downloadText, DataManager.s_ExamDataDic);
        });

        DataManager.DownloadFileString(DataManager.JsonFilePath + "TeachingData.json", (string _downloadText) => {
            DataManager.StringToDrawerDataList<TeachingData>(_downloadText, DataManager.s_TeachingDataDic);
        });

        DataManager.DownloadFileString(DataManager.JsonFilePath + "MusicTheoryData.json", (string _downloadText) => {
            DataManager.StringToDrawerDataList<TheoryData>(_downloadText, DataManager.s_TheoryDataDic);
        });

        // Setting true only stores the flag; the setter's logout work runs only for false.
        IsLogined = true;
        m_CurAccount = UIManager.instance.m_InputField_PC_UserName.text;

        // The toggle decides whether the password text is stored in PlayerPrefs under the key
        // Password or replaced by an empty string; this key is not MainManager.c_UserPassword.
        if (UIManager.instance.m_Toggle_PC_RememberPassword.isOn)
        {
            string temp_UserPassword = UIManager.instance.m_InputField_PC_UserPassword.text;
            PlayerPrefs.SetString("Password", temp_UserPassword);
        }
        else
        {
            PlayerPrefs.SetString("Password", "");
        }
    }

    // Called after logged in failed
    private void LoginFailed(LoginResult _result) {
        // A result that matches no case just closes the notice and shows nothing.
        NoticeManager.Close();

        switch (_result) {
            case LoginResult.Expired:
                NoticeManager.Show("账号已过期", NoticeType.Type_1);
                break;

            case LoginResult.NoRegister:
                NoticeManager.Show("未注册账号，请先注册再登录", NoticeType.Type_1);
                break;

            case LoginResult.IncorrectInfo:
                NoticeManager.Show("账号或密码不正确", NoticeType.Type_1);
                break;

            case LoginResult.NotTheBindingDevice:
                NoticeManager.Show("请使用注册账号的设备登录或联系客服", NoticeType.Type_1);
                break;
        }
    }


    // Delay execute once at specified time
    public static void ExecuteDelay(float _delay, UnityAction _action) {
        // Runs on this component, so the action is lost if its GameObject is deactivated or it is
        // destroyed before the delay ends. Delayed actions are not tracked, so several can be
        // pending at once.
        instance.StartCoroutine(IExecuteDelay(_delay, _action));
    }

    private static IEnumerator IExecuteDelay(float _delay, UnityAction _action) {
        yield return new WaitForSeconds(_delay);
        _action?.Invoke();
    }
}
