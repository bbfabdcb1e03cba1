using UnityEngine;

/// <summary>
/// The bottom bar's icons.
/// </summary>
public class NavBottomBar : MonoBehaviour
{
    public UISprite iconMain;
}
