/*
 * Holds a companion episode level id and animation setting; Start is empty.
 */
using UnityEngine;

public class CompanionEpisodeButton : MonoBehaviour
{
    public int companionEpisodeLvId;
    public CompanionAnimationSetting episodeSetting;

    enum buttonStatus
    {
        button_normal = 0,
        button_locked = 1,
    };

    public void Start()
    {
        
    }
}
