using UnityEngine;

public enum BlockType
{
	COLOR_RED,
	COLOR_BLUE,
	COLOR_GREEN,
	COLOR_YELLOW,
}

/// <summary>
/// One block on the 7 by 5 board: its cell and its colour, a BlockType value.
/// </summary>
public class Block : MonoBehaviour
{
	public Vector2 _posInBoard;
	public int _type;
}
