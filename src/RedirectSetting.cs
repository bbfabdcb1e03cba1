using System.Collections.Generic;

public enum RewardType
{
    Item,
}

/// <summary>
/// Where the player can get each reward.
/// </summary>
public class RedirectSetting
{
    public static RedirectSetting Instance = new RedirectSetting();

    public List<RedirectData> redirectList = new List<RedirectData>();

    /// <summary>
    /// Null when nothing tells where that reward is found.
    /// </summary>
    public RedirectData getRedirectDataBy(RewardType rewardType, string rewardId)
    {
        return redirectList.Find(d => d.rewardType == rewardType && d.rewardId == rewardId);
    }
}
