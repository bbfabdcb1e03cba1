using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of recycled cells: initPool makes them from cellPrefab, and the cell at each index shows
/// the data item at that index; cells without an item are hidden.
/// </summary>
public class UIScrollModule : MonoBehaviour
{
    public GameObject cellPrefab;

    /// <summary>
    /// Null until initPool has made the cells.
    /// </summary>
    public List<GameObject> elementPool { get; private set; }

    List<object> dataList = new List<object>();
    Action<GameObject, object> onCellUpdate;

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
        BindCells();
    }

    void BindCells()
    {
        if (elementPool == null)
        {
            return;
        }
        for (int i = 0; i < elementPool.Count; i++)
        {
            bool hasData = i < dataList.Count;
            elementPool[i].SetActive(hasData);
            if (hasData)
            {
                onCellUpdate(elementPool[i], dataList[i]);
            }
        }
    }
}
