using UnityEngine;

public enum PageSignature
{
    Companion,
}

/// <summary>
/// Base of the pages: which page it is, its title, and the calls the navigation makes as the page
/// shows or comes back into view.
/// </summary>
public class PageControllerBase : MonoBehaviour
{
    public PageSignature signature;
    public string title;

    void Awake()
    {
        pageSignature();
    }

    public virtual void pageSignature()
    {
    }

    public virtual void didAppear()
    {
    }

    public virtual void WillBeBack()
    {
    }
}
