/*
 * Draws one note or rest on a staff from its NoteData and scores the user's singing against that
 * note's pitch. Assigning NoteType, then NoteTimeType, then NoteStep turns on the child objects
 * for head, stem, tails, beams, dot and accidentals. It also places the note vertically, adds
 * extra lines outside the staff range, and picks a pitch clip and a reference frequency.
 * UnifyStemHeight and GenerateTail then even out stems and stretch beams across a group. During
 * playback, only the note that matches DynamicNoteManager's current singing note samples the
 * user's frequency each frame and recolors a marker by how far off it is.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NoteHelper : MonoBehaviour
{
    private NoteType _noteType;
    private NoteTimeType _noteTimeType;
    private NoteStep _noteStep;
    private NoteHeadType _noteHeadType;
    private Color _color;

    /// <summary>
    /// Must be assigned before NoteTimeType and NoteStep. Those setters read it, and only the
    /// eighth and sixteenth branches check it for null.
    /// </summary>
    public NoteData m_NoteData;

    /// <summary>
    /// Score from 0 to 100, written by CalculateScore. m_MySingLevel holds the signed relative
    /// error, clamped to between -1 and 1.
    /// </summary>
    public int m_MyScore = 0;
    public float m_MySingLevel = 0;

    public GameObject m_Obj_WholeHead;
    public GameObject m_Obj_QuarterHead;
    public GameObject m_Obj_WholeRest;
    public GameObject m_Obj_HalfRest;
    public GameObject m_Obj_QuarterRest;
    public GameObject m_Obj_EighthRest;
    public GameObject m_Obj_SixteenthRest;
    public GameObject m_Obj_Stem;
    public GameObject m_Obj_EighthTail;
    public GameObject m_Obj_SixteenthTail;
    public GameObject m_Obj_BeamTop;
    public GameObject m_Obj_BeamMiddle;
    public GameObject m_Obj_BeamMiddle_Back;
    public GameObject m_Sharp;
    public GameObject m_Flat;
    public GameObject m_Natural;
    public GameObject m_Dot;
    public GameObject m_Tie_Above;
    public GameObject m_Tie_Under;
    public GameObject m_SlurPrefab_Above;
    public GameObject m_SlurPrefab_Under;

    public AudioClip m_MyPitchClip;
    /// <summary>
    /// Reference frequency taken from DynamicNoteManager's table. It stays 0 when the key is
    /// missing, and then CalculateScore does nothing.
    /// </summary>
    public float m_StandardHerzData = 0;
    public int m_MySingData = 0;

    public Image m_TestSign;
    public Text m_Text_SingData;
    public RectTransform m_SingleLinePrefab;
    public TupletHelper m_TupletHelper;

    public float m_MyTime = 0f;
    public bool m_IsChord;
    /// <summary>
    /// Set by PlayPitchClip for notes even when they are muted. Rests never set it.
    /// </summary>
    public bool m_IsPlayed = false;





    //********************************************** Getter The Variables **********************************************

    public float StemHeight { get { return m_Obj_Stem.GetComponent<RectTransform>().sizeDelta.y; } }




    //********************************************** Manage The Variables **********************************************

    private NoteHeadType NoteHeadType
    {
        get
        {
            return this._noteHeadType;
        }
        set
        {
            this._noteHeadType = value;

            // Only the chosen object is turned on and nothing is turned off, so a second,
            // different value leaves both heads visible.
            switch (value)
            {
                case NoteHeadType.Empty:
                    this.m_Obj_WholeHead.SetActive(true);
                    break;
                case NoteHeadType.Solid:
                    this.m_Obj_QuarterHead.SetActive(true);
                    break;
                case NoteHeadType.WholeRest:
                    this.m_Obj_WholeRest.SetActive(true);
                    break;
                case NoteHeadType.HalfRest:
                    this.m_Obj_HalfRest.SetActive(true);
                    break;
                case NoteHeadType.QuarterRest:
                    this.m_Obj_QuarterRest.SetActive(true);
                    break;
                case NoteHeadType.EighthRest:
                    this.m_Obj_EighthRest.SetActive(true);
                    break;
                case NoteHeadType.SixteenthRest:
                    this.m_Obj_SixteenthRest.SetActive(true);
                    break;
            }
        }
    }

    public NoteType NoteType
    {
        get
        {
            return this._noteType;
        }

        set
        {
            // A plain store. It must be set before NoteTimeType and NoteStep, because both branch
            // on it.
            this._noteType = value;
        }
    }

    public NoteTimeType NoteTimeType
    {
        get
        {
            return _noteTimeType;
        }
        set
        {
            this._noteTimeType = value;

            // A rest that lasts exactly one measure is drawn as a whole rest whatever value was
            // given, and the stored time type is forced to Whole. The early return also skips the
            // stem flip and the dot below.
            if (this.NoteType == NoteType.Rest && m_NoteData.m_Duration == DynamicNoteManager.instance.m_MeasureLength)
            {
                this.NoteHeadType = NoteHeadType.WholeRest;
                _noteTimeType = NoteTimeType.Whole;
                return;
            }
            else
            {
                switch (value)
                {
                    case NoteTimeType.Whole:
                        // A whole note gets an empty head and no stem. A whole-value rest that is
                        // shorter than a measure turns on nothing here.
                        if (this.NoteType == NoteType.Note)
                        {
                            this.NoteHeadType = NoteHeadType.Empty;
                        }
                        break;

                    case NoteTimeType.Half:
                        if (this.NoteType == NoteType.Note)
                        {
                            this.NoteHeadType = NoteHeadType.Empty;
                            this.m_Obj_Stem.SetActive(true);
                        }
                        else
                        {
                            this.NoteHeadType = NoteHeadType.HalfRest;
                        }
                        break;

                    case NoteTimeType.Quarter:
                        if (this.NoteType == NoteType.Note)
                        {
                            this.NoteHeadType = NoteHeadType.Solid;
                            this.m_Obj_Stem.SetActive(true);
                        }
                        else
                        {
                            this.NoteHeadType = NoteHeadType.QuarterRest;
                        }
                        break;

                    case NoteTimeType.Eighth:
                        if (this.NoteType == NoteType.Note)
                        {
                            this.NoteHeadType = NoteHeadType.Solid;
                            this.m_Obj_Stem.SetActive(true);

                            if (m_NoteData != null)
                            {
                                // Begin and Continue show the top beam. End shows neither a beam
                                // nor a tail. Any other value, Null included, gets a single flag
                                // tail.
                                if (m_NoteData.m_Beam_1 == NoteBeamType.Begin || m_NoteData.m_Beam_1 == NoteBeamType.Continue)
                                {
                                    m_Obj_BeamTop.SetActive(true);
                                }
                                else if (m_NoteData.m_Beam_1 != NoteBeamType.End)
                                {
                                    m_Obj_EighthTail.SetActive(true);
                                }
                            }                               
                        }
                        else
                        {
                            this.NoteHeadType = NoteHeadType.EighthRest;
                        }
                        break;

                    case NoteTimeType.Sixteenth:
                        if (this.NoteType == NoteType.Note)
                        {
                            this.NoteHeadType = NoteHeadType.Solid;
                            m_Obj_Stem.SetActive(true);

                            if (m_NoteData != null)
                            {
                                if (m_NoteData.m_Beam_1 == NoteBeamType.Begin || m_NoteData.m_Beam_1 == NoteBeamType.Continue)
                                {
                                    m_Obj_BeamTop.SetActive(true);
                                }
                                else if (m_NoteData.m_Beam_1 != NoteBeamType.End)
                                {
                                    m_Obj_SixteenthTail.SetActive(true);
                                }

                                // The second beam decides the middle beam: Begin, Continue and
                                // ForwardHook use the forward object, BackwardHook uses the
                                // mirrored one, and End adds nothing.
                                switch (m_NoteData.m_Beam_2)
                                {
                                    case NoteBeamType.End:
                                        break;
                                    case NoteBeamType.Continue:
                                    case NoteBeamType.Begin:
                                    case NoteBeamType.ForwardHook:
                                        m_Obj_BeamMiddle.SetActive(true);
                                        break;
                                    case NoteBeamType.BackwardHook:
                                        m_Obj_BeamMiddle_Back.SetActive(true);
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        else
                        {
                            this.NoteHeadType = NoteHeadType.SixteenthRest;
                        }
                        break;
                }
            }     

            // A down stem is moved 13 units left and flipped vertically. Each further assignment
            // shifts it another 13, so the setter should run once per note.
            if(m_NoteData.m_StemType == NoteStemType.Down)
            {
                m_Obj_Stem.transform.localPosition -= Vector3.right * 13f;
                m_Obj_Stem.transform.localScale = new Vector3(1, -1, 1);
            }
            // The dot follows m_IsDot for every branch that reaches this point, rests included.
            m_Dot.SetActive(m_NoteData.m_IsDot);
        }
    }

    public NoteStep NoteStep
    {
        get
        {
            return this._noteStep;
        }
        set
        {
            this._noteStep = value;

            if (this.NoteType == NoteType.Note)
            {
                float x = transform.localPosition.x;
                // One step equals 7.5 units and one octave equals 7 steps, or 52.5 units. An enum
                // value of 1 in octave 4 lands at y 0, and a value of 3 in octave 5 lands at 15 +
                // 52.5 = 67.5.
                float y = ((int)value - 1) * 7.5f + (m_NoteData.m_Octave - 4) * 7 * 7.5f;
                transform.localPosition = new Vector2(x, y);

                string _clipName = "";
                string _sharpMark = "";
                // By default the step name is moved by m_Alter. The branches below replace it when
                // an accidental or a positive alter is present.
                string _stepName = ((NoteStep)((int)value + m_NoteData.m_Alter)).ToString().ToLower();
                string _timeType = NoteTimeType.ToString().ToLower();
                // A sharp, or any positive alter, keeps the unaltered step name and adds "#".
                if (m_NoteData.m_Accidental == NoteAccidentalType.Sharp || m_NoteData.m_Alter > 0)
                {
                    _sharpMark = "#";
                    _stepName = value.ToString().ToLower();
                }
                else if(m_NoteData.m_Accidental == NoteAccidentalType.Flat)
                {
                    // A flat is spelled as "#" on the step below, so the clip name uses the sharp
                    // form.
                    _sharpMark = "#";
                    _stepName = ((NoteStep)((int)value - 1)).ToString().ToLower();
                }
                // Any nonzero alter adds "#", including a negative alter with no flat mark, which
                // then uses the step moved down by m_Alter.
                if (m_NoteData.m_Alter != 0)
                {
                    _sharpMark = "#";
                }
                // Only octaves 2 to 5 have a prefix. Other octaves leave the name empty. For
                // example, octave 3 at quarter value with no alteration gives "small_" plus the
                // lower-case step name plus "_quarter".
                if (m_NoteData.m_Octave == 2)
                {
                    _clipName = "great_" + _sharpMark + _stepName + "_" + _timeType;
                }
                else if (m_NoteData.m_Octave == 3)
                {
                    _clipName = "small_" + _sharpMark + _stepName + "_" + _timeType;
                }
                else if (m_NoteData.m_Octave == 4)
                {
                    _clipName = "one_" + _sharpMark + _stepName + "_" + _timeType;
                }
                else if (m_NoteData.m_Octave == 5)
                {
                    _clipName = "two_" + _sharpMark + _stepName + "_" + _timeType;
                }

                m_MyPitchClip = Utils.LoadClipByName(_clipName);

                // The frequency key is the unaltered step name followed by the octave number. If
                // the key is missing, the previous m_StandardHerzData stays.
                string _herz = value.ToString() + m_NoteData.m_Octave;
                if (DynamicNoteManager.instance.m_HerzDataDic.ContainsKey(_herz))
                {
                    m_StandardHerzData = DynamicNoteManager.instance.m_HerzDataDic[_herz];
                }

                switch (m_NoteData.m_Accidental)
                {
                    case NoteAccidentalType.Sharp:
                        m_Sharp.SetActive(true);
                        break;
                    case NoteAccidentalType.Flat:
                        m_Flat.SetActive(true);
                        break;
                    case NoteAccidentalType.Natural:
                        m_Natural.SetActive(true);
                        break;
                    default:
                        break;
                }

                // Notes at or below y 0, or at or above y 90, get extra lines under or over them.
                if (y <= 0 || y >= 90)
                {
                    // The count is the distance past the edge in 7.5-unit steps, with a minimum of
                    // 1. At y -15 that is 2, and at y 90 it is 0, which is raised to 1.
                    int _value = (int)Mathf.Clamp(Mathf.Abs(y >= 90 ? y - 90 : y) / 7.5f, 1, ushort.MaxValue);
                    if (_value > 1)
                    {
                        // A note that sits between lines, at an odd multiple of 7.5, loses one
                        // line. At y -22.5 the count of 3 drops to 2, while y -7.5 keeps its
                        // single line.
                        _value = _value - ((y / 7.5f % 2).Equals(0) ? 0 : 1);
                    }
                    
                    for (int i = 0; i < _value; i++)
                    {
                        RectTransform _route = Instantiate(m_SingleLinePrefab);
                        _route.name = _route.name.Replace("(Clone)", "");
                        _route.SetParent(transform);
                        _route.transform.localScale = Vector3.one;
                        // Lines are 15 units apart. They move up from a low note and down from a
                        // high note, with an extra 7.5 offset for notes between lines. At y -15
                        // the lines sit 0 and 15 above the note, and at y -22.5 they sit 7.5 and
                        // 22.5 above it.
                        _route.localPosition = (i * 15 + ((y / 7.5f % 2).Equals(0) ? 0 : 7.5f)) * (y <= 0 ? Vector3.up : y >= 90 ? Vector3.down : Vector3.zero );
                    }
                }
            }
            else
            {
                float x = transform.localPosition.x;
                // Rests ignore the step and sit at a fixed height of 45, halfway through the 0 to
                // 90 range.
                float y = 45f;
                transform.localPosition = new Vector2(x, y);
            }
        }
    }

    public Color Color
    {
        get
        {
            return this._color;
        }
        set
        {
            this._color = value;
            // Inactive children are included, so heads, tails and lines turned on later already
            // carry the color.
            List<Image> _allImages = new List<Image>(this.GetComponentsInChildren<Image>(true));
            List<Text> _allTexts = new List<Text>(this.GetComponentsInChildren<Text>(true));

            foreach (var item in _allImages)
            {
                item.color = value;
            }

            foreach (var item in _allTexts)
            {
                item.color = value;
            }
        }
    }

    public List<NoteHelper> m_MyGroupNoteList = new List<NoteHelper>();





    //********************************************** Main Methods **********************************************

    private void Update()
    {
        // Only the note whose ID matches the current singing note samples input, and only while
        // the manager is both playing and collecting singing data.
        if (DynamicNoteManager.instance.m_CurSingingNote != null && DynamicNoteManager.instance.m_CurSingingNote.m_NoteData.m_NoteID == m_NoteData.m_NoteID)
        {
            if (DynamicNoteManager.instance.m_IsPlaying && DynamicNoteManager.instance.m_IsGetSingData)
            {
                // m_MySingData is passed by ref and overwritten each frame before the score is
                // recomputed.
                ListenAndSing.GetHerzData(ListenAndSing.instance.m_AudioSource_UserData, ref m_MySingData);
                CalculateScore();

                if (DynamicNoteUIManager.instance.m_IsDebug)
                {
                    m_Text_SingData.text = m_MySingData.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Run on one note of a group. That note's stem direction is applied to every note in
    /// m_MyGroupNoteList, and stems only ever grow.
    /// </summary>
    public void UnifyStemHeight()
    {
        switch (m_NoteData.m_StemType)
        {
            case NoteStemType.Down:
                // The search starts at 90, so a note above 90 in a down group never becomes the
                // reference.
                float _lowestVal = 90;
                for (int i = 0; i < m_MyGroupNoteList.Count; i++)
                {
                    if (m_MyGroupNoteList[i].transform.localPosition.y < _lowestVal)
                    {
                        _lowestVal = m_MyGroupNoteList[i].transform.localPosition.y;
                    }
                }
                for (int i = 0; i < m_MyGroupNoteList.Count; i++)
                {
                    // Each down stem grows by its height above the lowest note. With notes at 30
                    // and 45, the second stem grows by 15 and the first by 0.
                    m_MyGroupNoteList[i].m_Obj_Stem.GetComponent<RectTransform>().sizeDelta += Vector2.up * (m_MyGroupNoteList[i].transform.localPosition.y - _lowestVal);
                }
                break;
            case NoteStemType.Null:
            case NoteStemType.Up:
                // The search starts at 0, so notes below 0 never become the reference. Null stems
                // are treated as up.
                float _highestVal = 0;
                for (int i = 0; i < m_MyGroupNoteList.Count; i++)
                {
                    if (m_MyGroupNoteList[i].transform.localPosition.y > _highestVal)
                    {
                        _highestVal = m_MyGroupNoteList[i].transform.localPosition.y;
                    }
                }
                for (int i = 0; i < m_MyGroupNoteList.Count; i++)
                {
                    // Each up stem grows by its distance below the highest note, so all stem tips
                    // reach that note's height.
                    m_MyGroupNoteList[i].m_Obj_Stem.GetComponent<RectTransform>().sizeDelta += Vector2.up * (_highestVal - m_MyGroupNoteList[i].transform.localPosition.y);
                }
                break;
            default:
                break;
        }
    }

    public void GenerateTail(NoteHelper _noteHelper)
    {
        if (_noteHelper == null)
        {
            return;
        }
        // A note with neither beam level set keeps its beam objects as they are.
        if(m_NoteData.m_Beam_1 == NoteBeamType.Null && m_NoteData.m_Beam_2 == NoteBeamType.Null)
        {
            return;
        }
        // The beam length is the horizontal distance to the given note, and the sign is dropped by
        // Mathf.Abs, so either neighbour gives the same length.
        float _len = transform.localPosition.x - _noteHelper.transform.localPosition.x;
        RectTransform _beam_1 = m_Obj_BeamTop.GetComponent<RectTransform>();
        _beam_1.sizeDelta = new Vector2(Mathf.Abs(_len), _beam_1.sizeDelta.y);
        RectTransform _beam_2 = m_Obj_BeamMiddle.GetComponent<RectTransform>();
        RectTransform _beam_2_back = m_Obj_BeamMiddle_Back.GetComponent<RectTransform>();
        switch (m_NoteData.m_Beam_2)
        {
            case NoteBeamType.Begin:
            case NoteBeamType.Continue:
                _beam_2.sizeDelta = new Vector2(Mathf.Abs(_len), _beam_2.sizeDelta.y);
                break;
            case NoteBeamType.ForwardHook:
                // Hooks are short stubs with a fixed width of 10, whatever the distance.
                _beam_2.sizeDelta = new Vector2(10f, _beam_2.sizeDelta.y);
                break;
            case NoteBeamType.BackwardHook:
                _beam_2_back.sizeDelta = new Vector2(10f, _beam_2_back.sizeDelta.y);
                break;
            case NoteBeamType.End:
                break;
            default:
                break;
        }
    }

    public void PlayPitchClip(bool _isMute, Transform _parent)
    {
        // Rests and Null notes return before being marked as played.
        if (m_NoteData.m_NoteType == NoteType.Rest || m_NoteData.m_NoteType == NoteType.Null)
        {
            return;
        }

        m_IsPlayed = true;

        if (_isMute)
        {
            return;
        }

        // A temporary object named after the step is placed at the origin of _parent and carries
        // its own AudioSource.
        GameObject _obj = new GameObject(NoteStep.ToString());
        _obj.transform.SetParent(_parent);
        _obj.transform.localPosition = Vector3.zero;
        AudioSource _as = _obj.AddComponent<AudioSource>();
        _as.volume = float.MaxValue;
        _as.reverbZoneMix = 1;
        _as.spatialBlend = float.MinValue;
        _as.bypassEffects = true;
        _as.bypassListenerEffects = true;
        _as.priority = 0;
        _as.minDistance = 10;
        _as.maxDistance = 10;
        _as.rolloffMode = AudioRolloffMode.Linear;
        _as.playOnAwake = false;
        _as.loop = false;

        _as.clip = m_MyPitchClip;
        _as.Play();

        // A note with no clip for its name makes no sound, and its object goes at once.
        Destroy(_obj, m_MyPitchClip != null ? m_MyPitchClip.length : 0);
    }

    private void CalculateScore()
    {
        // With no reference frequency the method returns at once, so m_MyScore and the marker keep
        // their last values.
        if (m_StandardHerzData <= 0)
        {
            return;
        }
        // The score is 100 minus the percentage error, floored at 0. A reference of 440 and a sung
        // 396 give an error of 44/440 = 0.1, so the score is 90 and the level is -0.1.
        m_MyScore = (int)((1 - Mathf.Clamp01(Mathf.Abs(m_StandardHerzData - m_MySingData) / m_StandardHerzData)) * 100);
        m_MySingLevel = Mathf.Clamp((m_MySingData - m_StandardHerzData) / m_StandardHerzData, -1f, 1f);

        // The marker is blue below -0.8, meaning sung under 0.2 of the reference, green from -0.8
        // to 0.8, and yellow above 0.8, meaning sung over 1.8 of the reference.
        if (m_MySingLevel >= -1 && m_MySingLevel < -0.8f)
        {
            m_TestSign.color = Color.blue;
        }
        else if (m_MySingLevel >= -0.8f && m_MySingLevel <= 0.8f)
        {
            m_TestSign.color = Color.green;
        }
        else
        {
            m_TestSign.color = Color.yellow;
        }
    }
}
