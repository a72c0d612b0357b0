/*
 * Builds a scrolling staff of notes from either a MusicXML score or a generated note list, times
 * each note in seconds, and drives playback and sing tracking every frame. CreateDynamicNotes
 * parses or copies NoteData, pads a short first measure with a hidden rest, then instantiates
 * measure and note prefabs under a parent, placing notes left to right by duration and linking
 * ties, slurs, tuplets and tails as it goes. Each note's start time is accumulated into m_MyTime,
 * and the running sum becomes m_CurPlayWholeTime. Update then advances m_CurPlayTime, triggers
 * notes whose time has passed and picks the note being sung. The static entry points all work
 * through the instance set in Awake and the lists held by DynamicNoteUIManager, so Awake must run
 * before any of them.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;

public class DynamicNoteManager : MonoBehaviour
{
    /// <summary>
    /// Singleton assigned in Awake. Every static method below reads and writes its fields, so none
    /// of them may run before this component has awoken; a second component would overwrite the
    /// reference.
    /// </summary>
    public static DynamicNoteManager instance;

    /// <summary>
    /// Static, so the mute choice is shared rather than per instance, and it is passed to every
    /// PlayPitchClip call.
    /// </summary>
    public static bool s_IsMute;
    /// <summary>
    /// Playback position in seconds. Update advances it by frame time while m_IsPlaying and clamps
    /// it to [0, m_CurPlayWholeTime], so it stops at the end instead of running past the last note.
    /// </summary>
    public float m_CurPlayTime;
    /// <summary>
    /// Total score length in seconds, summed from note durations during layout. It stays 0 when no
    /// parent was given, because timing is only accumulated inside the layout loop.
    /// </summary>
    public float m_CurPlayWholeTime;
    public bool m_IsPlaying = false;
    /// <summary>
    /// When true, GetSingDatas updates m_CurSingingNote on every frame during playback.
    /// </summary>
    public bool m_IsGetSingData = false;
    public NoteHelper m_CurSingingNote;
    /// <summary>
    /// Equal-tempered frequencies keyed by step plus octave, such as "C#4", filled once by
    /// InitHerzDic for octaves 3 to 5, which gives 36 entries.
    /// </summary>
    public Dictionary<string, float> m_HerzDataDic = new Dictionary<string, float>();
    public AudioListener m_SceneAudioListener;
    public int m_Beats;
    public int m_BeatType;
    /// <summary>
    /// Length of one measure in duration units, at 1920 per whole note scaled by the time
    /// signature: 4/4 gives 1920/4*4 = 1920 and 6/8 gives 1920/8*6 = 1440. Note durations are
    /// divided by this to get both x offsets and seconds.
    /// </summary>
    public float m_MeasureLength;
    /// <summary>
    /// Number of measures built by the list overload of CreateDynamicNotes, which clamps it to
    /// 2..21 before use.
    /// </summary>
    public int m_StageLevel;

    public static string MusicXMLPath
    {
        get
        {
            // Chooses between a local relative folder and a remote base path; CreateDynamicNotes
            // appends the file name and the ".musicxml" extension.
            if (DataManager.instance.m_IsLocalLoad)
            {
                return "LocalResources/MusicXML/";
            }
            else
            {
                return "https://cdn.example/Jsons/Clairaudience/MusicXML/";
            }
        }
    }

    /// <summary>
    /// Notes of the current score in playback order, including any padding rest inserted at index
    /// 0; replaced on every CreateDynamicNotes call.
    /// </summary>
    public List<NoteData> m_OriginalNoteDataList = new List<NoteData>();
    public bool m_IsDebug;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // In debug mode the panel is shown and the score named "Test" is loaded at 96 bpm and 0.8
        // scale, with no other caller needed.
        if (m_IsDebug)
        {
            DynamicNoteUIManager.instance.m_Panel_DynamicNoteRoot.SetActive(m_IsDebug);
            CreateDynamicNotes(
                "Test",
                96,
                DynamicNoteUIManager.instance.m_NotesParent
                , 0.8f);
        }
        // Runs once per component; a second call would throw, because Dictionary.Add rejects keys
        // that are already present.
        InitHerzDic();
    }

    void Update()
    {
        if (m_IsPlaying)
        {
            m_CurPlayTime = Mathf.Clamp(m_CurPlayTime + Time.deltaTime, 0, m_CurPlayWholeTime);
        }
        // The display is refreshed on every frame, so a paused or stopped position still shows.
        DynamicNoteUIManager.DisplayCurPlayTime(m_CurPlayTime);

        // Both calls return at once unless m_IsPlaying is set.
        PlayDynamicNotes();
        GetSingDatas();
    }

    /// <summary>
    /// Loads the named MusicXML file asynchronously and builds the staff inside the download
    /// callback, so nothing on the instance changes until the download completes. The callback
    /// clears old notes, reads the time signature, derives measure length and seconds per measure,
    /// parses notes, pads a pickup measure, then lays out. With a null _parent only the note data
    /// and time signature are stored, and the total time stays 0.
    /// </summary>
    public static void CreateDynamicNotes(string _fileName, int _bpm, RectTransform _parent, float _scale = 1, float _yPos = 0)
    {
        DataManager.DownloadFileString(MusicXMLPath + _fileName + ".musicxml", (string strData) =>
        {
            DynamicNoteUIManager.ClearNoteHelperList();
            // The out parameters write straight into the instance fields; a first measure without
            // a time signature leaves both at 0.
            GetBeatInfo(strData, out instance.m_Beats, out instance.m_BeatType);
            // Must be set before IsTheUpbeat, which compares against it.
            instance.m_MeasureLength = 1920f / instance.m_BeatType * instance.m_Beats;
            // Seconds per beat: at 96 bpm, 60/96 = 0.625 s, so a 4-beat measure lasts 2.5 s.
            float _perBeatPpmToSecond = 60f / _bpm;
            DynamicNoteUIManager.instance.m_TimePerMeasure = _perBeatPpmToSecond * instance.m_Beats;

            float _WholeTime = 0;
            int _measureCount;
            // _measureCount is the number of measure elements, and it sets how many measure
            // objects are built below.
            instance.m_OriginalNoteDataList = GetDataList(strData, out _measureCount);
            // A first measure whose non-chord durations sum to less than m_MeasureLength is
            // treated as a pickup. For example, 4/4 with three quarters of 480 totals 1440, so a
            // rest of 1920 - 1440 = 480 is prepended to fill the bar.
            if (IsTheUpbeat(instance.m_OriginalNoteDataList))
            {
                short _totalDuration = 0;
                foreach (var _item in instance.m_OriginalNoteDataList)
                {
                    if (_item.m_MeasureIndex == 1 && !_item.m_IsChord)
                    {
                        _totalDuration += _item.m_Duration;
                    }
                }
                NoteData _noteData = new NoteData();
                _noteData.m_NoteType = NoteType.Rest;
                _noteData.m_Duration = (short)(instance.m_MeasureLength - _totalDuration);
                _noteData.m_MeasureIndex = 1;
                // Octave 101 tags this padding rest; the layout loop deactivates any note object
                // that carries it, so the rest takes up time and space without showing.
                _noteData.m_Octave = 101;
                instance.m_OriginalNoteDataList.Insert(0, _noteData);
            }

            if (_parent != null)
            {
                float _width = DynamicNoteUIManager.instance.m_MeasurePrefab.Width;
                float _height = DynamicNoteUIManager.instance.m_MeasurePrefab.Height;
                float _moveWidth = DynamicNoteUIManager.instance.m_MeasurePrefab.NoteParentWidth;

                // The width covers every measure plus 350: measures begin at x = 300 below, which
                // leaves 50 to spare after the last one.
                _parent.sizeDelta = new Vector2(_width * _measureCount + 350, _height);

                // These hold an open tie, slur or tuplet start and live outside the measure loop,
                // so a start in one measure can be closed by a note in the next.
                NoteHelper _lastTieNote = null;
                NoteHelper _lastSlurNote = null;
                NoteHelper _lastTupletNote = null;
                for (int i = 0; i < _measureCount; i++)
                {
                    MeasureHelper _newMeasure = Instantiate<MeasureHelper>(DynamicNoteUIManager.instance.m_MeasurePrefab);
                    // Only the first measure gets the time signature and key fifths, and only the
                    // last gets the final bar line; with a single measure the first branch wins
                    // and no final line is set.
                    if (i == 0)
                    {
                        _newMeasure.IsShowHead = true;
                        _newMeasure.Beats = instance.m_Beats;
                        _newMeasure.BeatType = instance.m_BeatType;
                        _newMeasure.Fifth = GetFifthsInfo(strData);
                    }
                    else if (i == _measureCount - 1)
                    {
                        _newMeasure.IsShowFinalEndLine = true;
                    }
                    // Unity appends "(Clone)" to instantiated names; this replaces it with the
                    // 1-based index, e.g. "[3]" for the third measure.
                    _newMeasure.name = _newMeasure.name.Replace("(Clone)", "[" + (i + 1) + "]");
                    _newMeasure.transform.SetParent(_parent);
                    _newMeasure.transform.localScale = Vector3.one;
                    _newMeasure.GetComponent<RectTransform>().sizeDelta = new Vector2(_width, _height);
                    _newMeasure.transform.localPosition = new Vector3(_width * i + 300, _height * 0 + _yPos);
                    // Number is 1-based so it matches the m_MeasureIndex values read from the
                    // score's measure number attributes.
                    _newMeasure.Number = i + 1;
                    _newMeasure.Color = Color.black;
                    DynamicNoteUIManager.instance.m_MeasureHelperList.Add(_newMeasure);

                    NoteHelper _lastNote = null;
                    int _noteIndex = 1;
                    // The whole list is scanned for each measure, so notes are taken in list
                    // order; the cumulative times below rise correctly only while the list is
                    // ordered by measure.
                    for (int j = 0; j < instance.m_OriginalNoteDataList.Count; j++)
                    {
                        // Entries with a Null step or a Null type, such as elements that carry
                        // only a duration, are skipped: they get no object, no position and no
                        // time.
                        if (instance.m_OriginalNoteDataList[j].m_MeasureIndex == _newMeasure.Number &&
                            instance.m_OriginalNoteDataList[j].m_NoteStep != NoteStep.Null &&
                            instance.m_OriginalNoteDataList[j].m_NoteTimeType != NoteTimeType.Null)
                        {
                            NoteHelper _newNote = Instantiate<NoteHelper>(DynamicNoteUIManager.instance.m_NotePrefab);
                            _newNote.name = _newNote.name.Replace("(Clone)", "[" + _noteIndex + "]");
                            _newNote.m_NoteData = instance.m_OriginalNoteDataList[j];
                            _newNote.m_IsChord = instance.m_OriginalNoteDataList[j].m_IsChord;
                            _newNote.transform.SetParent(_newMeasure.m_NotesParent);
                            _newNote.transform.localScale = Vector3.one;
                            // Reset to zero first so that the x offset added below becomes the
                            // note's full position within the measure.
                            _newNote.transform.localPosition = Vector3.zero;
                            _newNote.NoteType = instance.m_OriginalNoteDataList[j].m_NoteType;
                            _newNote.NoteTimeType = instance.m_OriginalNoteDataList[j].m_NoteTimeType;
                            _newNote.NoteStep = instance.m_OriginalNoteDataList[j].m_NoteStep;
                            _newNote.m_TestSign.rectTransform.sizeDelta = 18 * Vector2.one;
                            // With local y just set to 0, the sign and the sing text sit 1.5
                            // measure heights above the note, e.g. 300 for a height of 200.
                            _newNote.m_TestSign.transform.localPosition = (_height * 1.5f - _newNote.transform.localPosition.y) * Vector3.up;
                            _newNote.m_Text_SingData.transform.localPosition = (_height * 1.5f - _newNote.transform.localPosition.y) * Vector3.up;
                            if (_newNote.m_NoteData.m_Octave == 101)
                            {
                                _newNote.gameObject.SetActive(false);
                            }

                            float _xPos = 0;
                            if (_lastNote != null)
                            {
                                // The next x is the previous note's x plus its share of the note
                                // area: a quarter of 480 in a 1920 measure with a NoteParentWidth
                                // of 400 moves 480/1920*400 = 100 to the right.
                                _xPos = _lastNote.m_NoteData.m_Duration / instance.m_MeasureLength * _moveWidth + _lastNote.transform.localPosition.x;
                                // Chord members stack on the previous head's x; when the steps
                                // differ by exactly one the heads would overlap, so this one is
                                // pushed 16 to the side.
                                if (_newNote.m_IsChord)
                                {
                                    if (Mathf.Abs(_newNote.NoteStep - _lastNote.NoteStep) == 1)
                                    {
                                        _xPos = _lastNote.transform.localPosition.x + 16;
                                    }
                                    else
                                    {
                                        _xPos = _lastNote.transform.localPosition.x;
                                    }
                                }
                            }

                            // Time uses the previous list entry's duration rather than
                            // _lastNote's, so entry j starts when entry j-1 ends. Chord entries
                            // skip the sum and share the start of the note they sound with. Entry
                            // 0 keeps its default m_MyTime.
                            if (j - 1 >= 0)
                            {
                                // Seconds = duration / measure length * seconds per measure; at 96
                                // bpm in 4/4 a 480 quarter lasts 480/1920*2.5 = 0.625 s.
                                float _lastNoteTime = instance.m_OriginalNoteDataList[j - 1].m_Duration / instance.m_MeasureLength * _perBeatPpmToSecond * instance.m_Beats;
                                if (!instance.m_OriginalNoteDataList[j].m_IsChord)
                                {
                                    _WholeTime += _lastNoteTime;
                                }
                                _newNote.m_MyTime = _WholeTime;
                            }

                            // The last entry also adds its own duration, so _WholeTime ends at the
                            // end of the score rather than at the start of its final note.
                            if (j == instance.m_OriginalNoteDataList.Count - 1)
                            {
                                _WholeTime += instance.m_OriginalNoteDataList[j].m_Duration / instance.m_MeasureLength * _perBeatPpmToSecond * instance.m_Beats;
                            }

                            // A whole rest ignores the running x and is placed 0.46 of the measure
                            // width in, near the middle of the bar.
                            if (_newNote.NoteType == NoteType.Rest && _newNote.NoteTimeType == NoteTimeType.Whole)
                            {
                                _newNote.transform.localPosition += Vector3.right * _width * 0.46f;
                            }
                            else
                            {
                                _newNote.transform.localPosition += Vector3.right * _xPos;
                            }

                            // Only one tie is tracked at a time: a Start that arrives while
                            // another tie is open is not recorded, and the open tie waits for the
                            // next Stop.
                            if (_lastTieNote != null)
                            {
                                if (_newNote.m_NoteData.m_TieType == NoteTieType.Stop)
                                {
                                    switch (_lastTieNote.m_NoteData.m_TieOrientation)
                                    {
                                        case NoteTieOrientation.Under:
                                            _lastTieNote.m_Tie_Under.SetActive(true);
                                            RectTransform _tieRecUnder = _lastTieNote.m_Tie_Under.GetComponent<RectTransform>();
                                            // The tie graphic belongs to the start note and is
                                            // stretched to the horizontal distance between the two
                                            // heads.
                                            float _widthUnder = Mathf.Abs(_newNote.transform.localPosition.x - _lastTieNote.transform.localPosition.x);
                                            float _heightUnder = _tieRecUnder.sizeDelta.y;
                                            _tieRecUnder.sizeDelta = new Vector2(_widthUnder, _heightUnder);
                                            break;
                                        case NoteTieOrientation.Above:
                                        case NoteTieOrientation.Over:
                                            _lastTieNote.m_Tie_Above.SetActive(true);
                                            RectTransform _tieRecAbove = _lastTieNote.m_Tie_Above.GetComponent<RectTransform>();
                                            float _widthAbove = Mathf.Abs(_newNote.transform.localPosition.x - _lastTieNote.transform.localPosition.x);
                                            float _heightAbove = _tieRecAbove.sizeDelta.y;
                                            _tieRecAbove.sizeDelta = new Vector2(_widthAbove, _heightAbove);
                                            break;
                                        default:
                                            break;
                                    }
                                    _lastTieNote = null;
                                }
                            }
                            else
                            {
                                if (_newNote.m_NoteData.m_TieType == NoteTieType.Start)
                                {
                                    _lastTieNote = _newNote;
                                }
                            }

                            // A slur is drawn on the open start note when this note carries a Stop
                            // slur with the same nonzero number. Positions are compared in world
                            // space and divided by the canvas scale, which gives a width in canvas
                            // units; the parent's own _scale is applied only after layout, so it
                            // does not affect this width.
                            if (_lastSlurNote != null)
                            {
                                float _scaleRate = UIManager.instance.m_Canvas_DynamicNote.GetComponent<RectTransform>().localScale.x;
                                foreach (var _lastSlurData in _lastSlurNote.m_NoteData.m_SlurList)
                                {
                                    foreach (var _thisSlurData in _newNote.m_NoteData.m_SlurList)
                                    {
                                        // Once the open slur has been released, the rest of
                                        // this note's slurs have nothing to close.
                                        if (_lastSlurNote == null)
                                        {
                                            break;
                                        }
                                        if (_thisSlurData.m_Type == NoteSlurType.Stop && _thisSlurData.m_Number != 0)
                                        {
                                            if (_lastSlurData.m_Number == _thisSlurData.m_Number)
                                            {
                                                switch (_lastSlurData.m_Orientation)
                                                {
                                                    case NoteSlurOrientation.Under:
                                                    case NoteSlurOrientation.Below:
                                                        //这种方式是挂在逻辑对象上
                                                        GameObject _slurUnder = Instantiate<GameObject>(_lastSlurNote.m_SlurPrefab_Under);
                                                        // Parented to the start note with a zeroed anchored
                                                        // position, so the slur begins at that note and
                                                        // extends by the width set below.
                                                        _slurUnder.transform.SetParent(_lastSlurNote.transform);
                                                        _slurUnder.transform.localScale = Vector3.one;
                                                        RectTransform _recUnder = _slurUnder.GetComponent<RectTransform>();
                                                        _recUnder.anchoredPosition3D = Vector3.zero;
                                                        float _widthUnder = Mathf.Abs(_newNote.transform.position.x - _lastSlurNote.transform.position.x) / _scaleRate;
                                                        float _heightUnder = _recUnder.sizeDelta.y;
                                                        _recUnder.sizeDelta = new Vector2(_widthUnder, _heightUnder);
                                                        break;

                                                    case NoteSlurOrientation.Above:
                                                    case NoteSlurOrientation.Over:
                                                        //这种方式是挂在逻辑对象上
                                                        GameObject _slurAbove = Instantiate<GameObject>(_lastSlurNote.m_SlurPrefab_Above);
                                                        _slurAbove.transform.SetParent(_lastSlurNote.transform);
                                                        _slurAbove.transform.localScale = Vector3.one;
                                                        RectTransform _recAbove = _slurAbove.GetComponent<RectTransform>();
                                                        _recAbove.anchoredPosition3D = Vector3.zero;
                                                        float _widthAbove = Mathf.Abs(_newNote.transform.position.x - _lastSlurNote.transform.position.x) / _scaleRate;
                                                        float _heightAbove = _recAbove.sizeDelta.y;
                                                        _recAbove.sizeDelta = new Vector2(_widthAbove, _heightAbove);
                                                        break;

                                                    default:
                                                        break;
                                                }
                                            }
                                        }
                                        // The open slur is released when this slur's number equals
                                        // the count of slurs on the start note. For example, a
                                        // start note with one slur is released by any slur
                                        // numbered 1 here, whatever its type.
                                        if (_lastSlurNote.m_NoteData.m_SlurList.Count == _thisSlurData.m_Number)
                                        {
                                            _lastSlurNote = null;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A new slur opens only when none is open and this note's first
                                // slur entry is a Start; later entries in the list are not
                                // checked.
                                if (_newNote.m_NoteData.m_SlurList != null)
                                {
                                    if (_newNote.m_NoteData.m_SlurList.Count > 0)
                                    {
                                        if (_newNote.m_NoteData.m_SlurList[0].m_Type == NoteSlurType.Start)
                                        {
                                            _lastSlurNote = _newNote;
                                        }
                                    }
                                }
                            }

                            // Tuplets follow the same one-open-at-a-time rule as ties. The bracket
                            // is drawn on the start note, and its number comes from the Stop
                            // note's actual-notes value.
                            if (_lastTupletNote != null)
                            {
                                if (_newNote.m_NoteData.m_TupletType == TupletType.Stop)
                                {
                                    switch (_lastTupletNote.m_NoteData.m_TupletOrientation)
                                    {
                                        case TupletOrientation.Above:
                                            _lastTupletNote.m_TupletHelper.IsEnabled = true;
                                            _lastTupletNote.m_TupletHelper.Orientation = TupletOrientation.Above;
                                            _lastTupletNote.m_TupletHelper.TupletNum = _newNote.m_NoteData.m_TupletNum;
                                            _lastTupletNote.m_TupletHelper.Width = Mathf.Abs(_newNote.transform.localPosition.x - _lastTupletNote.transform.localPosition.x);
                                            // The offset is the start note's stem height plus 15,
                                            // the same for both placements.
                                            _lastTupletNote.m_TupletHelper.AdjustPositionY = _lastTupletNote.StemHeight + 15;
                                            break;

                                        case TupletOrientation.Below:
                                            _lastTupletNote.m_TupletHelper.IsEnabled = true;
                                            _lastTupletNote.m_TupletHelper.Orientation = TupletOrientation.Below;
                                            _lastTupletNote.m_TupletHelper.TupletNum = _newNote.m_NoteData.m_TupletNum;
                                            _lastTupletNote.m_TupletHelper.Width = Mathf.Abs(_newNote.transform.localPosition.x - _lastTupletNote.transform.localPosition.x);
                                            _lastTupletNote.m_TupletHelper.AdjustPositionY = _lastTupletNote.StemHeight + 15;
                                            break;

                                        default:
                                            break;
                                    }
                                    _lastTupletNote = null;
                                }
                            }
                            else
                            {
                                if (_newNote.m_NoteData.m_TupletType == TupletType.Start)
                                {
                                    _lastTupletNote = _newNote;
                                }
                            }

                            if (_lastNote != null)
                            {
                                // Tails are generated from the previous note to this one only
                                // after this note's x is final, and only within a measure, since
                                // _lastNote resets for each measure.
                                _lastNote.GenerateTail(_newNote);
                            }
                            _newNote.Color = Color.black;
                            _newNote.m_TestSign.color = Color.white;
                            _lastNote = _newNote;
                            _noteIndex++;
                            DynamicNoteUIManager.instance.m_NoteHelperList.Add(_newNote);
                        }
                    }
                }

                // Grouping and tail-height unification run once, after every note object is in
                // m_NoteHelperList.
                DynamicNoteUIManager.CreateNoteGroup();
                DynamicNoteUIManager.UnifyNoteTailHeight();
                // Scale is applied last, so all positions and widths above are computed at scale
                // 1.
                _parent.transform.localScale = Vector3.one * _scale;
            }
            // Stored on both the manager, which clamps playback to it, and the UI.
            instance.m_CurPlayWholeTime = _WholeTime;
            DynamicNoteUIManager.SetPlayWholeTime(_WholeTime);
        });
    }

    /// <summary>
    /// Synchronous overload for a ready-made note list, always in 4/4 with no key signature. It
    /// builds m_StageLevel measures however many measures the list spans, and notes whose measure
    /// index lies outside 1..m_StageLevel get no object. The caller's list is copied, so inserting
    /// a padding rest leaves it unchanged.
    /// </summary>
    public static void CreateDynamicNotes(List<NoteData> _dataList, int _bpm, RectTransform _parent, float _scale = 1, float _yPos = 0)
    {
        // Clamped before use because it sets both the parent width and the measure count.
        instance.m_StageLevel = Mathf.Clamp(instance.m_StageLevel, 2, 21);

        DynamicNoteUIManager.ClearNoteHelperList();
        instance.m_Beats = 4;
        instance.m_BeatType = 4;
        // The fixed 4/4 gives 1920, so the gap cases below are an eighth of 240, a quarter of 480
        // and a half of 960.
        instance.m_MeasureLength = 1920f / instance.m_BeatType * instance.m_Beats;
        float _perBeatPpmToSecond = 60f / _bpm;
        DynamicNoteUIManager.instance.m_TimePerMeasure = _perBeatPpmToSecond * instance.m_Beats;

        float _WholeTime = 0;
        instance.m_OriginalNoteDataList = new List<NoteData>(_dataList);
        if (IsTheUpbeat(instance.m_OriginalNoteDataList))
        {
            short _totalDuration = 0;
            foreach (var _item in instance.m_OriginalNoteDataList)
            {
                if (_item.m_MeasureIndex == 1)
                {
                    _totalDuration += _item.m_Duration;
                }
            }
            NoteData _noteData = new NoteData();
            _noteData.m_NoteType = NoteType.Rest;
            // The gap must be exactly one of these three values: measure 1 holding a half and a
            // quarter (960 + 480) leaves 480 and gets a quarter rest. Any other gap leaves the
            // rest with its default type and duration.
            switch (instance.m_MeasureLength - _totalDuration)
            {
                case 1920 / 16 * 2:
                    _noteData.m_NoteTimeType = NoteTimeType.Eighth;
                    _noteData.m_Duration = 1920 / 16 * 2;
                    break;

                case 1920 / 16 * 4:
                    _noteData.m_NoteTimeType = NoteTimeType.Quarter;
                    _noteData.m_Duration = 1920 / 16 * 4;
                    break;

                case 1920 / 16 * 8:
                    _noteData.m_NoteTimeType = NoteTimeType.Half;
                    _noteData.m_Duration = 1920 / 16 * 8;
                    break;

                default:
                    break;
            }
            _noteData.m_MeasureIndex = 1;
            _noteData.m_Octave = 101;
            instance.m_OriginalNoteDataList.Insert(0, _noteData);
        }

        if (_parent != null)
        {
            float _width = DynamicNoteUIManager.instance.m_MeasurePrefab.Width;
            float _height = DynamicNoteUIManager.instance.m_MeasurePrefab.Height;
            float _moveWidth = DynamicNoteUIManager.instance.m_MeasurePrefab.NoteParentWidth;

            // Uses the stage level as the measure count, with the same 300 offset and 350 extra
            // width as the file overload.
            _parent.sizeDelta = new Vector2(_width * instance.m_StageLevel + 350, _height);
            for (int i = 0; i < instance.m_StageLevel; i++)
            {
                MeasureHelper _newMeasure = Instantiate<MeasureHelper>(DynamicNoteUIManager.instance.m_MeasurePrefab);
                if (i == 0)
                {
                    _newMeasure.IsShowHead = true;
                    _newMeasure.Beats = instance.m_Beats;
                    _newMeasure.BeatType = instance.m_BeatType;
                }
                else if (i == instance.m_StageLevel - 1)
                {
                    _newMeasure.IsShowFinalEndLine = true;
                }
                _newMeasure.name = _newMeasure.name.Replace("(Clone)", "[" + (i + 1) + "]");
                _newMeasure.transform.SetParent(_parent);
                _newMeasure.transform.localScale = Vector3.one;
                _newMeasure.GetComponent<RectTransform>().sizeDelta = new Vector2(_width, _height);
                _newMeasure.transform.localPosition = new Vector3(_width * i + 300, _height * 0 + _yPos);
                _newMeasure.Number = i + 1;
                _newMeasure.Color = Color.black;
                DynamicNoteUIManager.instance.m_MeasureHelperList.Add(_newMeasure);

                NoteHelper _lastNote = null;
                int _noteIndex = 1;
                for (int j = 0; j < instance.m_OriginalNoteDataList.Count; j++)
                {
                    // There is no Null filter here: every entry in this measure gets an object,
                    // and chord members advance x like any other note.
                    if (instance.m_OriginalNoteDataList[j].m_MeasureIndex == _newMeasure.Number)
                    {
                        NoteHelper _newNote = Instantiate<NoteHelper>(DynamicNoteUIManager.instance.m_NotePrefab);
                        _newNote.name = _newNote.name.Replace("(Clone)", "[" + _noteIndex + "]");
                        _newNote.m_NoteData = instance.m_OriginalNoteDataList[j];
                        _newNote.m_IsChord = instance.m_OriginalNoteDataList[j].m_IsChord;
                        _newNote.transform.SetParent(_newMeasure.m_NotesParent);
                        _newNote.transform.localScale = Vector3.one;
                        _newNote.transform.localPosition = Vector3.zero;
                        _newNote.NoteType = instance.m_OriginalNoteDataList[j].m_NoteType;
                        _newNote.NoteTimeType = instance.m_OriginalNoteDataList[j].m_NoteTimeType;
                        _newNote.NoteStep = instance.m_OriginalNoteDataList[j].m_NoteStep;
                        _newNote.m_TestSign.rectTransform.sizeDelta = 18 * Vector2.one;
                        _newNote.m_TestSign.transform.localPosition = (_height * 1.5f - _newNote.transform.localPosition.y) * Vector3.up;
                        _newNote.m_Text_SingData.transform.localPosition = (_height * 1.5f - _newNote.transform.localPosition.y) * Vector3.up;
                        if (_newNote.m_NoteData.m_Octave == 101)
                        {
                            _newNote.gameObject.SetActive(false);
                        }

                        float _xPos = 0;
                        if (_lastNote != null)
                        {
                            _xPos = _lastNote.m_NoteData.m_Duration / instance.m_MeasureLength * _moveWidth + _lastNote.transform.localPosition.x;
                        }

                        // Chord entries neither add time nor receive m_MyTime, and the final
                        // duration is added only when the last entry is not a chord.
                        if (!instance.m_OriginalNoteDataList[j].m_IsChord)
                        {
                            if (j - 1 >= 0)
                            {
                                _WholeTime += instance.m_OriginalNoteDataList[j - 1].m_Duration / instance.m_MeasureLength * _perBeatPpmToSecond * instance.m_Beats;
                                _newNote.m_MyTime = _WholeTime;
                            }

                            if (j == instance.m_OriginalNoteDataList.Count - 1)
                            {
                                _WholeTime += instance.m_OriginalNoteDataList[j].m_Duration / instance.m_MeasureLength * _perBeatPpmToSecond * instance.m_Beats;
                            }
                        }

                        if (_newNote.NoteType == NoteType.Rest && _newNote.NoteTimeType == NoteTimeType.Whole)
                        {
                            _newNote.transform.localPosition += Vector3.right * _width * 0.46f;
                        }
                        else
                        {
                            _newNote.transform.localPosition += Vector3.right * _xPos;
                        }

                        // Ties here link only consecutive notes in the same measure: a Start on
                        // the previous note draws its tie to this one, with a width of this x
                        // minus that x.
                        if (_lastNote != null)
                        {
                            _lastNote.GenerateTail(_newNote);
                            if (_lastNote.m_NoteData.m_TieType == NoteTieType.Start)
                            {
                                switch (_lastNote.m_NoteData.m_TieOrientation)
                                {
                                    case NoteTieOrientation.Under:
                                        _lastNote.m_Tie_Under.SetActive(true);
                                        RectTransform _recUnder = _lastNote.m_Tie_Under.GetComponent<RectTransform>();
                                        float _widthUnder = _newNote.transform.localPosition.x - _lastNote.transform.localPosition.x;
                                        float _heightUnder = _recUnder.sizeDelta.y;
                                        _recUnder.sizeDelta = new Vector2(_widthUnder, _heightUnder);
                                        break;
                                    case NoteTieOrientation.Above:
                                        _lastNote.m_Tie_Above.SetActive(true);
                                        RectTransform _recAbove = _lastNote.m_Tie_Above.GetComponent<RectTransform>();
                                        float _widthAbove = _newNote.transform.localPosition.x - _lastNote.transform.localPosition.x;
                                        float _heightAbove = _recAbove.sizeDelta.y;
                                        _recAbove.sizeDelta = new Vector2(_widthAbove, _heightAbove);
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }

                        _newNote.Color = Color.black;
                        _newNote.m_TestSign.color = Color.white;
                        _lastNote = _newNote;
                        _noteIndex++;
                        DynamicNoteUIManager.instance.m_NoteHelperList.Add(_newNote);
                    }

                }
            }

            DynamicNoteUIManager.CreateNoteGroup();
            DynamicNoteUIManager.UnifyNoteTailHeight();
            _parent.transform.localScale = Vector3.one * _scale;
        }
        instance.m_CurPlayWholeTime = _WholeTime;
        DynamicNoteUIManager.SetPlayWholeTime(_WholeTime);
    }

    /// <summary>
    /// Parses MusicXML text into one NoteData per child element of every measure element, in
    /// document order. Each field is looked up by the recursive helpers, which return the string
    /// "Null" when it is absent; that string is then parsed into an enum's Null member or turned
    /// into 0 for numbers. Afterwards, entries with no step, no type and no duration are dropped
    /// and IDs are assigned.
    /// </summary>
    public static List<NoteData> GetDataList(string _strData, out int _measureCount)
    {
        List<NoteData> dataList = new List<NoteData>();
        //加载musicxml文件
        XmlDocument xmlDomObj = new XmlDocument();
        // With no resolver set, the parser does not fetch external DTDs or entities that the file
        // references.
        xmlDomObj.XmlResolver = null;
        xmlDomObj.LoadXml(_strData);
        //读取所有节点
        XmlNodeList nodeList = xmlDomObj.GetElementsByTagName("measure");
        _measureCount = 0;
        foreach (XmlNode node in nodeList)
        {
            _measureCount++;
            // Requires every measure to carry a numeric number attribute, which becomes
            // m_MeasureIndex for each entry in that measure.
            short _measureIndex = short.Parse(node.Attributes["number"].Value);

            foreach (XmlNode childNode in node.ChildNodes)
            {
                // An empty <chord/> element yields "" (its InnerText) while an absent one yields
                // "Null", so the comparison below marks chord members.
                string _chord = GetNodeData(childNode, "chord", null);
                bool _isRest = IsNodeAttributeExist(childNode, "rest");
                string _step = GetNodeData(childNode, "step", null);
                string _octave = GetNodeData(childNode, "octave", null);
                string _type = GetNodeData(childNode, "type", null);
                string _duration = GetNodeData(childNode, "duration", null);
                string _accidental = GetNodeData(childNode, "accidental", null);
                string _voice = GetNodeData(childNode, "voice", null);
                bool _isDot = IsNodeAttributeExist(childNode, "dot");
                string _stem = GetNodeData(childNode, "stem", null);
                // Beam levels 1 and 2 are read separately by matching the number attribute.
                string _beam_1 = GetNodeData(childNode, "beam", new string[] { "number", "1" });
                string _beam_2 = GetNodeData(childNode, "beam", new string[] { "number", "2" });
                string _alter = GetNodeData(childNode, "alter", null);

                // Takes the first tied element found, so a note with both a stop and a start tie
                // reports only the first one in document order.
                string _tiedType = GetNodeAttributeValue(childNode, "tied", "type");
                string _tiedOrientation = GetNodeAttributeValue(childNode, "tied", "orientation");

                List<SlurData> _slurList = GetNodeSlurDataList(childNode);
                string _tupletType = GetNodeAttributeValue(childNode, "tuplet", "type");
                string _tupletOrientation = GetNodeAttributeValue(childNode, "tuplet", "placement");
                string _tupletNum = GetNodeData(childNode, "actual-notes", null);
                NoteData _noteData = new NoteData();
                _noteData.m_IsChord = _chord == "";
                _noteData.m_NoteType = (NoteType)Enum.Parse(typeof(NoteType), _isRest ? "Rest" : "Note", true);
                // Enum.Parse with ignoreCase maps lowercase MusicXML text, e.g. "quarter" to
                // Quarter; every enum parsed here needs a member named Null for absent values.
                _noteData.m_NoteStep = (NoteStep)Enum.Parse(typeof(NoteStep), _step, true);
                _noteData.m_Octave = short.Parse(_octave == "Null" ? "0" : _octave);
                _noteData.m_NoteTimeType = (NoteTimeType)Enum.Parse(typeof(NoteTimeType), _type, true);
                _noteData.m_Duration = short.Parse(_duration == "Null" ? "0" : _duration);
                _noteData.m_Accidental = (NoteAccidentalType)Enum.Parse(typeof(NoteAccidentalType), _accidental, true);
                _noteData.m_TieType = (NoteTieType)Enum.Parse(typeof(NoteTieType), _tiedType, true);
                _noteData.m_TieOrientation = (NoteTieOrientation)Enum.Parse(typeof(NoteTieOrientation), _tiedOrientation, true);
                _noteData.m_SlurList = new List<SlurData>(_slurList);
                _noteData.m_TupletType = (TupletType)Enum.Parse(typeof(TupletType), _tupletType, true);
                _noteData.m_TupletOrientation = (TupletOrientation)Enum.Parse(typeof(TupletOrientation), _tupletOrientation, true);
                _noteData.m_TupletNum = int.Parse(_tupletNum == "Null" ? "0" : _tupletNum);
                _noteData.m_Voice = short.Parse(_voice == "Null" ? "0" : _voice);
                _noteData.m_IsDot = _isDot;
                _noteData.m_StemType = (NoteStemType)Enum.Parse(typeof(NoteStemType), _stem, true);
                _noteData.m_Beam_1 = (NoteBeamType)Enum.Parse(typeof(NoteBeamType), _beam_1, true);
                _noteData.m_Beam_2 = (NoteBeamType)Enum.Parse(typeof(NoteBeamType), _beam_2, true);

                int _alterNum;
                // TryParse keeps a missing alter at 0 and accepts negatives such as -1.
                _noteData.m_Alter = int.TryParse(_alter, out _alterNum) ? _alterNum : 0;
                _noteData.m_MeasureIndex = _measureIndex;

                // Rests have no step element, so they are given B, which lets them pass the
                // Null-step filter in layout.
                if (_isRest)
                {
                    _noteData.m_NoteStep = NoteStep.B;
                }

                dataList.Add(_noteData);

            }
        }

        int i = 0;
        // The index only advances when nothing was removed, so consecutive empty entries are all
        // caught. Elements that carry a duration but no step or type stay in the list.
        while (i < dataList.Count)
        {
            if (dataList[i].m_NoteStep == NoteStep.Null &&
                dataList[i].m_NoteTimeType == NoteTimeType.Null &&
                dataList[i].m_Duration == 0)
            {
                dataList.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }

        //重新排定序号
        ushort _noteID = 0;
        // Chord members reuse the ID of the note before them, and other entries count up from 1:
        // C, E as chord, G as chord, D gives 1, 1, 1, 2.
        foreach (var _note in dataList)
        {
            if (_note.m_IsChord)
            {
                _note.m_NoteID = _noteID;
            }
            else
            {
                _noteID += 1;
                _note.m_NoteID = _noteID;
            }
        }
        return dataList;
    }

    /// <summary>
    /// Reads the time signature from the first measure only and returns as soon as a beat-type is
    /// found. Both outputs stay 0 when that measure has none, and at least one measure element is
    /// required.
    /// </summary>
    public static void GetBeatInfo(string _strData, out int _beats, out int _beatType)
    {
        _beats = 0;
        _beatType = 0;
        XmlDocument xmlDomObj = new XmlDocument();
        xmlDomObj.XmlResolver = null;
        xmlDomObj.LoadXml(_strData);
        XmlNodeList nodeList = xmlDomObj.GetElementsByTagName("measure");
        foreach (XmlNode node in nodeList[0].ChildNodes)
        {
            string _beatsStr = GetNodeData(node, "beats", null);
            string _beatTypeStr = GetNodeData(node, "beat-type", null);
            int _tryParseInt;
            if (int.TryParse(_beatsStr, out _tryParseInt))
            {
                _beats = _tryParseInt;
            }
            if (int.TryParse(_beatTypeStr, out _tryParseInt))
            {
                _beatType = _tryParseInt;
                return;
            }
        }
    }

    /// <summary>
    /// Returns the key signature's fifths value from the first measure, where positive counts
    /// sharps and negative counts flats; returns 0 when it is absent.
    /// </summary>
    public static int GetFifthsInfo(string _strData)
    {
        XmlDocument xmlDomObj = new XmlDocument();
        xmlDomObj.XmlResolver = null;
        xmlDomObj.LoadXml(_strData);
        XmlNodeList nodeList = xmlDomObj.GetElementsByTagName("measure");
        foreach (XmlNode node in nodeList[0].ChildNodes)
        {
            string _fifthsStr = GetNodeData(node, "fifths", null);
            int _fifthsInt;
            if (int.TryParse(_fifthsStr, out _fifthsInt))
            {
                return _fifthsInt;
            }
        }

        return 0;
    }

    /// <summary>
    /// Builds _noteCount whole notes, one per measure numbered from 1, each 1920 long in octave 4
    /// with a random step from enum values 1 to 7, since Random.Range excludes its int maximum.
    /// Each first measure is full, so no padding rest is added.
    /// </summary>
    public static List<NoteData> GenerateRandomNotes(int _noteCount)
    {
        List<NoteData> _result = new List<NoteData>();
        for (int i = 0; i < _noteCount; i++)
        {
            NoteData _newNoteData = new NoteData();
            _newNoteData.m_NoteStep = (NoteStep)UnityEngine.Random.Range(1, 8);
            _newNoteData.m_Duration = 1920;
            _newNoteData.m_NoteType = NoteType.Note;
            _newNoteData.m_NoteID = (ushort)i;
            _newNoteData.m_MeasureIndex = (short)(i + 1);
            _newNoteData.m_NoteTimeType = NoteTimeType.Whole;
            _newNoteData.m_Octave = 4;
            _result.Add(_newNoteData);
        }
        return _result;
    }

    /// <summary>
    /// 获取节点数据
    /// </summary>
    private static string GetNodeData(XmlNode _node, string _nodeName, string[] _attribute = null)
    {
        if (_node == null || _node.ChildNodes.Count == 0)
        {
            // A leaf node, such as a text node, has nothing to search.
            return "Null";
        }
        if (string.IsNullOrEmpty(_nodeName))
        {
            return null;
        }

        IEnumerator _enumerator = _node.GetEnumerator();
        while (_enumerator.MoveNext())
        {
            XmlNode _childNode = _enumerator.Current as XmlNode;

            if ((_childNode.Name == _nodeName && _attribute == null) ||
                (_childNode.Name == _nodeName && _attribute != null
                && _childNode.Attributes != null
                && _childNode.Attributes[_attribute[0]].Value == _attribute[1]))
            {
                // Spaces are stripped and "16th" becomes "Sixteenth", because an enum member name
                // cannot begin with a digit.
                string _returnStr = _childNode.InnerText;
                _returnStr = _returnStr.Replace(" ", "");
                switch (_returnStr)
                {
                    case "16th":
                        _returnStr = "Sixteenth";
                        break;
                    default:
                        break;
                }
                return _returnStr;
            }
        }

        if (_node.ChildNodes.Count > 0)
        {
            foreach (XmlNode _childNode in _node.ChildNodes)
            {
                string _result = GetNodeData(_childNode, _nodeName, _attribute);

                // Deeper results that are empty or any casing of "null" are skipped and the search
                // moves to the next sibling, so an empty-text match only counts at the
                // direct-child level.
                if (!string.IsNullOrEmpty(_result) && _result.ToLower() != "null")
                {
                    return _result;
                }
            }
        }

        return "Null";
    }

    /// <summary>
    /// 获取节点属性
    /// </summary>
    private static string GetNodeAttributeValue(XmlNode _node, string _nodeName, string _attributeName)
    {
        if (_node == null || _node.ChildNodes.Count == 0)
        {
            return "Null";
        }
        if (string.IsNullOrEmpty(_nodeName))
        {
            return null;
        }

        IEnumerator _enumerator = _node.GetEnumerator();
        while (_enumerator.MoveNext())
        {
            XmlNode _childNode = _enumerator.Current as XmlNode;
            if (_childNode.Name == _nodeName)
            {
                if (_childNode.Attributes != null)
                {
                    if (_childNode.Attributes[_attributeName] != null)
                    {
                        return _childNode.Attributes[_attributeName].Value;
                    }
                }
            }
        }

        if (_node.ChildNodes.Count > 0)
        {
            foreach (XmlNode _childNode in _node.ChildNodes)
            {
                string _result = GetNodeAttributeValue(_childNode, _nodeName, _attributeName);
                if (!string.IsNullOrEmpty(_result) && _result.ToLower() != "null")
                {
                    return _result;
                }
            }
        }

        return "Null";
    }

    /// <summary>
    /// Reports whether an element named _nodeName exists anywhere below _node, checking direct
    /// children first; used for empty marker elements such as rest and dot.
    /// </summary>
    private static bool IsNodeAttributeExist(XmlNode _node, string _nodeName)
    {
        if (_node == null || _node.ChildNodes.Count == 0)
        {
            return false;
        }
        if (string.IsNullOrEmpty(_nodeName))
        {
            return false;
        }

        IEnumerator _enumerator = _node.GetEnumerator();
        while (_enumerator.MoveNext())
        {
            if ((_enumerator.Current as XmlNode).Name == _nodeName)
            {
                return true;
            }
        }

        if (_node.ChildNodes.Count > 0)
        {
            foreach (XmlNode _childNode in _node.ChildNodes)
            {
                if (IsNodeAttributeExist(_childNode, _nodeName))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Collects the attribute from every grandchild element with that name, searching exactly two
    /// levels down. Returns null for a leaf or an empty name, and an empty list when nothing
    /// matches.
    /// </summary>
    private static List<string> GetNodeAttributeValueList(XmlNode _node, string _nodeName, string _attributeName)
    {
        if (_node == null || _node.ChildNodes.Count == 0)
        {
            return null;
        }
        if (string.IsNullOrEmpty(_nodeName))
        {
            return null;
        }

        List<string> _stringResult = new List<string>();
        foreach (XmlNode _childNode in _node.ChildNodes)
        {
            IEnumerator _enumerator = _childNode.GetEnumerator();
            while (_enumerator.MoveNext())
            {
                XmlNode _childChildNode = _enumerator.Current as XmlNode;
                if (_childChildNode.Name == _nodeName)
                {
                    if (_childChildNode.Attributes != null)
                    {
                        if (_childChildNode.Attributes[_attributeName] != null)
                        {
                            _stringResult.Add(_childChildNode.Attributes[_attributeName].Value);
                        }
                    }
                }
            }
        }

        return _stringResult;
    }

    /// <summary>
    /// Reads every slur element two levels below the note, as in notations/slur, into SlurData, and
    /// missing attributes leave their fields at default. A list is returned on every path, empty
    /// for a leaf, so the copy in GetDataList always receives one.
    /// </summary>
    private static List<SlurData> GetNodeSlurDataList(XmlNode _node)
    {
        if (_node == null || _node.ChildNodes.Count == 0)
        {
            return new List<SlurData>();
        }

        List<SlurData> _slurDataResult = new List<SlurData>();
        foreach (XmlNode _childNode in _node.ChildNodes)
        {
            IEnumerator _enumerator = _childNode.GetEnumerator();
            while (_enumerator.MoveNext())
            {
                XmlNode _childChildNode = _enumerator.Current as XmlNode;
                if (_childChildNode.Name == "slur")
                {
                    if (_childChildNode.Attributes != null)
                    {
                        SlurData _data = new SlurData();
                        if (_childChildNode.Attributes["number"] != null)
                        {
                            _data.m_Number = int.Parse(_childChildNode.Attributes["number"].Value);
                        }
                        if (_childChildNode.Attributes["type"] != null)
                        {
                            _data.m_Type = (NoteSlurType)Enum.Parse(typeof(NoteSlurType), _childChildNode.Attributes["type"].Value, true);
                        }
                        if (_childChildNode.Attributes["placement"] != null)
                        {
                            _data.m_Orientation = (NoteSlurOrientation)Enum.Parse(typeof(NoteSlurOrientation), _childChildNode.Attributes["placement"].Value, true);
                        }
                        _slurDataResult.Add(_data);
                    }
                }
            }
        }

        return _slurDataResult;
    }

    /// <summary>
    /// Scales a base width by the time signature's share of a 1920 whole: 3/4 gives 480*3/1920 =
    /// 0.75, and 6/8 gives 240*6/1920 = 0.75. Any beat type other than 8 is treated as quarter
    /// beats.
    /// </summary>
    float SetMeasureWidth(float _orignalWidth, int _beats, int _beatType)
    {
        int _originalLength;
        if(_beatType == 8)
        {
            _originalLength = 1920 / 8;
        }
        else
        {
            _originalLength = 1920 / 4;
        }

        return (_originalLength * _beats / 1920f) * _orignalWidth;
    }

    /// <summary>
    /// Sums measure-1 durations, leaving out chord members since they sound with the note before
    /// them, and reports a pickup when the sum is below instance.m_MeasureLength, so the caller
    /// must set that length first.
    /// </summary>
    static bool IsTheUpbeat(List<NoteData> _noteDataList)
    {
        float _totalNoteLength = 0;
        foreach (var _item in _noteDataList)
        {
            if (_item.m_MeasureIndex == 1 && !_item.m_IsChord)
            {
                _totalNoteLength += _item.m_Duration;
            }
        }

        if (_totalNoteLength < instance.m_MeasureLength)
        {
            return true;
        }

        return false;
    }

    void PlayDynamicNotes()
    {
        if (m_IsPlaying == false)
        {
            return;
        }

        // Any note whose start time has passed and is not yet marked played gets its clip; the
        // m_IsPlayed flag is the only thing here that stops a repeat on later frames.
        foreach (var _note in DynamicNoteUIManager.instance.m_NoteHelperList)
        {
            if (m_CurPlayTime > _note.m_MyTime && _note.m_IsPlayed == false)
            {
                _note.PlayPitchClip(s_IsMute, m_SceneAudioListener.transform);
            }
        }
    }

    void GetSingDatas()
    {
        if (m_IsPlaying == false)
        {
            return;
        }

        if (m_IsGetSingData)
        {
            // Later pairs overwrite earlier ones, so with sorted times the result is the last note
            // whose start is before m_CurPlayTime: with times 0, 1, 2 at 1.5 it ends on the note
            // at 1. Before the first note's time nothing is assigned and the previous value stays,
            // and fewer than two notes also leave it unchanged.
            for (int i = 1; i < DynamicNoteUIManager.instance.m_NoteHelperList.Count; i++)
            {
                var _preNote = DynamicNoteUIManager.instance.m_NoteHelperList[i - 1];
                var _thisNote = DynamicNoteUIManager.instance.m_NoteHelperList[i];
                if (m_CurPlayTime > _preNote.m_MyTime && m_CurPlayTime <= _thisNote.m_MyTime)
                {
                    m_CurSingingNote = _preNote;
                }
                else if (m_CurPlayTime > _thisNote.m_MyTime)
                {
                    m_CurSingingNote = _thisNote;
                }
            }
        }
    }

    void InitHerzDic()
    {
        string[] _noteStepList = new string[12] { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };
        string[] _octaveList = new string[3] { "3", "4", "5" };

        //n = 28 → 130
        int _noteNumber = 28;
        foreach (var _octave in _octaveList)
        {
            foreach (var _step in _noteStepList)
            {
                // f = 440 * 2^((n-49)/12); for example, n = 40 (C4) gives about 261.6.
                float _herz = (float)Math.Pow(Math.Pow(2, 1f / 12), _noteNumber - 49) * 440;
                m_HerzDataDic.Add(_step + _octave, _herz);
                _noteNumber += 1;
            }
        }
    }

    /// <summary>
    /// Builds a random stage of _level whole notes synchronously, opens the panel, starts singing
    /// through BtnEvent_Sing and hides the playback controls and progress slider. The title shows
    /// m_StageLevel - 1 as the stage number.
    /// </summary>
    public static void StartSingStage(int _level)
    {
        CreateDynamicNotes(GenerateRandomNotes(_level), 96, DynamicNoteUIManager.instance.m_NotesParent, 0.8f);
        DynamicNoteUIManager.OpenDynamicNotePanel();
        DynamicNoteUIManager.instance.m_Text_MainTitle.text = string.Format("闯关模式[第{0}关]", instance.m_StageLevel - 1);
        DynamicNoteUIManager.instance.m_Panel_DynamicNoteRoot.SetActive(true);
        DynamicNoteUIManager.instance.BtnEvent_Sing();
        DynamicNoteUIManager.instance.m_Btn_Play.gameObject.SetActive(false);
        DynamicNoteUIManager.instance.m_Btn_Pause.gameObject.SetActive(false);
        DynamicNoteUIManager.instance.m_Btn_Sing.gameObject.SetActive(false);
        DynamicNoteUIManager.instance.m_Btn_StopPlay.gameObject.SetActive(false);
        DynamicNoteUIManager.instance.m_Btn_StopSinging.gameObject.SetActive(false);
        DynamicNoteUIManager.instance.m_Slider_PlayProgress.gameObject.SetActive(false);
    }

    /// <summary>
    /// Averages m_MyScore over all notes with integer division, e.g. 70, 85 and 90 give 245 / 3 =
    /// 81; needs at least one note in the list.
    /// </summary>
    public static int GetSingFinalScore()
    {
        int _score = 0;
        foreach (var _note in DynamicNoteUIManager.instance.m_NoteHelperList)
        {
            _score += _note.m_MyScore;
        }
        _score = _score / DynamicNoteUIManager.instance.m_NoteHelperList.Count;
        return _score;
    }
}
