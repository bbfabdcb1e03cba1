using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of tab buttons; a tap on one calls OnTabBarSelected with its index.
/// </summary>
public class TabBar : MonoBehaviour
{
    public List<UIButton> tabs = new List<UIButton>();
    public Action<int> OnTabBarSelected;

    void Awake()
    {
        for (int i = 0; i < tabs.Count; i++)
        {
            int index = i;
            tabs[i].onClick.Add(new EventDelegate(() => OnTabBarSelected?.Invoke(index)));
        }
    }
}
