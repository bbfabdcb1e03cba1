using UnityEngine;

/// <summary>
/// The navigation bar at the foot of the main scene.
/// </summary>
public class NavBar : MonoBehaviour
{
    public static NavBar Instance;

    public NavBottomBar navBottomBar;

    void Awake()
    {
        Instance = this;
    }
}
