/*
 * Holds a helper reference and a list of meter buttons. Awake does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class MetrBtnManager : MonoBehaviour
{
    public MetrBtnHelper btnHelper;
    public List<MetrBtnHelper> allBtnList = new List<MetrBtnHelper>();

    void Awake()
    {

    }
}
