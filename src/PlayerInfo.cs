using System.Collections.Generic;

/// <summary>
/// The player's data: the items held, by item id.
/// </summary>
public class PlayerInfo
{
    public Dictionary<string, ItemData> itemDict = new Dictionary<string, ItemData>();
}
