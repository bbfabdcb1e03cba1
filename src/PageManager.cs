using UnityEngine;

/// <summary>
/// The overlays that every page shares: the tutorial finger and the touch blocker.
/// </summary>
public class PageManager : MonoBehaviour
{
    public TutorialControl TutorialControl;
    public GameObject touchBlocker;

    public void setupTouchBlocker(bool block)
    {
        touchBlocker.SetActive(block);
    }
}
