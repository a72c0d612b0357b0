using System.Collections.Generic;
using UnityEngine;

public enum NoteType
{
    note,
    grace
}

public enum NoteStep
{
    C,
    D,
    E,
    F,
    G,
    A,
    B
}

/// <summary>
/// Explicit values; code may rely on the numbers or on their order, from longest to shortest.
/// </summary>
public enum NoteTimeType
{
    _0 = 79,
    _1 = 80,
    half = 81,
    quarter = 82,
    eighth = 83,
    _16th = 84,
    _32nd = 85,
    _64th = 86,
    _128th = 87,
    _256th = 88,
    _512th = 89,
    _1024th = 90
}

public enum NoteAccidentalType
{
    None,
    sharp,
    flat,
    natural
}

public enum NoteTieType
{
    None,
    start,
    stop
}

public enum NoteTieOrientation
{
    Rise,
    Fall,
    None
}

public enum NoteSlurType
{
    None,
    start,
    Continue,
    stop
}

public enum NoteStemType
{
    Up,
    Down,
    None
}

/// <summary>
/// m_Beam_1 uses Begin, Continue and End to mark beamed groups, which
/// DynamicNoteUIManager.CreateNoteGroup reads.
/// </summary>
public enum NoteBeamType
{
    None,
    Begin,
    Continue,
    End,
    forward_hook,
    backward_hook
}

public enum TupletType
{
    None,
    start,
    stop
}

public enum TupletOrientation
{
    Rise,
    Fall,
    None
}

public class SlurData
{
    public ushort m_NoteID;

    public int m_SlurID;
    public NoteSlurType m_SlurType;

    public SlurData()
    {
        m_NoteID = 0;
        m_SlurID = 0;
        m_SlurType = NoteSlurType.None;
    }
}

public class NoteData
{
    /// <summary>
    /// Key used by DynamicNoteUIManager.GetNoteHelper to find a note's view.
    /// </summary>
    public ushort m_NoteID;

    public bool m_IsChord;
    public NoteType m_NoteType;

    public NoteStep m_NoteStep;
    public short m_Octave;

    public NoteTimeType m_NoteTimeType;
    public short m_Duration;

    public NoteAccidentalType m_Accidental;

    public NoteTieType m_TieType;
    public NoteTieOrientation m_TieOrientation;

    public List<SlurData> m_SlurList;

    public TupletType m_TupletType;
    public int m_TupletNum;
    public TupletOrientation m_TupletOrientation;

    public short m_Voice;

    public bool m_IsDot;

    public NoteStemType m_StemType;
    public NoteBeamType m_Beam_1;
    public NoteBeamType m_Beam_2;

    public int m_Alter;
    public short m_MeasureIndex;
}
