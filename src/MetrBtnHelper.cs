/*
 * Each helper is one numbered meter button of the metronome. Init reads the button's number from
 * the object's name and preselects button 1. A click then selects this button and deselects all
 * the others in the controller's list, which works like a radio group, and stores the chosen
 * number as the controller's current meter.
 */
using UnityEngine;
using UnityEngine.UI;

public class MetrBtnHelper : MonoBehaviour
{
    public bool isSelected;
    public int myNum;

    public MetronomeController controller;
    public Button myBtn;
    public Image myImage;
    public Text myText;
    public Image selectedMark;

    public Sprite m_BtnImg_Selected;
    public Sprite m_BtnImg_Unselected;


    public void Init(MetronomeController _controller)
    {
        controller = _controller;

        myBtn = GetComponent<Button>();
        myImage = GetComponent<Image>();
        myText = MyTools.GetChildrenComByName<Text>(gameObject, "Text");
        selectedMark = MyTools.GetChildrenComByName<Image>(gameObject, "Image_SelectedMark");

        // The number is the part after the first underscore, so a name such as "Btn_3" gives 3. A
        // name with no underscore, or with a second part that is not a number, throws.
        myNum = int.Parse(name.Split('_')[1]);
        if (myNum == 1)
        {
            isSelected = true;
            myImage.sprite = m_BtnImg_Selected;
        }

        myText.text = myNum.ToString();

        // The listener is added on every Init call, so calling Init twice runs SetBtnEnable twice
        // per click.
        myBtn.onClick.AddListener(SetBtnEnable);
    }

    /// <summary>
    /// This walks the controller's btnHelperList, not the scene, so only helpers in that list
    /// change sprite or selection.
    /// </summary>
    public void SetBtnEnable()
    {
        for (int i = 0; i < controller.btnHelperList.Count; i++)
        {
            MetrBtnHelper _h = controller.btnHelperList[i];
            if (_h == this)
            {
                _h.isSelected = true;
                _h.myImage.sprite = _h.m_BtnImg_Selected;
                controller.curMeter = _h.myNum;
            }
            else
            {
                _h.isSelected = false;
                _h.myImage.sprite = _h.m_BtnImg_Unselected;
            }
        }
    }
}
