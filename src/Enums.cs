/// <summary>
/// Declares the enumerations the rest of the program switches on: login outcomes and account
/// operations, notice styles, content categories, playback modes, the parts of a notated note
/// (head, step, duration, accidental, stem, beam, tie, slur, tuplet) and the labels that pick a
/// learning section. No member has an explicit value, so each member's integer is its position,
/// counting from 0.
/// </summary>
public enum OperationType { Register, ChangePassword }
public enum LoginResult
{
    None,
    Success,
    Expired,
    NoRegister,
    IncorrectInfo,
    NotTheBindingDevice,
}

public enum NoticeType
{
    Type_1,
    Type_2,
    Type_3,
    Type_4
}

/// <summary>
/// Values follow declaration order, so Teaching_Pro1 to Teaching_Pro3 sit between Teaching_10 and
/// Teaching_11, and a member added anywhere but the end renumbers every member after it.
/// </summary>
public enum TypeName
{
    YueLiXueLeYuan,
    YiQiChangQiLai,
    YinYueHuiKeTing,
    YiKaoShengYueBanZou,
    Child,
    Study,
    Popular,
    Classical,
    MelodyFrag,
    SingleTone,
    Interval,
    Chord,
    Beat,
    Melody,
    IntervalTraining,
    Exam_1,
    Exam_2,
    Exam_3,
    Teaching_Pre,
    Teaching_1,
    Teaching_2,
    Teaching_3,
    Teaching_4,
    Teaching_5,
    Teaching_6,
    Teaching_7,
    Teaching_8,
    Teaching_9,
    Teaching_10,
    Teaching_Pro1,
    Teaching_Pro2,
    Teaching_Pro3,
    Teaching_11,
    Teaching_12,
    Teaching_13,
    Teaching_14,
    Teaching_15,
    Theory_1,
    Theory_2,
    Theory_3
}

public enum PlayType
{
    NormalMode,
    VideoOnlyMode,
    AudioOnlyMode,
    ListenAndSingMode,
}

public enum NoteHeadType
{
    Empty,
    Solid,
    WholeRest,
    HalfRest,
    QuarterRest,
    EighthRest,
    SixteenthRest,
}

/// <summary>
/// Like the other note enums here, Null comes first and so takes value 0, which is what an
/// unassigned field of this type reads as.
/// </summary>
public enum NoteType
{
    Null,
    Note,
    Rest,
}

public enum NoteStep
{
    Null,
    C,
    D,
    E,
    F,
    G,
    A,
    B,
}

public enum NoteTimeType
{
    Null,
    Whole,
    Half,
    Quarter,
    Eighth,
    Sixteenth,
}

public enum NoteAccidentalType
{
    Null,
    Sharp,
    Flat,
    Natural,
}

public enum NoteStemType
{
    Null,
    Up,
    Down,
}

public enum NoteBeamType
{
    Null,
    Begin,
    Continue,
    ForwardHook,
    BackwardHook,
    End,
}

public enum NoteTieType
{
    Null,
    Start,
    Stop,
}


public enum NoteTieOrientation
{
    Null,
    Under,
    Above,
    Over,
    Below,
}

public enum NoteSlurType
{
    Null,
    Start,
    Stop,
}


public enum NoteSlurOrientation
{
    Null,
    Under,
    Above,
    Over,
    Below,
}

public enum TupletType
{
    Null,
    Start,
    Stop,
}

public enum TupletOrientation
{
    Null,
    Above,
    Below,
}

/// <summary>
/// UserCenter.StartLearningCounter times only Listen, Sing and Examination; any other label leaves
/// its counting flags as they were.
/// </summary>
public enum LabelType
{
    TrueVideo,
    Listen,
    Sing,
    Examination,
    Teaching,
    Theory,
}
