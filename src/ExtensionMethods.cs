/*
 * Extension helpers that find components in a GameObject's hierarchy by exact object name, and
 * that destroy the GameObjects behind a list of components before emptying the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 拓展方法工具
/// </summary>
public static class ExtensionMethods
{
    /// <summary>
    /// 通过获取子物体的Name获取子物体的组件
    /// </summary>
    public static T GetComponentInChildrenByName<T>(this GameObject _gameObject, string _name, bool _isInactive = true) where T : UnityEngine.Component
    {
        if (_gameObject == null)
            return null;

        // GetComponentsInChildren also returns components on the object itself, so the root can
        // match. The first hit in that order wins, and null comes back when nothing matches.
        List<T> components = new List<T>(_gameObject.GetComponentsInChildren<T>(_isInactive));
        foreach (var com in components)
        {
            if (com.name.Equals(_name))
            {
                return com;
            }
        }
        return null;
    }

    /// <summary>
    /// 通过获取子物体的Name获取子物体的组件列表
    /// </summary>
    public static List<T> GetComponentsInChildrenByName<T>(this GameObject _gameObject, string _name, bool _isInactive = true) where T : UnityEngine.Component
    {
        if (_gameObject == null)
            return null;
        // Unlike the single lookup, no match gives an empty list, while a null object still gives
        // null.
        List<T> components = new List<T>(_gameObject.GetComponentsInChildren<T>(_isInactive));
        List<T> finalComponents = new List<T>();
        foreach (var com in components)
        {
            if (com.name.Equals(_name))
            {
                finalComponents.Add(com);
            }
        }
        return finalComponents;
    }

    /// <summary>
    /// 清空智能列表的实例
    /// </summary>
    public static void ClearInstance<T>(this List<T> _targetList) where T : UnityEngine.Component
    {
        if (_targetList == null)
            return;

        for (int i = 0; i < _targetList.Count; i++)
        {
            if (_targetList[i] != null)
            {
                // Unity defers Destroy until the end of the frame. Null entries are skipped, and
                // the list is still cleared afterwards.
                UnityEngine.Object.Destroy(_targetList[i].gameObject);
            }
        }
        _targetList.Clear();
    }
}
