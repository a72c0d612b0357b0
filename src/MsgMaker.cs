/*
 * Builds one message as text: a preset prefix field, then each added value followed by the '|'
 * separator, with strings kept as given and enums and bools written as integers; GetResult closes
 * the message with "<EOM>". For example, Add(MsgType.Request_Quit) then Add("a") yields the prefix
 * followed by "99|a|<EOM>".
 */
using UnityEngine;

/// <summary>
/// 消息制作：类型不同的数据
/// </summary>
public class MsgMaker
{
    public const char c_SplitSymbol = '|';
    public string m_MsgContent = "RALLALIA|";

    /// <summary>
    /// 添加数据
    /// </summary>
    /// <param name="_str"></param>
    public void Add(string _str)
    {
        // Reached only if m_MsgContent has been emptied from outside; the value is then stored
        // with no trailing separator.
        if (string.IsNullOrEmpty(m_MsgContent))
        {
            m_MsgContent = _str ;
        }
        else
        {
            // Values must not contain '|', or the reader's Split would break them into extra
            // fields and shift every later index.
            m_MsgContent += _str + c_SplitSymbol;
        }
    }
    /// <summary>
    /// 添加数据
    /// </summary>
    /// <param name="_type"></param>
    public void Add(MsgType _type)
    {
        if (string.IsNullOrEmpty(m_MsgContent))
        {
            m_MsgContent = ((int)_type).ToString();
        }
        else
        {
            m_MsgContent += ((int)_type).ToString() + c_SplitSymbol;
        }
    }

    public void Add(bool _bool)
    {
        if (string.IsNullOrEmpty(m_MsgContent))
        {
            m_MsgContent = (_bool?1:0).ToString();
        }
        else
        {
            m_MsgContent += (_bool ? 1 : 0).ToString() + c_SplitSymbol;
        }
    }

    public void Add(LoginResult _result)
    {
        if (string.IsNullOrEmpty(m_MsgContent))
        {
            m_MsgContent = ((int)_result).ToString();
        }
        else
        {
            m_MsgContent += ((int)_result).ToString() + c_SplitSymbol;
        }
    }

    /// <summary>
    /// 得到消息
    /// </summary>
    /// <returns></returns>
    public string GetResult()
    {
        return m_MsgContent + "<EOM>";
    }
}
