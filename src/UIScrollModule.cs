using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of recycled cells: initPool makes them from cellPrefab, and the cells show the data items
/// from the top of the window on; cells without an item are hidden. A drag moves the window.
/// </summary>
public class UIScrollModule : MonoBehaviour
{
    public GameObject cellPrefab;

    /// <summary>
    /// The height of one cell: a drag moves the window by whole cells.
    /// </summary>
    public float cellHeight = 200f;

    /// <summary>
    /// Null until initPool has made the cells.
    /// </summary>
    public List<GameObject> elementPool { get; private set; }

    List<object> dataList = new List<object>();
    Action<GameObject, object> onCellUpdate;
    int top;
    float scrolled;

    public IEnumerator initPool(int count, Action<GameObject, object> onCellUpdate)
    {
        this.onCellUpdate = onCellUpdate;
        var pool = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            pool.Add(Instantiate(cellPrefab, transform));
        }
        elementPool = pool;
        BindCells();
        yield break;
    }

    /// <summary>
    /// Kept until the pool exists when it comes first.
    /// </summary>
    public void SetDataList(List<object> list)
    {
        dataList = list;
        top = 0;
        scrolled = 0f;
        BindCells();
    }

    /// <summary>
    /// NGUI sends a drag on the list: dragging up brings later items into the cells, which are
    /// rebound when the window has moved, from the first item to the last full window.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        if (elementPool == null)
        {
            return;
        }
        int lastTop = Mathf.Max(0, dataList.Count - elementPool.Count);
        scrolled = Mathf.Clamp(scrolled + delta.y, 0f, lastTop * cellHeight);
        int newTop = Mathf.FloorToInt(scrolled / cellHeight);
        if (newTop != top)
        {
            top = newTop;
            BindCells();
        }
    }

    void BindCells()
    {
        if (elementPool == null)
        {
            return;
        }
        for (int i = 0; i < elementPool.Count; i++)
        {
            bool hasData = top + i < dataList.Count;
            elementPool[i].SetActive(hasData);
            if (hasData)
            {
                onCellUpdate(elementPool[i], dataList[top + i]);
            }
        }
    }
}
