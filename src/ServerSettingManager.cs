using System.Collections.Generic;

/// <summary>
/// Settings sent by the server: the base info of every item, by item id.
/// </summary>
public class ServerSettingManager
{
    public static ServerSettingManager Instance = new ServerSettingManager();

    public Dictionary<string, ItemData> dict_AllItemBaseInfo = new Dictionary<string, ItemData>();
}
