using System;

/// <summary>
/// A gift item for companions: the exp (loyalty) and skill points that one of it gives.
/// </summary>
[Serializable]
public class CompanionItemSetting
{
    public string id;
    public int loyaltyReward;
    public int skillPoinReward;
}
