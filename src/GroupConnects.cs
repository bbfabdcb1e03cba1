/*
 * Draws link lines between consecutive blocks of a selection on a 7 by 5 grid of ConnectLines.
 * Show first resets the lines lit last time, then for each adjacent pair links the earlier block's
 * cell to the later block's coordinates and records it in listOn.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroupConnects : MonoBehaviour
{
    public ConnectLines[,] map = new ConnectLines[7, 5];
    public List<ConnectLines> listOn = new List<ConnectLines>();

    public void Reset()
    {
        foreach (ConnectLines con in map)
        {
            if (con != null)
            {
                con.Reset();
            }
        }

        listOn.Clear();
    }

    internal void Show(List<Block> list)
    {
        foreach (ConnectLines on in listOn)
        {
            on.Reset();
        }

        listOn.Clear();

        if (list.Count >= 2)
        {
            for (int i = 0; i < list.Count - 1; i++)
            {
                Block a = list[i];
                Block b = list[i + 1];

                int x = (int)a._posInBoard.x;
                int y = (int)a._posInBoard.y;
                // Positions are truncated to int; a position outside the 7 by 5 map throws.
                ConnectLines conn = map[x, y].GetComponent<ConnectLines>();

                x = (int)b._posInBoard.x;
                y = (int)b._posInBoard.y;
                conn.LinkTo(x, y);

                listOn.Add(conn);
            }
        }
    }
}
