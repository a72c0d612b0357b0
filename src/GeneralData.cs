using UnityEngine;

public class GeneralData
{
    /// <summary>
    /// Usually a tab name, such as explanation, live class, dictation or teaching.
    /// </summary>
    public string Type; // 类型，通常是标签名（比如讲解、真人、听写、教学等）
    
    public int ID; // 资源ID

    public string Title;
    public string SubID;

    public string AudioName;
    public string VideoName;
    public string PictureName;

    /// <summary>
    /// Compared against the user's VIP level; a folder is locked when the user's level is lower.
    /// </summary>
    public int VipLevel; // VIP解锁等级
}

#region 节点类型
/// <summary>
/// 真人课堂相关数据架构
/// </summary>
public class TrueVideoData : GeneralData
{

}

/// <summary>
/// 听写相关数据架构
/// </summary>
public class ListenData : GeneralData
{
    public int Speed;
}

/// <summary>
/// 陪练相关数据架构
/// </summary>
public class SingData : GeneralData
{
    /// <summary>
    /// Total notes in the score, mainly used by the listen-and-sing drill.
    /// </summary>
    public int NoteCount; // 乐谱音符总数（通常是16张谱子的总音符数，主要是给听唱用的）
    public string PlayType; // 曲谱类型（三把位/staff3、三排均值/staff21）
    public int Speed; // 陪练播放速度
}

/// <summary>
/// 考试相关数据架构
/// </summary>
public class ExamData : GeneralData
{

}

/// <summary>
/// 教学相关数据架构
/// </summary>
public class TeachingData : GeneralData
{
    public string PlayType; // 曲谱类型（三把位/staff3、三排均值/staff21）
    public int Dspeed; // 教学播放速度
}

/// <summary>
/// 理论相关数据架构
/// </summary>
public class TheoryData : GeneralData
{
    public int PictureBrowseType; // 理论文件的显示类型
    public string ButtonName; // 理论按钮下要显示的名称
}
#endregion
//////////////////////////////////////////////////////////////////

public class SlurData
{
    public int m_Number;
    public NoteSlurType m_Type;
    public NoteSlurOrientation m_Orientation;
}
