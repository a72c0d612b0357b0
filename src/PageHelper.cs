using UnityEngine;

/// <summary>
/// 页面辅助组件，挂在MobilePages和PCPages下面的不同页面上
/// </summary>
public class PageHelper : MonoBehaviour
{
}
