// Stand-in of Unity's Android player class (Java com.unity3d.player.UnityPlayer): the activity the
// plug-in calls are made for.
namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static readonly object currentActivity = new object();
    }
}
