using System;

/// <summary>
/// One unlock condition: holding a quantity of an item. Whether it is met is read from the player's
/// items each time it is asked.
/// </summary>
[Serializable]
public class CompanionCriteria
{
    public string itemId;
    public int quantity;

    public int OwnedQuantity()
    {
        return MainGameController.RunningGame.playerInfo.itemDict.TryGetValue(itemId, out var item) ? item.ItemQTY : 0;
    }

    public bool IsCompleted()
    {
        return OwnedQuantity() >= quantity;
    }
}
