using UnityEngine;

/// <summary>
/// A short message over the screen that goes away by itself.
/// </summary>
public static class PopupAlert
{
    public static UILabel current;

    /// <summary>
    /// Unless stack is set, the new message replaces the one on screen.
    /// </summary>
    public static void ShowAlertMessage(string message, float seconds, string colorHex, int depth, bool stack)
    {
        if (!stack && current != null)
        {
            Object.Destroy(current.gameObject);
        }
        var go = new GameObject("PopupAlert");
        current = go.AddComponent<UILabel>();
        current.text = message;
        current.color = Utility.hexToColor(colorHex);
        current.depth = depth;
        Object.Destroy(go, seconds);
    }
}
