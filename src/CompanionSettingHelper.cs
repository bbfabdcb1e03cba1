using System;
using System.Collections.Generic;

public static class CompanionSettingHelper
{
    public static IObservable<int> GetCurrentExp(UserCompanion record)
    {
        return record.exp;
    }

    public static bool ReachMaxLevel(UserCompanion record)
    {
        return record.level.Value > SettingOf(record).levelExp.Count;
    }

    /// <summary>
    /// A float, so that exp divided by it gives the share of the bar.
    /// </summary>
    public static float NextLevelExpRequired(UserCompanion record)
    {
        return SettingOf(record).levelExp[record.level.Value - 1];
    }

    public static List<CompanionCriteria> GetCriterias(CompanionSetting setting)
    {
        return setting.criterias;
    }

    static CompanionSetting SettingOf(UserCompanion record)
    {
        return CompanionManager.Instance.CompanionSettings[record.id];
    }
}
