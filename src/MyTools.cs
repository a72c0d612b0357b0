/*
 * Returns the first component of type T on a GameObject or any descendant, inactive ones included,
 * whose object name matches exactly; a null object or no match yields null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MyTools : MonoBehaviour
{
    public static T GetChildrenComByName<T>(GameObject _obj, string _name) where T : Component
    {
        if (_obj == null)
        {
            return null;
        }

        List<T> list = new List<T>(_obj.GetComponentsInChildren<T>(true));

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].name == _name)
            {
                return list[i];
            }
        }

        return null;
    }
}
