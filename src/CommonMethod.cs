using UnityEngine;

public static class CommonMethod
{
    /// <summary>
    /// Shows a new instance of the popup prefab and returns it.
    /// </summary>
    public static GameObject ShowPopUpPage(GameObject prefab)
    {
        var popup = Object.Instantiate(prefab);
        popup.SetActive(true);
        return popup;
    }
}
