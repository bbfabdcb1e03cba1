using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reports what the player does, as lines of the game's log.
/// </summary>
public class UserActivityStream
{
    public static UserActivityStream Instance = new UserActivityStream();

    public void PlayRoomView(int companionCount, Dictionary<string, UserCompanion> companions)
    {
        Debug.LogFormat("[UserActivity] PlayRoomView {0}: {1}", companionCount, string.Join(",", companions.Keys));
    }
}
