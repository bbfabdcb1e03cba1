using UnityEngine;

public enum GameState
{
	GAME_PLAYING,
	GAME_DESTROYING_BLOCK,
	GAME_SELECTING_SKILL,
	GAME_SELECT_BLOCK,
	GAME_SWAP_BLOCK,
}

/// <summary>
/// The battle's state, and whether a god's cut scene is playing.
/// </summary>
public class CoreGameSystem : MonoBehaviour
{
	public bool godCutScene;
	public GameState _gameState;
}
