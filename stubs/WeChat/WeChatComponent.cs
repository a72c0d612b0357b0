// Stand-in for the WeChat SDK's scene component (billing), not the SDK's code. No payment can be made
// here: every WeChatPay answers -2 (cancelled) in the next frame. Only a test's own call may change the
// answer (through the internal s_TestAnswer); no setting, command or start can.
using System;
using System.Collections;
using UnityEngine;

public class WeChatComponent : MonoBehaviour
{
    /// <summary>Payment result: 0 paid, -1 failed, -2 cancelled.</summary>
    public event Action<int> weChatPayCallback;

    internal static int s_TestAnswer = -2;

    public void WeChatPay(string appid, string mch_id, string prepayid, string noncestr, string timestamp, string sign)
    {
        Debug.Log("WeChatComponent: pay order " + prepayid + " (stand-in: no payment is made)");
        StartCoroutine(IAnswer(s_TestAnswer));
    }

    private IEnumerator IAnswer(int state)
    {
        yield return null;
        weChatPayCallback?.Invoke(state);
    }
}
