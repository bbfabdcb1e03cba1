using UnityEngine;

/// <summary>
/// The running game: its page manager and the player's data.
/// </summary>
public class MainGameController : MonoBehaviour
{
    public static MainGameController RunningGame;

    public PageManager pageManager;
    public PlayerInfo playerInfo = new PlayerInfo();

    void Awake()
    {
        RunningGame = this;
    }
}
