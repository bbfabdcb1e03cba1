using System;
using System.Collections.Generic;

/// <summary>
/// A companion as the game data describes it: its rarity, what unlocks it and the exp each level
/// needs.
/// </summary>
[Serializable]
public class CompanionSetting
{
    public string id;
    public string name;
    public int rarity;
    /// <summary>
    /// levelExp[i] is the exp that level i + 1 needs to reach the next; the last level is
    /// levelExp.Count + 1.
    /// </summary>
    public List<int> levelExp = new List<int>();
    public List<CompanionCriteria> criterias = new List<CompanionCriteria>();
}
