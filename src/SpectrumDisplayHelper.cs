/*
 * Draws a bar spectrum. Start lays out a fixed row of bars across the parent, and every frame
 * Update samples the audio listener's spectrum and sets each bar's vertical scale.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 频谱展示辅助组件
/// </summary>
public class SpectrumDisplayHelper : MonoBehaviour
{
    public AudioSource m_AudioSource;
    public RectTransform m_DisplayUnitPrefab;
    public RectTransform m_GroupParent;
    public int m_DisplayUnitCount;
    public List<RectTransform> m_DisplayGroup = new List<RectTransform>();

    void Start()
    {
        InitDisplayGroup();
    }

    void Update()
    {
        DisplaySpectrumData();
    }

    private void DisplaySpectrumData()
    {
        if (m_AudioSource == null)
            return;

        // Sampling is skipped before playback has advanced and once the clip has reached its end,
        // so the bars keep their last heights.
        if (m_AudioSource.time == 0)
            return;
        if (m_AudioSource.time == m_AudioSource.clip.length)
            return;

        float[] spectrumDatas = new float[4096];
        AudioListener.GetSpectrumData(spectrumDatas, 0, FFTWindow.Rectangular);

        for (int i = 0; i < m_DisplayUnitCount; i++)
        {
            // With 64 bars the step is 4096/64/2 = 32, so bins 0, 32, ..., 2016 are read, which
            // covers the lower half of the spectrum. Each magnitude is multiplied by 1000 and
            // clamped to the range 0–1.
            float scaleVal = Mathf.Clamp01(spectrumDatas[i * (4096 / m_DisplayUnitCount / 2)] * 1000);
            m_DisplayGroup[i].localScale = new Vector3(1, scaleVal, 1);
        }
    }

    private void InitDisplayGroup()
    {
        m_GroupParent.pivot = new Vector2(0.5f, 0.5f);
        float width = m_GroupParent.sizeDelta.x / m_DisplayUnitCount;
        float height = m_GroupParent.sizeDelta.y;
        for (int i = 0; i < m_DisplayUnitCount; i++)
        {
            RectTransform unit = Instantiate(m_DisplayUnitPrefab);
            unit.name = unit.name.Replace("(Clone)", "_" + i);
            unit.SetParent(m_GroupParent);
            // Vector3.right gives zero height, so each bar stays flat until the first sample.
            unit.localScale = Vector3.right;
            // Bars are centred in equal slots: a 640-wide parent with 64 bars gives 10-wide bars
            // at x = -315, -305, ..., 315.
            unit.localPosition = (-m_GroupParent.sizeDelta.x * 0.5f + (width * i + width * 0.5f)) * Vector2.right;
            unit.sizeDelta = new Vector2(width, height);
            m_DisplayGroup.Add(unit);
        }
    }
}
