using UnityEngine;

/// <summary>
/// Daily study-time record; each field holds one activity's duration for the given Date.
/// </summary>
public class LearningData
{
    /// <summary>
    /// 统计日期
    /// </summary>
    public System.DateTime Date;

    /// <summary>
    /// 教学时长
    /// Learning Duration of the Teaching
    /// </summary>
    public uint LDT;
    public uint LCT;

    /// <summary>
    /// 练习时长
    /// Learning Duration of the Learning
    /// </summary>
    public uint LDL;

    /// <summary>
    /// 听唱时长
    /// Learning Duration of the ListenAndSing
    /// </summary>
    public uint LDS;

    /// <summary>
    /// 讲解时长
    /// Learning Duration of the Explanation
    /// </summary>
    public uint LDE;
}
