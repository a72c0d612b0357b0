/*
 * Static lookups by name: components in an object's hierarchy, and audio clips among the Resources
 * assets under AudioClips.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 个人助手工具类
/// </summary>
public class Utils
{
    /// <summary>
    /// 通过名字在目标对象的子对象中查找组件
    /// </summary>
    public static T GetComponentByName<T>(GameObject _obj, string _name, bool _inactive = true) where T : UnityEngine.Component
    {
        if (_obj == null)
            return null;

        // GetComponentsInChildren includes the object itself. The first exact, case-sensitive name
        // match is returned, or null if none matches.
        List<T> comList = new List<T>(_obj.GetComponentsInChildren<T>(_inactive));
        foreach (var com in comList)
        {
            if (com.name == _name)
            {
                return com;
            }
        }

        return null;
    }

    /// <summary>
    /// 通过名字在目标对象的子对象中查找组件列表
    /// </summary>
    public static List<T> GetComponentsByName<T>(GameObject _obj, string _name, bool _inactive = true) where T : UnityEngine.Component
    {
        // A null object gives null, but no match gives an empty list.
        if (_obj == null)
            return null;

        List<T> comList = new List<T>(_obj.GetComponentsInChildren<T>(_inactive));
        List<T> finalList = new List<T>();
        foreach (var com in comList)
        {
            if (com.name == _name)
            {
                finalList.Add(com);
            }
        }
        return finalList;
    }

    /// <summary>
    /// 通过资源名在Resources里找到音频资源
    /// </summary>
    public static AudioClip LoadClipByName(string _resName)
    {
        if (string.IsNullOrEmpty(_resName))
            return null;
        // Every call loads all clips in that Resources folder and scans them. A null or empty name
        // returns null before any loading, and duplicate names resolve to the first clip returned.
        AudioClip[] clips = Resources.LoadAll<AudioClip>("AudioClips/");
        List<AudioClip> clipList = new List<AudioClip>(clips);
        foreach (var clip in clipList)
        {
            if (clip.name == _resName)
            {
                return clip;
            }
        }
        return null;
    }
}
