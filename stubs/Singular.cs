// Stand-in of the Singular Unity SDK (SingularSDK): it keeps what it is told, so a host can read it.
using System.Collections.Generic;

public static class SingularSDK
{
    public static bool initialized;
    public static string customUserId;
    public static readonly List<KeyValuePair<string, Dictionary<string, object>>> events = new List<KeyValuePair<string, Dictionary<string, object>>>();

    public static void InitializeSingularSDK() => initialized = true;

    public static void SetCustomUserId(string customUserId) => SingularSDK.customUserId = customUserId;

    public static void Event(Dictionary<string, object> args, string name) =>
        events.Add(new KeyValuePair<string, Dictionary<string, object>>(name, args));
}
