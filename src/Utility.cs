using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Small helpers shared by the screens.
/// </summary>
public static class Utility
{
    /// <summary>
    /// "rrggbb" or "rrggbbaa" to a colour.
    /// </summary>
    public static Color hexToColor(string hex)
    {
        byte Part(int i) => i + 2 <= hex.Length ? Convert.ToByte(hex.Substring(i, 2), 16) : (byte)255;
        return new Color32(Part(0), Part(2), Part(4), Part(6));
    }

    /// <summary>
    /// Gives the widgets under go the depths from order upwards, keeping their order among
    /// themselves.
    /// </summary>
    public static void ResetRenderOrder(GameObject go, int order)
    {
        var widgets = new List<UIWidget>();
        CollectWidgets(go.transform, widgets);
        foreach (var widget in widgets.OrderBy(w => w.depth).ToList())
        {
            widget.depth = order++;
        }
    }

    static void CollectWidgets(Transform t, List<UIWidget> widgets)
    {
        var widget = t.GetComponent<UIWidget>();
        if (widget != null)
        {
            widgets.Add(widget);
        }
        foreach (Transform child in t)
        {
            CollectWidgets(child, widgets);
        }
    }

    /// <summary>
    /// Back to the parent's origin at scale one.
    /// </summary>
    public static void Reset(this Transform t)
    {
        t.localPosition = Vector3.zero;
        t.localScale = Vector3.one;
    }
}
