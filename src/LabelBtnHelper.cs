/*
 * Makes registered label buttons act as one choice: a click marks each button in LabelBtnManager's
 * list as selected only when its m_ID matches, so buttons that share an ID are selected together.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LabelBtnHelper : MonoBehaviour
{
    private bool _isSelected;
    
    public Button m_MyBtn;
    public Image m_MyBtnImg;
    public int m_ID;
    public string m_PictureName;
    private void Awake()
    {
        m_MyBtn.onClick.AddListener(OnClick);
    }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            // A selected button rests at its anchor and loads m_PictureName plus ".png" into the
            // shared multi-picture image; a deselected one sits 50 units higher.
            if (value)
            {
                m_MyBtn.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                DataManager.LoadSprite(m_PictureName+".png", UIManager.instance.m_Image_MultiPicture, true);
            }
            else
            {
                m_MyBtn.GetComponent<RectTransform>().anchoredPosition3D = Vector3.up*50;
            }
        }
    }

    public void OnClick()
    {
        IsSelected = true;
        foreach (var label in LabelBtnManager.instance.m_LabelBtnList)
        {
            label.IsSelected = label.m_ID == m_ID;
        }
    }
}
