/*
 * Animates a radial Image as a loading ring. The fill grows by 0.01 per step until full, then
 * shrinks back to empty with the ring mirrored on X, and this repeats while the component runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingRingAnim : MonoBehaviour
{
    public bool m_FillFinished;
    public Image m_LoadingRing;

    private void OnEnable()
    {
        m_FillFinished = false;
        m_LoadingRing.fillAmount = 0;
        // Started on every enable. Disabling only the component keeps its coroutines running, so
        // the earlier one is stopped first and they do not pile up.
        StopAllCoroutines();
        // Each enable restarts the animation from an empty, growing ring.
        StartCoroutine(ILoadingRingAnim());
    }

    IEnumerator ILoadingRingAnim()
    {
        while (true)
        {
            if (m_LoadingRing != null)
            {
                if (!m_FillFinished)
                {
                    // Clamp01 lets the fill land exactly on 1 or 0 despite float error from the
                    // 0.01 steps, so the equality checks are met after about 100 steps.
                    m_LoadingRing.fillAmount = Mathf.Clamp01(m_LoadingRing.fillAmount + 0.01f);
                    m_LoadingRing.transform.localScale = Vector3.one;
                    if (m_LoadingRing.fillAmount == 1) m_FillFinished = !m_FillFinished;
                }
                else
                {
                    m_LoadingRing.fillAmount = Mathf.Clamp01(m_LoadingRing.fillAmount - 0.01f);
                    m_LoadingRing.transform.localScale = new Vector3(-1, 1, 1);
                    if (m_LoadingRing.fillAmount == 0) m_FillFinished = !m_FillFinished;
                }
            }

            // WaitForSeconds resumes on a later frame, so at most one step runs per frame.
            yield return new WaitForSeconds(0.01f);
        }
    }
}
