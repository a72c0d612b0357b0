/*
 * Every frame, switches metronomeObj back on if it has itself been deactivated; a null reference
 * is skipped.
 */
using UnityEngine;

public class ShowMetronomeHelper : MonoBehaviour
{
    public GameObject metronomeObj;

    void Update()
    {
        if (metronomeObj != null)
        {
            if (!metronomeObj.activeSelf)
            {
                metronomeObj.SetActive(true);
            }
        }
    }
}
