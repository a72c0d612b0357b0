/*
 * Toggle that shows or hides the metronome. Each click flips ButtonState. The setter colors the
 * button green when on and white when off, then opens or closes the metronome panel through
 * FunctionCenter.
 */
using UnityEngine;
using UnityEngine.UI;

public class MetronomeButton : MonoBehaviour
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
                // The image is null until Start runs. An earlier assignment still opens the panel,
                // but the color does not change.
                if (m_MyBtnImage != null)
                {
                    m_MyBtnImage.color = Color.green;
                }
                FunctionCenter.OpenPanel_Metronome();
            }
            else
            {
                if (m_MyBtnImage != null)
                {
                    m_MyBtnImage.color = Color.white;
                }
                FunctionCenter.ClosePanel_Metronome();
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
            // The state is flipped through the property, not the field, so every click also runs
            // the panel logic.
            ButtonState = !ButtonState;
        });
    }
}
