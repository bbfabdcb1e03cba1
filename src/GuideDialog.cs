/*
 * Shows a single shared guide label, made on first use, and hides it again; Bottom places it a
 * third of the screen height below the parent's origin, and a tap on the shown dialog runs the
 * onTap from the latest ShowGuideText call.
 */
using System;
using UnityEngine;

public enum GuideDialogPosition
{
    Bottom,
}

/// <summary>
/// The tutorial's guide text; a tap on it runs the step's onTap.
/// </summary>
public class GuideDialog : MonoBehaviour
{
    public static GuideDialog instance;

    public UILabel label;

    Action onTap;

    public static void ShowGuideText(string text, GuideDialogPosition position, Action onTap)
    {
        if (instance == null)
        {
            var go = new GameObject("GuideDialog");
            instance = go.AddComponent<GuideDialog>();
            instance.label = go.AddComponent<UILabel>();
        }
        instance.label.text = text;
        instance.transform.localPosition = new Vector3(0f, position == GuideDialogPosition.Bottom ? -Screen.height / 3f : 0f, 0f);
        instance.onTap = onTap;
        instance.gameObject.SetActive(true);
    }

    public static void DismissGuideText()
    {
        if (instance != null)
        {
            instance.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// onTap is not cleared after it runs, so each tap runs it again until the next ShowGuideText
    /// call replaces it.
    /// </summary>
    void OnClick()
    {
        onTap?.Invoke();
    }
}
