/*
 * Draws a tuplet bracket: two end stems, a beam split on each side of a number label, and the
 * number itself. The properties write straight into the child RectTransforms. Orientation
 * re-anchors and mirrors the bracket above or below the notes and resets its position.
 * AdjustPositionY then shifts it relative to that reset position, so it belongs after Orientation.
 */
using UnityEngine;
using UnityEngine.UI;

public class TupletHelper : MonoBehaviour
{
    [SerializeField]
    private RectTransform m_Stem_L;
    [SerializeField]
    private RectTransform m_Stem_R;
    [SerializeField]
    private RectTransform m_Beam_L;
    [SerializeField]
    private RectTransform m_Beam_R;
    [SerializeField]
    private Text m_Text;


    /// <summary>
    /// Only a cache for the Height getter. The stems themselves are resized in the setter.
    /// </summary>
    private float height;
    private int tupletNum;
    private TupletOrientation orientation;



    /// <summary>
    /// 是否启用
    /// </summary>
    public bool IsEnabled
    {
        set
        {
            gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// 连音的宽度
    /// </summary>
    public float Width
    {
        get
        {
            float _textWidth = m_Text.GetComponent<RectTransform>().sizeDelta.x;
            // The total width is both beam halves plus the label width, so the label sits in the
            // gap between them.
            return m_Beam_L.sizeDelta.x + _textWidth + m_Beam_R.sizeDelta.x;
        }
        set
        {
            float _textWidth = m_Text.GetComponent<RectTransform>().sizeDelta.x;
            // The width left over after the label is split evenly. A value of 100 with a 20-wide
            // label gives each half 40. A value smaller than the label makes both halves negative.
            m_Beam_L.sizeDelta = new Vector2((value - _textWidth) * 0.5f, m_Beam_L.sizeDelta.y);
            m_Beam_R.sizeDelta = new Vector2((value - _textWidth) * 0.5f, m_Beam_R.sizeDelta.y);
        }
    }

    /// <summary>
    /// 粗棍的长度
    /// </summary>
    public float Height
    {
        get
        {
            return height;
        }
        set
        {
            height = value;
            m_Stem_L.sizeDelta = new Vector2(m_Stem_L.sizeDelta.x, value);
            m_Stem_R.sizeDelta = new Vector2(m_Stem_R.sizeDelta.x, value);
        }
    }

    public float AdjustPositionY
    {
        set
        {
            // This shift is relative, not absolute: Above moves the bracket down and Below moves
            // it up by the value. Any other orientation leaves it in place.
            switch (Orientation)
            {
                case TupletOrientation.Above:
                    transform.localPosition -= Vector3.up * value;
                    break;
                case TupletOrientation.Below:
                    transform.localPosition += Vector3.up * value;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 连音Text数值
    /// </summary>
    public int TupletNum
    {
        get
        {
            return tupletNum;
        }
        set
        {
            tupletNum = value;
            m_Text.text = value.ToString();
        }
    }

    /// <summary>
    /// 音符符杆的方向
    /// </summary>
    public TupletOrientation Orientation
    {
        get
        {
            return orientation;
        }
        set
        {
            orientation = value;

            RectTransform thisRt = gameObject.GetComponent<RectTransform>();
            switch (value)
            {
                case TupletOrientation.Above:
                    // Above anchors the bracket to the top center and mirrors it vertically,
                    // children included, so the stems hang the other way.
                    SetAnchors(thisRt, new Vector2(0.5f, 1f));
                    thisRt.localScale = new Vector3(1, -1f, 1f);
                    // The anchored position is cleared on every assignment, which wipes out any
                    // earlier AdjustPositionY shift.
                    thisRt.anchoredPosition3D = Vector2.zero;
                    break;
                case TupletOrientation.Below:
                    SetAnchors(thisRt, new Vector2(0.5f, 0f));
                    thisRt.localScale = new Vector3(1, 1f, 1f);
                    thisRt.anchoredPosition3D = Vector2.zero;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Both anchors are set to one point, so the rect keeps its own size instead of stretching with
    /// its parent.
    /// </summary>
    public static void SetAnchors(RectTransform trans, Vector2 aVec)//锚点设置
    {
        trans.anchorMin = aVec;
        trans.anchorMax = aVec;
    }  
}
