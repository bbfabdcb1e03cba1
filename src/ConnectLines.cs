using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lines drawn out of one board cell, each toward the neighbouring cell it links to.
/// </summary>
public class ConnectLines : MonoBehaviour
{
	public List<Vector2> links = new List<Vector2>();

	public void Reset()
	{
		links.Clear();
	}

	public void LinkTo(int x, int y)
	{
		links.Add(new Vector2(x, y));
	}
}
