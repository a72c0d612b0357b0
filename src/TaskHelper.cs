/*
 * Shows one daily task's learned minutes and switches between the finished and unfinished markers,
 * where 10 or more minutes counts as finished (9 shows unfinished, 10 finished).
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskHelper : MonoBehaviour
{
    public GameObject m_TaskFinishObj;
    public GameObject m_TaskUnfinishObj;
    public Text m_Text_HasLearnedTime;

    public void SetLearnedTime(int _learnedTime)
    {
        m_Text_HasLearnedTime.text = $"已学习{_learnedTime}分钟";
        SetFinishedState(_learnedTime >= 10);
    }

    private void SetFinishedState(bool _state)
    {
        m_TaskFinishObj.SetActive(_state);
        m_TaskUnfinishObj.SetActive(!_state);
    }
}
