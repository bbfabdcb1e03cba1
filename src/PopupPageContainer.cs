using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the popups: a title, a render order, and a close that runs onCloseDelegate.
/// </summary>
public class PopupPageContainer : MonoBehaviour
{
    public UILabel TitleLabel;
    public Action onCloseDelegate;

    /// <summary>
    /// The popups that extend this set themselves up here; the base has nothing to add.
    /// </summary>
    protected virtual void Start()
    {
    }

    /// <summary>
    /// Draws the popup's widgets from the given depth up.
    /// </summary>
    public void Reorder(int order)
    {
        Utility.ResetRenderOrder(gameObject, order);
    }

    public virtual void OnClose()
    {
        StartCoroutine(closePopup());
    }

    protected virtual IEnumerator closePopup(bool destroy = true)
    {
        onCloseDelegate?.Invoke();
        if (destroy)
        {
            Destroy(gameObject);
        }
        yield break;
    }
}
