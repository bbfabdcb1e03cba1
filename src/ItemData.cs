/// <summary>
/// An item: what the player holds of it, or its base info from the server.
/// </summary>
public class ItemData
{
    public string ItemName;
    public int ItemQTY;
    public string ItemIconPath;
}
