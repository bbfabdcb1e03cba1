/*
 * One gift entry in the give-gift list: shows an item's name, icon, owned quantity and reward
 * text, and opens either a quantity popup or a popup pointing to where the item can be obtained.
 * Setup reads the item from the player's items, or from server base info at quantity 0 when not
 * owned. Closing the quantity popup calls Setup again so the row shows the count left after
 * giving.
 */
using System.Collections;
using System.Text;
using UnityEngine;

public class CompanionGiftItem : MonoBehaviour
{
    public ImageFromFile itemIcon;
    public UILabel itemNameLabel;
    public UILabel itemDesc;
    public UILabel quantityLabel;
    public UIButton giveBtn;
    CompanionItemSetting itemSetting;
    string companionId;
    int itemQTY;

    public void Setup(CompanionItemSetting itemSetting, string companionId)
    {
        this.companionId = companionId;
        this.itemSetting = itemSetting;

        if(!MainGameController.RunningGame.playerInfo.itemDict.TryGetValue(itemSetting.id, out var itemData))
        {
            // An item the player lacks is still shown, at quantity 0, from server base data; if
            // that lookup throws, the alert is shown and the rest of the row is left untouched.
            try
            {
                itemQTY = 0;
                quantityLabel.text = "0";
                itemData = ServerSettingManager.Instance.dict_AllItemBaseInfo[itemSetting.id];
            }
            catch
            {
                PopupAlert.ShowAlertMessage("No Item " + itemSetting.id, 2.0f, "ff0000", 10002, false);
                return;
            }
        }
        else
        {
            itemQTY = itemData.ItemQTY;
            quantityLabel.text = itemData.ItemQTY.ToString();
        }

        itemNameLabel.text = itemData.ItemName;

        // Load image
        itemIcon.Unload();
        // Unload above drops the previous texture, since Setup runs again on the same row after a
        // gift.
        itemIcon.filePath = itemData.ItemIconPath;
        itemIcon.LoadTex();

        // Rewards of 0 are left out; for loyalty 5 and skill points 0 the text is the loyalty line
        // only, ending in a newline.
        var sb = new StringBuilder();
        if(itemSetting.loyaltyReward != 0)
        {
            sb.Append(Localization.Get("loyaltyReward") + " " + itemSetting.loyaltyReward + "\n");
        }
        if(itemSetting.skillPoinReward != 0)
        {
            sb.Append(Localization.Get("skillPointReward") + " " + itemSetting.skillPoinReward);
        }
        itemDesc.text = sb.ToString();
    }

    public void ShowSuccessEffectOn(GameObject obj)
    {
        var lvup = Instantiate(Resources.Load<Lvup>("Prefabs/Other/LvUp"));
        Utility.ResetRenderOrder(lvup.gameObject, 300);
        lvup.Init(obj.transform);
        lvup.Play();
    }

    public void OnGiveClick()
    {
        // itemQTY is 0 for unowned items, which sends the tap to the redirect popup instead.
        if(itemQTY > 0)
        {
            var popObj = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/Companion/CompanionGiveMultiItemPopupPage") as GameObject);
            if (popObj.GetComponent<CompanionGiveMultiItemPopup>() != null)
            {
                var popup = popObj.GetComponent<CompanionGiveMultiItemPopup>();
                popup.SetUpItemData(itemSetting, companionId);
                popup.onCloseDelegate = () =>
                {
                    Setup(itemSetting, companionId);
                };
            }
        }
        else
        {
            ShowRedirectPopup();
        }
    }

    public void ShowRedirectPopup()
    {
        GameObject redirectPopupObj = null;
        var data = RedirectSetting.Instance.getRedirectDataBy(RewardType.Item, itemSetting.id);
        // With no redirect data for the item the tap does nothing.
        if(data != null)
        {
            redirectPopupObj = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/RedirectSys/ItemRedirectPopup") as GameObject);
            var popup = redirectPopupObj.GetComponent<RedirectPopup>();
            if (popup != null)
            {
                popup.onCloseDelegate = () => {
                    redirectPopupObj = null;
                };
                Hashtable extraData = new Hashtable();
                extraData.Add("page_id", RestorePageId.None);
                popup.setupPopup(data, extraData);
            }
        }
    }
}
