/*
 * Toggle for the standard-play button. Each click flips ButtonState. The setter colors the toggle
 * green or white and shows or hides the play button through FunctionCenter.
 */
using UnityEngine;
using UnityEngine.UI;

public class StandardButton : MonoBehaviour
{
    Image m_MyBtnImage;
    Button m_MyBtn;

    bool _buttonState;

    public bool ButtonState
    {
        get
        {
            return this._buttonState;
        }
        set
        {
            this._buttonState = value;
            if (value)
            {
                // The image is found in Start. Before that the color is skipped, but the play
                // button is still shown or hidden.
                if (m_MyBtnImage != null)
                {
                    m_MyBtnImage.color = Color.green;
                }
                FunctionCenter.DisplayBtn_Standard();
            }
            else
            {
                if (m_MyBtnImage != null)
                {
                    m_MyBtnImage.color = Color.white;
                }
                FunctionCenter.HideBtn_Standard();
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        m_MyBtnImage = GetComponentInChildren<Image>(true);
        m_MyBtn = GetComponentInChildren<Button>(true);

        m_MyBtn.onClick.AddListener(() =>
        {
            // The flip goes through the property, so the FunctionCenter call runs on every click.
            ButtonState = !ButtonState;
        });
    }
}
