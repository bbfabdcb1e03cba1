using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

/// <summary>
/// The companions: their settings, the ones the player owns, unlocking them and giving them gifts.
/// </summary>
public class CompanionManager
{
    public static CompanionManager Instance = new CompanionManager();

    public Dictionary<string, UserCompanion> UserCompanions = new Dictionary<string, UserCompanion>();
    public Dictionary<string, CompanionSetting> CompanionSettings = new Dictionary<string, CompanionSetting>();
    /// <summary>
    /// Companion id to unlock level to the animations that level unlocks.
    /// </summary>
    public Dictionary<string, Dictionary<int, List<CompanionAnimationSetting>>> CompanionAnimationSetting = new Dictionary<string, Dictionary<int, List<CompanionAnimationSetting>>>();

    HashSet<string> shownAnimations = new HashSet<string>();

    /// <summary>
    /// Adds a level 1 record when every criterion is complete and the companion is not owned yet;
    /// otherwise the observable ends in an error.
    /// </summary>
    public IObservable<UserCompanion> UnlockCompanion(string id)
    {
        if (UserCompanions.ContainsKey(id) || !CompanionSettings.TryGetValue(id, out var setting)
            || !CompanionSettingHelper.GetCriterias(setting).TrueForAll(c => c.IsCompleted()))
        {
            return Observable.Throw<UserCompanion>(new InvalidOperationException("Companion " + id + " cannot be unlocked"));
        }
        var record = new UserCompanion { id = id };
        UserCompanions.Add(id, record);
        return Observable.Return(record);
    }

    /// <summary>
    /// Takes the items from the player; each gives its loyalty reward as exp, levelling up past each
    /// level's requirement until the last level, and its skill point reward. An unknown companion
    /// or item, or too few items, ends the observable in an error.
    /// </summary>
    public IObservable<UserCompanion> SentGift(string companionId, string itemId, int quantity)
    {
        var items = MainGameController.RunningGame.playerInfo.itemDict;
        if (!UserCompanions.TryGetValue(companionId, out var record)
            || !InfoManagerOf<CompanionItemSetting>.instance.InfoMap.TryGetValue(itemId, out var gift)
            || !items.TryGetValue(itemId, out var item) || item.ItemQTY < quantity)
        {
            return Observable.Throw<UserCompanion>(new InvalidOperationException("Gift " + itemId + " x" + quantity + " cannot be sent to " + companionId));
        }
        item.ItemQTY -= quantity;

        var levelExp = CompanionSettings[companionId].levelExp;
        int level = record.level.Value;
        int exp = record.exp.Value + gift.loyaltyReward * quantity;
        while (level <= levelExp.Count && exp >= levelExp[level - 1])
        {
            exp -= levelExp[level - 1];
            level++;
        }
        record.level.Value = level;
        // The exp is told even when unchanged: a level up changes what it is read against.
        record.exp.SetValueAndForceNotify(exp);
        record.skillPoint.Value += gift.skillPoinReward * quantity;
        return Observable.Return(record);
    }

    /// <summary>
    /// Shows the play dialog for the first animation that an owned companion's level has unlocked
    /// and that was not shown before; the callback runs when that dialog closes, or at once when
    /// there is none.
    /// </summary>
    public static void CheckAnyAnimationUnlockAndShowPopup(Action callback)
    {
        foreach (var record in Instance.UserCompanions.Values)
        {
            if (!Instance.CompanionAnimationSetting.TryGetValue(record.id, out var byLevel))
            {
                continue;
            }
            foreach (var animation in byLevel.Where(p => p.Key <= record.level.Value).SelectMany(p => p.Value))
            {
                if (Instance.shownAnimations.Add(animation.id))
                {
                    EpisodeMainPage.PopPlayAnimationDialog(record.id, animation).onCloseDelegate += callback;
                    return;
                }
            }
        }
        callback?.Invoke();
    }
}
