/// <summary>
/// One reward and the text that tells where it is found.
/// </summary>
public class RedirectData
{
    public RewardType rewardType;
    public string rewardId;
    public string description;
}
