using UnityEngine;

/// <summary>
/// The companions' episode page; it also pops the dialog that plays an unlocked animation.
/// </summary>
public class EpisodeMainPage : PageControllerBase
{
    public static PopupPageContainer PopPlayAnimationDialog(string companionId, CompanionAnimationSetting animationSetting)
    {
        var dialog = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/Companion/PlayAnimationDialog") as GameObject).GetComponent<PopupPageContainer>();
        dialog.TitleLabel.text = CompanionManager.Instance.CompanionSettings[companionId].name + " " + Localization.Get(animationSetting.name);
        return dialog;
    }
}
