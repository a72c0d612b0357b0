/*
 * Rebuilds the row of label buttons from two semicolon-separated strings, pairing each label image
 * with a picture name. The static entry point depends on the instance set in Awake, so Awake must
 * have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 文本按钮管理器，主要用于快捷填写照片名称
/// </summary>
public class LabelBtnManager : MonoBehaviour
{
    /// <summary>
    /// 单件实例
    /// </summary>
    public static LabelBtnManager instance;
    /// <summary>
    /// 文本按钮list
    /// </summary>
    public List<LabelBtnHelper> m_LabelBtnList = new List<LabelBtnHelper>();

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 初始化多图
    /// </summary>
    public static void InitMultiPicture(string _labelBtnNames, string _pictureNames)
    {
        for (int i = 0; i < instance.m_LabelBtnList.Count; i++)
        {
            Destroy(instance.m_LabelBtnList[i].gameObject);
        }
        instance.m_LabelBtnList.Clear();

        List<string> labelBtnNames = new List<string>(_labelBtnNames.Split(';'));
        List<string> picturePathes = new List<string>(_pictureNames.Split(';'));
        
        // Only paired entries are built: labels "a;b;c" with pictures "x;y" give two buttons,
        // named with [1] and [2] in place of (Clone), whose images come from a.png and b.png.
        for (int i = 0; i < Math.Min(labelBtnNames.Count, picturePathes.Count); i++)
        {
            LabelBtnHelper labelBtn = Instantiate(UIManager.instance.m_Btn_LabelBtnPrefab);
            labelBtn.name = labelBtn.name.Replace("(Clone)", "[" + (i + 1) + "]");
            labelBtn.transform.SetParent(UIManager.instance.m_LabelBtnParent);
            // Resets the scale after reparenting so the button keeps unit scale under its new
            // parent.
            labelBtn.transform.localScale = Vector3.one;
            labelBtn.m_ID = i;
            labelBtn.m_PictureName = picturePathes[i];
            DataManager.LoadSprite(labelBtnNames[i] + ".png", labelBtn.m_MyBtnImg, true);
            instance.m_LabelBtnList.Add(labelBtn);
        }
    }
}
