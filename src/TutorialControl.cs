using System;
using UnityEngine;

/// <summary>
/// The tutorial finger. It points at one target; a tap on it runs the step's onTap, then the
/// target's own click.
/// </summary>
public class TutorialControl : MonoBehaviour
{
    public UIWidget target;

    Action onTap;

    /// <summary>
    /// mode, flip and extraData shape the finger's art and overlay, which are not drawn here.
    /// </summary>
    public void ShowFingerOnTarget(UIWidget target, TutorialManager.TutorialMode mode, Action onTap, bool flip, object extraData)
    {
        this.target = target;
        this.onTap = onTap;
        transform.position = target.transform.position;
        gameObject.SetActive(true);
    }

    public void ResetPage()
    {
        target = null;
        onTap = null;
        gameObject.SetActive(false);
    }

    void OnClick()
    {
        var tapped = target;
        var action = onTap;
        ResetPage();
        action?.Invoke();
        tapped.gameObject.SendMessage("OnClick");
    }
}
