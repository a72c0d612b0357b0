/*
 * Binds one measure's data to its UI: each property setter stores the value and at once pushes it
 * into the linked objects, so setting a property is how the measure gets redrawn. Head, end lines,
 * beat texts, number, colour and sizes are handled this way, and Fifth turns on one key-signature
 * object and widens the head to fit it. m_NotesParent is the area where notes sit and where
 * DynamicNoteUIManager places the playhead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MeasureHelper : MonoBehaviour
{
    [HideInInspector] public List<NoteHelper> m_NoteHelperList = new List<NoteHelper>();

    public GameObject m_Obj_MeasureHead, m_Obj_MeasureEndLine, m_Obj_FinalEndLine;

    private bool _showHead;
    public bool IsShowHead
    {
        get { return _showHead; }
        set
        {
            _showHead = value;
            m_Obj_MeasureHead.SetActive(value);
        }
    }

    private bool _showFinalEndLine;
    /// <summary>
    /// After setting, exactly one of the normal and final end lines is active.
    /// </summary>
    public bool IsShowFinalEndLine
    {
        get { return _showFinalEndLine; }
        set
        {
            _showFinalEndLine = value;
            m_Obj_MeasureEndLine.SetActive(!value);
            m_Obj_FinalEndLine.SetActive(value);
        }
    }

    public Text m_Text_Beat, m_Text_BeatType;

    private int _beats;
    public int Beats
    {
        get { return _beats; }
        set
        {
            _beats = value;
            m_Text_Beat.text = value.ToString();
        }
    }

    private int _beatType;
    public int BeatType
    {
        get { return _beatType; }
        set
        {
            _beatType = value;
            m_Text_BeatType.text = value.ToString();
        }
    }

    private Color _color;
    /// <summary>
    /// GetComponentsInChildren with true includes inactive children, so hidden parts such as unused
    /// key-signature objects take the colour too. Children added later do not.
    /// </summary>
    public Color Color
    {
        get { return _color; }
        set
        {
            _color = value;

            List<Image> imageList = new List<Image>(GetComponentsInChildren<Image>(true));
            List<Text> textList = new List<Text>(GetComponentsInChildren<Text>(true));

            foreach (Image tmp in imageList)
            {
                tmp.color = value;
            }

            foreach (Text tmp in textList)
            {
                tmp.color = value;
            }
        }
    }

    public Text m_Text_Number;
    private int _number;
    public int Number
    {
        get { return _number; }
        set
        {
            _number = value;
            m_Text_Number.text = value.ToString();
        }
    }

    public Transform m_NotesParent;

    /// <summary>
    /// Width and Height read and write sizeDelta, which equals the real size only when the anchors
    /// are not stretched.
    /// </summary>
    public float Width
    {
        get { return GetComponent<RectTransform>().sizeDelta.x; }
        set
        {
            RectTransform rt = GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(value, rt.sizeDelta.y);
        }
    }

    public float Height
    {
        get { return GetComponent<RectTransform>().sizeDelta.y; }
        set
        {
            RectTransform rt = GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, value);
        }
    }

    /// <summary>
    /// The size DynamicNoteUIManager.MoveTimeLine reads from the prefab to place the playhead
    /// within a measure.
    /// </summary>
    public float NoteParentWidth
    {
        get { return m_NotesParent.GetComponent<RectTransform>().sizeDelta.x; }
        set
        {
            RectTransform rt = m_NotesParent.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(value, rt.sizeDelta.y);
        }
    }

    private float HeadWidth
    {
        get { return m_Obj_MeasureHead.GetComponent<RectTransform>().sizeDelta.x; }
        set
        {
            RectTransform rt = m_Obj_MeasureHead.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(value, rt.sizeDelta.y);
        }
    }

    public GameObject m_Fifth_N7, m_Fifth_N6, m_Fifth_N5, m_Fifth_N4, m_Fifth_N3, m_Fifth_N2, m_Fifth_N1;
    public GameObject m_Fifth_7, m_Fifth_6, m_Fifth_5, m_Fifth_4, m_Fifth_3, m_Fifth_2, m_Fifth_1;

    /// <summary>
    /// Write-only. It accepts -7..7; negative values enable the N objects. Width is 78 for 0, and
    /// 96 + 10 × (|value| − 1) otherwise, so ±4 gives 126. Out-of-range values change nothing. It
    /// only switches one object on and never switches the others off, so it expects all of them
    /// inactive beforehand.
    /// </summary>
    public int Fifth
    {
        set
        {
            switch (value)
            {
                case -7:
                    m_Fifth_N7.SetActive(true);
                    HeadWidth = 156f;
                    break;
                case -6:
                    m_Fifth_N6.SetActive(true);
                    HeadWidth = 146f;
                    break;
                case -5:
                    m_Fifth_N5.SetActive(true);
                    HeadWidth = 136f;
                    break;
                case -4:
                    m_Fifth_N4.SetActive(true);
                    HeadWidth = 126f;
                    break;
                case -3:
                    m_Fifth_N3.SetActive(true);
                    HeadWidth = 116f;
                    break;
                case -2:
                    m_Fifth_N2.SetActive(true);
                    HeadWidth = 106f;
                    break;
                case -1:
                    m_Fifth_N1.SetActive(true);
                    HeadWidth = 96f;
                    break;
                case 7:
                    m_Fifth_7.SetActive(true);
                    HeadWidth = 156f;
                    break;
                case 6:
                    m_Fifth_6.SetActive(true);
                    HeadWidth = 146f;
                    break;
                case 5:
                    m_Fifth_5.SetActive(true);
                    HeadWidth = 136f;
                    break;
                case 4:
                    m_Fifth_4.SetActive(true);
                    HeadWidth = 126f;
                    break;
                case 3:
                    m_Fifth_3.SetActive(true);
                    HeadWidth = 116f;
                    break;
                case 2:
                    m_Fifth_2.SetActive(true);
                    HeadWidth = 106f;
                    break;
                case 1:
                    m_Fifth_1.SetActive(true);
                    HeadWidth = 96f;
                    break;
                case 0:
                    HeadWidth = 78f;
                    break;
                default:
                    break;
            }
        }
    }
}
