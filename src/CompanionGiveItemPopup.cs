/*
 * Gift page for one owned companion: lists one gift entry per configured companion item and keeps
 * level, exp and skill point labels bound to the companion's record for as long as the popup
 * lives. Setup returns false, having set only the title, when the companion is not owned. Every
 * skill point change re-runs CheckTutorial, so a gift sent from the quantity popup moves the
 * tutorial's finger to this page's close button.
 */
using UnityEngine;
using UniRx;

public class CompanionGiveItemPopup : PopupPageContainer
{
    public CompanionGiftItem giftItemPrefab;
    public UILabel levelLabel;
    public UILabel expLabel;
    public UISlider expProgression;
    public UILabel skillPointLabel;
    public UIGrid itemGrid;

    CompanionGiftItem firstItem;
    CompanionGiftItem secondItem;

    public UIButton closeBtn;

    public bool Setup(CompanionSetting companionSetting)
    {
        TitleLabel.text = Localization.Get("SentGiftTo") + companionSetting.name;
        if(!CompanionManager.Instance.UserCompanions.TryGetValue(companionSetting.id, out var userRecord))
        {
            return false;
        }

        var itemList = MainGameController.RunningGame.playerInfo.itemDict;
        foreach(var kvPair in InfoManagerOf<CompanionItemSetting>.instance.InfoMap)
        {
            // One entry per configured item; the first and second created are kept for the
            // tutorial, and the second-item test runs before firstItem is set so the first pass
            // fills only firstItem.
            var giftItem = Instantiate(giftItemPrefab, itemGrid.transform);

            // Boss Edward's guide
            if(firstItem != null && secondItem == null)
            {
                secondItem = giftItem;
            }

            if(firstItem == null)
            {
                firstItem = giftItem;
            }

            giftItem.Setup(kvPair.Value, companionSetting.id);
        }
        itemGrid.Reposition();

        userRecord.level.Subscribe(lv =>
        {
            levelLabel.text = "LV" + lv;
        }).AddTo(this);

        CompanionSettingHelper.GetCurrentExp(userRecord).Subscribe(exp =>
        {
            // At max level the label reads MAX and the bar is full; below it the label is current
            // over required exp, such as 40/100.
            if(CompanionSettingHelper.ReachMaxLevel(userRecord))
            {
                expLabel.text = "MAX";
                expProgression.value = 1;
            }
            else
            {
                expLabel.text = exp + "/" + CompanionSettingHelper.NextLevelExpRequired(userRecord);
                expProgression.value = Mathf.Clamp01(exp / CompanionSettingHelper.NextLevelExpRequired(userRecord));
            }
        }).AddTo(this);

        userRecord.skillPoint.Subscribe(v =>
        {
            skillPointLabel.text = v.ToString();
            CheckTutorial();
        }).AddTo(this);

        // Add giving tutorial lock
        CheckTutorial();

        return true;
    }

    public void CheckTutorial()
    {
        var tutorialControl = MainGameController.RunningGame.pageManager.TutorialControl;
        TutorialStepID currentTutorialStep = TutorialManager.CurrentTutorial.CurrentTutorialStep();
        switch (currentTutorialStep)
        {
            // Guides to the second gift entry's give button; the guide text stays until that
            // button is tapped.
            case TutorialStepID.CompanionTrainItemUsed:
                GuideDialog.ShowGuideText(
                    Localization.Get("guide_msg_companion_1.15"),
                    GuideDialogPosition.Bottom,
                    () =>
                    {
                        tutorialControl.ShowFingerOnTarget(secondItem.giveBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate
                        {
                            GuideDialog.DismissGuideText();
                        }, false, null);
                    }
                 );
                break;
            case TutorialStepID.CompanionGiftSent:
                // After a gift the finger goes straight to the close button, with no guide text.
                tutorialControl.ShowFingerOnTarget(closeBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate
                 {
                 }, false, null);
                break;
        }
    }
} 
