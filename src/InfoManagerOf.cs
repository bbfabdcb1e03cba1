using System.Collections.Generic;

/// <summary>
/// The game data of one kind, by id.
/// </summary>
public class InfoManagerOf<T>
{
    public static InfoManagerOf<T> instance = new InfoManagerOf<T>();

    public Dictionary<string, T> InfoMap = new Dictionary<string, T>();
}
