/*
 * Opens the companion screens by loading prefabs from Resources by path. Pages are instantiated as
 * children of this object, titled with the companion's name and told they appeared; popups go
 * through CommonMethod.ShowPopUpPage and come back to the caller for further setup.
 */
using UnityEngine;

/// <summary>
/// Opens the companion pages and popups from the main page.
/// </summary>
public class MainPageController : MonoBehaviour
{
    public static MainPageController instance;

    void Awake()
    {
        instance = this;
    }

    public void OpenCompanionTrain(CompanionSetting setting)
    {
        ShowPage("Prefabs/Pages UI/Companion/CompanionTrainPage", setting);
    }

    public CompanionGiveItemPopup OpenGiveGiftPage(CompanionSetting setting)
    {
        var popup = ShowPopup("Prefabs/Pages UI/Companion/CompanionGiveItemPopupPage").GetComponent<CompanionGiveItemPopup>();
        popup.Setup(setting);
        return popup;
    }

    public PopupPageContainer OpenCompanionSkillPage(CompanionSetting setting)
    {
        var popup = ShowPopup("Prefabs/Pages UI/Companion/CompanionSkillPopupPage").GetComponent<PopupPageContainer>();
        popup.TitleLabel.text = setting.name;
        return popup;
    }

    public void SwitchEpisodeGalleryViewPage(CompanionSetting setting)
    {
        ShowPage("Prefabs/Pages UI/Companion/EpisodeGalleryViewPage", setting);
    }

    static GameObject ShowPopup(string path)
    {
        return CommonMethod.ShowPopUpPage(Resources.Load(path) as GameObject);
    }

    /// <summary>
    /// Shows a new instance of the page prefab, titled with the companion's name.
    /// </summary>
    void ShowPage(string path, CompanionSetting setting)
    {
        var page = Instantiate(Resources.Load<PageControllerBase>(path), transform);
        page.title = setting.name;
        page.gameObject.SetActive(true);
        // By the time didAppear runs, the page's Awake has already called pageSignature, whether
        // the prefab was saved active or inactive.
        page.didAppear();
    }
}
