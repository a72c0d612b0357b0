/*
 * NoteData holds one note's fields: its ID, pitch, timing, accidental, ties, slurs, tuplet, stem,
 * beams and measure index.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoteData
{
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
    /// <summary>
    /// DynamicNoteUIManager.CreateNoteGroup builds beam groups from this level's Begin, Continue
    /// and End values.
    /// </summary>
    public NoteBeamType m_Beam_1;
    public NoteBeamType m_Beam_2;

    public int m_Alter;
    public short m_MeasureIndex;
}
