using System;

/// <summary>
/// One companion animation; CompanionManager files it under the level that unlocks it.
/// </summary>
[Serializable]
public class CompanionAnimationSetting
{
    public string id;
    public string name;
}
