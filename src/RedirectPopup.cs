using System.Collections;

public enum RestorePageId
{
    None,
}

/// <summary>
/// Tells the player where a reward can be had, and which page to come back to.
/// </summary>
public class RedirectPopup : PopupPageContainer
{
    public UILabel descLabel;
    public RestorePageId restorePageId;

    public void setupPopup(RedirectData data, Hashtable extraData)
    {
        restorePageId = (RestorePageId)extraData["page_id"];
        descLabel.text = Localization.Get(data.description);
    }
}
