// Stand-in of NGUI's controls, tweens and helpers (global namespace, as NGUI is): buttons, sliders,
// grids, the alpha tween, event delegates, NGUITools and Localization.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A serialisable call: a script and a method name (kept across Instantiate), or a plain callback.
/// </summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;
    private Callback callback;

    public EventDelegate(Callback call)
    {
        if (call.Target is MonoBehaviour mb)
        {
            target = mb;
            methodName = call.Method.Name;
        }
        else
        {
            callback = call;
        }
    }

    public void Execute()
    {
        if (target != null)
        {
            Engine.Call(target, methodName);
        }
        else
        {
            callback?.Invoke();
        }
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (var d in list.ToArray())
        {
            d.Execute();
        }
    }
}

/// <summary>
/// A tap (OnClick) runs onClick while the button is enabled; a disabled button is greyed.
/// </summary>
public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public bool isEnabled = true;

    void OnClick()
    {
        if (isEnabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}

/// <summary>
/// value runs from 0 to 1, snapped to numberOfSteps when there are more than one; onChange runs
/// when it changes and once when the slider starts.
/// </summary>
public class UISlider : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public int numberOfSteps;
    [SerializeField] private float rawValue = 1f;

    public float value
    {
        get => numberOfSteps > 1 ? Mathf.Round(rawValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : rawValue;
        set
        {
            float before = this.value;
            rawValue = Mathf.Clamp01(value);
            if (before != this.value)
            {
                EventDelegate.Execute(onChange);
            }
        }
    }

    void Start()
    {
        EventDelegate.Execute(onChange);
    }
}

/// <summary>
/// Lays its active children out in rows of maxPerLine (one row when 0), cell by cell.
/// </summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;
    public bool repositionNow;

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                int x = maxPerLine > 0 ? i % maxPerLine : i;
                int y = maxPerLine > 0 ? i / maxPerLine : 0;
                child.localPosition = new Vector3(x * cellWidth, -y * cellHeight, 0f);
                i++;
            }
        }
    }
}

public class UITweener : MonoBehaviour
{
    public enum Style { PingPong }

    public Style style;
    public float duration = 1f;
}

/// <summary>
/// The settings of an alpha tween; GroupDots keeps it switched off, so it never plays here.
/// </summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
}

public static class NGUITools
{
    public static T AddMissingComponent<T>(GameObject go) where T : Component => go.GetComponent<T>() ?? go.AddComponent<T>();

    public static void SetChildLayer(Transform t, int layer)
    {
        foreach (Transform child in t)
        {
            child.gameObject.layer = layer;
            SetChildLayer(child, layer);
        }
    }
}

/// <summary>
/// Texts from the Resources file "Localization" (lines of KEY,text under a header line); a key
/// without a text gives itself.
/// </summary>
public static class Localization
{
    private static Dictionary<string, string> texts;

    public static string Get(string key)
    {
        if (texts == null)
        {
            texts = new Dictionary<string, string>();
            var csv = Resources.Load<TextAsset>("Localization");
            foreach (var line in csv == null ? new string[0] : csv.text.Split('\n')[1..])
            {
                int comma = line.IndexOf(',');
                if (comma > 0)
                {
                    texts[line.Substring(0, comma)] = line.Substring(comma + 1).TrimEnd('\r');
                }
            }
        }
        return texts.TryGetValue(key, out var text) ? text : key;
    }
}
