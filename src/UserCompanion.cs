using UniRx;

/// <summary>
/// A companion the player owns: its level, the exp gathered toward the next level, and its skill
/// points.
/// </summary>
public class UserCompanion
{
    public string id;
    public ReactiveProperty<int> level = new ReactiveProperty<int>(1);
    public ReactiveProperty<int> exp = new ReactiveProperty<int>(0);
    public ReactiveProperty<int> skillPoint = new ReactiveProperty<int>(0);
}
