/*
 * Quantity picker for giving several of one item to a companion. SetUpItemData loads the item and
 * owned count and sizes the slider. The slider position is the single source for the give count,
 * which SliderChange converts and SetUpGiveMultiItemData shows along with the skill points it
 * adds. The step, min and max buttons only move the slider. Sending closes the popup on success,
 * and during the tutorial the give button's tap moves the step to CompanionGiftSent.
 */
using UnityEngine;
using UniRx;

public class CompanionGiveMultiItemPopup : PopupPageContainer
{
    public delegate void UpdateCellDelegate(int sweepCount);

    public UpdateCellDelegate updateBattleCell;

    //selectItemPopup's begin
    public UILabel itemNameLabel;
    public UILabel itemNumLabel;
    public UISlider slider;
    public UISprite barSprite;
    public UISprite thumbSprite;
    public UIButton addBtn;
    public UIButton prevBtn;

    public UILabel SkillPointLabel;
    public UILabel AddPointLabel;

    protected int itemEffectValue; //the effectValue of the itemData
    protected int giveQuantity; //the quantity of the sweeps going to do
    protected int giftQuantity; //the max amount of the item user have

    public UIButton maxBtn;
    public UIButton minBtn;
    public UIButton giveBtn;

    int sweepItemPurchaseLimit;
    //selectItemPopup's end

    CompanionItemSetting itemSetting;
    string companionId;

    protected override void Start()
    {
        base.Start();
    }

    void OnEnable()
    {
        SetUpGiveMultiItemData();
    }

    public void SetUpItemData(CompanionItemSetting itemSetting, string companionId)
    {
        this.itemSetting = itemSetting;
        this.companionId = companionId;

        TitleLabel.text = Localization.Get("SentGiftTo") + CompanionManager.Instance.CompanionSettings[companionId].name;

        if (!MainGameController.RunningGame.playerInfo.itemDict.TryGetValue(itemSetting.id, out var itemData))
        {
            try
            {
                itemData = ServerSettingManager.Instance.dict_AllItemBaseInfo[itemSetting.id];
            }
            catch
            {
                PopupAlert.ShowAlertMessage("No Item " + itemSetting.id, 2.0f, "ff0000", 10002, false);
                return;
            }
        }

        // Without an owned record the labels and slider stay unset.
        if(!CompanionManager.Instance.UserCompanions.TryGetValue(companionId, out var userRecord))
        {
            return;
        }
        {
            itemNameLabel.text = itemData.ItemName;
            itemEffectValue = itemSetting.skillPoinReward;

            giftQuantity = itemData.ItemQTY;

            SkillPointLabel.text = userRecord.skillPoint.ToString();

            // A single item pins the slider at the full end and disables it; otherwise it starts
            // at 0, the one-item end. Steps equal the owned count with a minimum of 2, so 5 items
            // give positions for 1 to 5.
            slider.value = giftQuantity == 1 ? 1 : 0;
            slider.numberOfSteps = giftQuantity > 2 ? giftQuantity : 2;
            if (giftQuantity == 1)
            {
                slider.enabled = false;
            }
        }
        CheckTutorial();
    }

    public void SetUpGiveMultiItemData()
    {
        // Two-digit counts such as 03 / 12, then the skill points added, such as +60 for 3 items
        // at 20 each.
        itemNumLabel.text = giveQuantity.ToString("00") + " / " + giftQuantity.ToString("00");

        AddPointLabel.text = "+" + (giveQuantity * itemEffectValue);

        // Step and max buttons turn off at the owned count, step back and min at one.
        addBtn.isEnabled = maxBtn.isEnabled = (giveQuantity == giftQuantity) ? false : true;
        prevBtn.isEnabled = minBtn.isEnabled = (giveQuantity == 1) ? false : true;
    }

    /// <summary>
    /// Maps the slider position to a count from 1 to giftQuantity. step is the gap between
    /// positions, and a tenth of it is added before flooring to absorb float error: with 5 items,
    /// step 0.25, a value of 0.5 gives floor(2.025) = 2, so giveQuantity 3; a value of 1 gives 5.
    /// </summary>
    public void SliderChange()
    {
        if (giftQuantity > 1)
        {
            float step = 1f / (slider.numberOfSteps - 1);
            float add = step / 10;
            int result = Mathf.FloorToInt((slider.value / step) + add);
            giveQuantity = result + 1;
        }
        else
        {
            giveQuantity = 1;
        }

        SetUpGiveMultiItemData();
    }

    /// <summary>
    /// Moves the slider one position; giveQuantity itself is recomputed from the slider in
    /// SliderChange.
    /// </summary>
    public void AddGiveQuantity()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        if (giveQuantity < giftQuantity)
            slider.value += 1f / (slider.numberOfSteps - 1);
    }

    public void PrevGiveQuantity()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        if (giveQuantity > 1)
            slider.value -= 1f / (slider.numberOfSteps - 1);
    }

    public void MaxQuantity() //max
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        slider.value = 1;
    }

    public void MinQuantity()  //min
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        slider.value = 0;
    }

    public void OnSendGiftClick()
    {
        // CatchIgnore swallows a failed send, so the popup stays open then and closes only on
        // success.
        CompanionManager.Instance.SentGift(companionId, itemSetting.id, giveQuantity).CatchIgnore().Subscribe(x =>
        {
            OnClose();
        });
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    public void CheckTutorial()
    {
        var tutorialControl = MainGameController.RunningGame.pageManager.TutorialControl;
        TutorialStepID currentTutorialStep = TutorialManager.CurrentTutorial.CurrentTutorialStep();
        switch (currentTutorialStep)
        {
            case TutorialStepID.CompanionTrainItemUsed:
                // The give button's tap moves the tutorial to CompanionGiftSent, which the gift
                // page and list page then act on.
                tutorialControl.ShowFingerOnTarget(giveBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate
                {
                    TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.CompanionGiftSent);
                }, false, null);
                break;
        }
    }

}
