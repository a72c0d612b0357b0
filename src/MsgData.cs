/*
 * Builds and parses the text messages exchanged between client and server. Each Request and
 * Response method creates a fresh MsgMaker, adds the MsgType number, then adds its arguments in a
 * fixed order, and returns '|'-separated text that ends in "<EOM>". The parse methods split
 * received text on the same separator: field 0 is MsgMaker's preset prefix, field 1 is the type
 * number and field 2 is the first value, so sender and reader must agree on field order. Each
 * response type number is the matching request number plus 100.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MsgData
{
    #region Request
    /// <summary>
    /// 登陆请求
    /// </summary>
    public static string RequestMsg_Login(string _deviceID, string _account, string _password)
    {            
        // Fields after the prefix are type 4, device ID, account and password; for example,
        // GetData(msg, 3) reads the account.
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Request_Login);
        msgMaker.Add(_deviceID);
        msgMaker.Add(_account);
        msgMaker.Add(_password);

        return msgMaker.GetResult();
    }
    /// <summary>
    /// 请求验证手机号是否已经存在
    /// </summary>
    /// <param name="_phoneNumber"></param>
    /// <returns></returns>
    public static string RequestMsg_PhoneExist(string _phoneNumber)
    {
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Request_PhoneExist);
        msgMaker.Add(_phoneNumber);

        return msgMaker.GetResult();
    }
    /// <summary>
    /// 请求校验账号密码
    /// </summary>
    /// <param name="_deviceID"></param>
    /// <param name="_account"></param>
    /// <param name="_password"></param>
    /// <returns></returns>
    public static string RequestMsg_VerifyAccount(string _deviceID, string _account, string _password)
    {
        // Uses the same field order as the login request and differs only in the type number, so
        // the reader tells the two apart with GetMsgType.
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Request_VerifyAccount);
        msgMaker.Add(_deviceID);
        msgMaker.Add(_account);
        msgMaker.Add(_password);

        return msgMaker.GetResult();
    }
    /// <summary>
    /// 请求发送验证码
    /// </summary>
    /// <param name="_phoneNumber"></param>
    /// <returns></returns>
    public static string RequestMsg_GetVerifyCode(string _phoneNumber)
    {
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Request_GetVerifyCode);
        msgMaker.Add(_phoneNumber);

        return msgMaker.GetResult();
    }
    /// <summary>
    /// 注册请求
    /// </summary>
    /// <param name="_phoneNumber"></param>
    /// <param name="_password"></param>
    /// <param name="_verifyCode"></param>
    /// <param name="_deviceID"></param>
    /// <returns></returns>
    public static string RequestMsg_Register(string _phoneNumber, string _password, string _verifyCode, string _deviceID)
    {
        // Unlike login, the device ID comes last here, at field 5, after phone, password and code.
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Request_Register);
        msgMaker.Add(_phoneNumber);
        msgMaker.Add(_password);
        msgMaker.Add(_verifyCode);
        msgMaker.Add(_deviceID);

        return msgMaker.GetResult();
    }
    /// <summary>
    /// 修改密码请求
    /// </summary>
    /// <param name="_account"></param>
    /// <param name="_oldPassword"></param>
    /// <param name="_newPassword"></param>
    /// <returns></returns>
    public static string RequestMsg_ChangePassword(string _account, string _oldPassword, string _newPassword)
    {
        // Field 3 holds the old password and field 4 the new one; swapping these two Add calls
        // would swap their meaning for the reader.
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Request_ChangePassword);
        msgMaker.Add(_account);
        msgMaker.Add(_oldPassword);
        msgMaker.Add(_newPassword);

        return msgMaker.GetResult();
    }
    /// <summary>
    /// 获取账户数据请求
    /// </summary>
    /// <param name="_account"></param>
    /// <returns></returns>
    public static string RequestMsg_GetAccountData(string _account)
    {
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Request_GetAccountData);
        msgMaker.Add(_account);

        return msgMaker.GetResult();
    }
    /// <summary>
    /// 更新账户数据请求
    /// </summary>
    /// <param name="_account"></param>
    /// <param name="_dataStr"></param>
    /// <returns></returns>
    public static string RequestMsg_UpdateAccountData(string _account, string _dataStr)
    {
        // The data string is sent as one field, so it must not contain '|' itself.
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Request_UpdateAccountData);
        msgMaker.Add(_account);
        msgMaker.Add(_dataStr);

        return msgMaker.GetResult();
    }
    public static string RequestMsg_GetUserVIPLevel(string _account)
    {
        // Sends Request_GetUserVIPData; the answer is built by ResponseMsg_GetUserVIPData.
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Request_GetUserVIPData);
        msgMaker.Add(_account);

        return msgMaker.GetResult();
    }
    public static string RequestMsg_SetUSerVIPData(string _phoneNum, string _vipDataStr)
    {
        // Field 2 holds a phone number here, in the place where the other account requests put the
        // account.
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Request_SetUserVIPData);
        msgMaker.Add(_phoneNum);
        msgMaker.Add(_vipDataStr);

        return msgMaker.GetResult();
    }
    public static string RequestMsg_AddUserPurchaseRecord(string _phoneNum, string _newRecord)
    {
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Request_AddUserPurchaseRecord);
        msgMaker.Add(_phoneNum);
        msgMaker.Add(_newRecord);

        return msgMaker.GetResult();
    }
    public static string RequestMsg_AddDiscountPurchaseRecord(string _discountCode, string _purchaseDataStr)
    {
        // Keyed by discount code rather than phone number: field 2 is the code and field 3 the
        // purchase data.
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Request_AddDiscountPurchaseRecord);
        msgMaker.Add(_discountCode);
        msgMaker.Add(_purchaseDataStr);

        return msgMaker.GetResult();
    }
    public static string RequestMsg_GetDiscountInfo(string _discountCode)
    {
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Request_GetDiscountInfo);
        msgMaker.Add(_discountCode);

        return msgMaker.GetResult();
    }

    /// <summary>
    /// 退出登录请求
    /// </summary>
    /// <param name="_account"></param>
    /// <returns></returns>
    public static string RequestMsg_Quit(string _account)
    {
        // Request_Quit is 99 and has no matching response type in MsgType, so no reply of a
        // matching type is defined.
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Request_Quit);
        msgMaker.Add(_account);

        return msgMaker.GetResult();
    }
    #endregion

    #region Response
    /// <summary>
    /// 响应bool消息（成功、失败）
    /// </summary>
    /// <param name="_responseType"></param>
    /// <param name="_result"></param>
    /// <returns></returns>
    public static string ResponseMsg(MsgType _responseType, bool _result)
    {
        // Accepts any MsgType, so one method serves every yes/no reply; true is written as 1 and
        // false as 0, which GetResponseBool compares with ResponseType.Succeed.
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(_responseType);
        msgMaker.Add(_result);
        return msgMaker.GetResult();
    }
    /// <summary>
    /// 响应登录消息（账户或密码错误、该设备已注册、登陆成功）
    /// </summary>
    /// <param name="_result"></param>
    /// <returns></returns>
    public static string ResponseMsg_Login(LoginResult _result)
    {
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Response_Login);
        // The LoginResult is written as its integer value in field 2, where GetLoginResult casts
        // it back.
        msgMaker.Add(_result);
        return msgMaker.GetResult();
    }
    /// <summary>
    /// 响应获取账户数据消息
    /// </summary>
    /// <param name="_dataStr"></param>
    /// <returns></returns>
    public static string ResponseMsg_GetAccountData(string _dataStr)
    {
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Response_GetAccountData);
        // The data string becomes field 2 unchanged; GetData(msg, 2) returns it.
        msgMaker.Add(_dataStr);
        return msgMaker.GetResult();
    }
    /// <summary>
    /// 响应获取VIP等级消息
    /// </summary>
    /// <param name="_vipLevel"></param>
    /// <returns></returns>
    public static string ResponseMsg_GetUserVIPData(string _vipLevel)
    {
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Response_GetUserVIPData);
        msgMaker.Add(_vipLevel);
        return msgMaker.GetResult();
    }
    /// <summary>
    /// 响应请求折扣消息
    /// </summary>
    /// <param name="_discount"></param>
    /// <returns></returns>
    public static string ResponseMsg_GetDiscountInfo(string _discount)
    {
        MsgMaker msgMaker = new MsgMaker();
        msgMaker.Add(MsgType.Response_GetDiscountInfo);
        msgMaker.Add(_discount);
        return msgMaker.GetResult();

    }
    #endregion
    #region 解析消息
    /// <summary>
    /// 得到消息中第_index个的数据
    /// </summary>
    /// <param name="_str"></param>
    /// <param name="_index"></param>
    /// <returns></returns>
    public static string GetData(string _str, int _index)
    {
        // Null or empty input returns null rather than throwing, and so does an index past the
        // last field.
        if (string.IsNullOrEmpty(_str))
        {
            return null;
        }
        // Split keeps empty entries, so the closing "<EOM>" after the last separator becomes its
        // own final field: a bool reply splits into prefix, type, value and "<EOM>", four fields
        // in all.
        List<string> dataList = new List<string>(_str.Split(MsgMaker.c_SplitSymbol));

        if (_index >= dataList.Count)
        {
            return null;
        }
        return dataList[_index];
    }

    /// <summary>
    /// 得到响应消息
    /// </summary>
    /// <param name="_msgStr"></param>
    /// <returns></returns>
    public static bool GetResponseBool(string _msgStr)
    {
        // A missing or non-numeric value fails TryParse and counts as false, as does any number
        // other than 1; for example, a field 2 of "0" gives false.
        if(int.TryParse(GetData(_msgStr, 2), out var boolResult))
        {
            if(boolResult==(int)ResponseType.Succeed)
            {
                return true;
            }
        }
        return false;
    }
    public static LoginResult GetLoginResult(string _msgStr)
    {
        if (int.TryParse(GetData(_msgStr, 2), out var loginResult))
        {
            // The number is cast without a range check, so an unknown number yields a LoginResult
            // value with no name; a missing or non-numeric field gives LoginResult.None.
            return (LoginResult)loginResult;
        }
        return LoginResult.None;
    }
    /// <summary>
    /// 获取消息类型
    /// </summary>
    /// <param name="_receivedMsg"></param>
    /// <returns></returns>
    public static MsgType GetMsgType(string _receivedMsg)
    {
        if (string.IsNullOrEmpty(_receivedMsg))
        {
            return MsgType.None;
        }

        List<string> msgTypeList = new List<string>(_receivedMsg.Split(MsgMaker.c_SplitSymbol));

        // At least three fields are required, such as prefix, type and "<EOM>"; anything shorter
        // counts as having no type.
        if (msgTypeList.Count <= 2)
        {
            return MsgType.None;
        }

        // Field 1 is parsed as an integer and cast without checking that MsgType defines it.
        if (int.TryParse(msgTypeList[1], out var result))
        {
            return (MsgType)result;
        }
        else
        {
            return MsgType.None;
        }
    }
    #endregion
}
/// <summary>
/// These numbers match MsgMaker's bool encoding, which writes true as 1.
/// </summary>
public enum ResponseType
{
    Unsucceed = 0,
    Succeed = 1,
}
/// <summary>
/// Each response number is its request number plus 100, for example Request_Login 4 and
/// Response_Login 104; the number 1 is unused.
/// </summary>
public enum MsgType
{
    None = 0,
    #region 请求
    Request_GetVerifyCode = 2,
    Request_Register = 3,
    Request_Login = 4,
    Request_ChangePassword = 5,
    Request_VerifyAccount = 6,
    Request_GetAccountData = 7,
    Request_UpdateAccountData = 8,
    Request_PhoneExist = 9,
    Request_GetUserVIPData = 10,
    Request_SetUserVIPData = 11,
    Request_AddUserPurchaseRecord = 12,
    Request_AddDiscountPurchaseRecord = 13,
    Request_GetDiscountInfo = 14,
    Request_Quit = 99,
    #endregion

    #region 响应
    Response_GetVerifyCode = 102,
    Response_Register = 103,
    Response_Login = 104,
    Response_ChangePassword = 105,
    Response_VerifyAccount = 106,
    Response_GetAccountData = 107,
    Response_UpdateAccountData = 108,
    Response_PhoneExist = 109,
    Response_GetUserVIPData = 110,
    Response_SetUserVIPData = 111,
    Response_AddUserPurchaseRecord = 112,
    Response_AddDiscountPurchaseRecord = 113,
    Response_GetDiscountInfo = 114,
    #endregion
}
