/*
 * Drives the companion list page: two tabs split all configured companions into collected and
 * locked sets, each turned into banner data for a pooled scroll list. SetupPage shows the
 * collected tab, wires the tab bar and builds a pool of four cells whose OnCellUpdate hands each
 * cell's data to its CompanionBanner. Every ShowContent and every return to the page runs
 * CheckTutorial, which reads the current tutorial step and shows the matching guide text and
 * forced finger. Banners call back into OnCollectedBtnClicked and CheckTutorial after unlocks and
 * closed sub-pages, which is how the tutorial steps advance in a chain.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompanionBossListPage : PageControllerBase
{
    public UIScrollModule scrollModule;

    public TabBar buttonBar;
    public UIButton btnCollected;
    public UIButton btnLocked;

    public override void pageSignature()
    {
        signature = PageSignature.Companion;
    }

    public void SetupPage()
    {
        title = Localization.Get("PlayRoom_Title");
        OnCollectedBtnClicked();
        buttonBar.OnTabBarSelected = onTabBarSelected;

        // Pool of 4 reusable cells; each time a cell is given data, OnCellUpdate refreshes its
        // banner.
        StartCoroutine(scrollModule.initPool(4, OnCellUpdate));

        // Reports the page view with the owned companion count and the owned collection.
        UserActivityStream.Instance.PlayRoomView(
            CompanionManager.Instance.UserCompanions.Count, 
            CompanionManager.Instance.UserCompanions
        );
    }

    private void OnCellUpdate(GameObject go, object data)
    {
        var banner = go.GetComponent<CompanionBanner>();
        // Data items are built in ShowContent as CompanionBannerData, so the cast holds for items
        // from this page.
        var wrapperData = (CompanionBannerData)data;
        banner.importCompanionData(wrapperData.companionSetting, wrapperData.unlocked, wrapperData.companionBossListPage);
    }

    protected void onTabBarSelected(int selectedIndex)
    {
        // Index 0 is the collected tab and 1 the locked tab; any other index changes nothing.
        switch (selectedIndex)
        {
            case 0:
                OnCollectedBtnClicked();
                break;
            case 1:
                OnLockBtnClicked();
                break;
        }
    }

    public void OnCollectedBtnClicked()
    {
        // The active tab's button is disabled and the other enabled, so the selected tab cannot be
        // pressed again.
        btnCollected.isEnabled = false;
        btnLocked.isEnabled = true;
        ShowContent(true);
        CompanionManager.CheckAnyAnimationUnlockAndShowPopup(null);
      }

    public void OnLockBtnClicked()
    {
        btnCollected.isEnabled = true;
        btnLocked.isEnabled = false;
        ShowContent(false);
    }

    /// <summary>
    /// Per-row payload for the scroll list: the companion, which tab it is shown in, and the page
    /// that banner buttons report back to.
    /// </summary>
    public class CompanionBannerData
    {
        public CompanionSetting companionSetting;
        public bool unlocked;
        public CompanionBossListPage companionBossListPage;

        public CompanionBannerData(CompanionSetting companionSetting, bool unlocked, CompanionBossListPage companionBossListPage)
        {
            this.companionSetting = companionSetting;
            this.unlocked = unlocked;
            this.companionBossListPage = companionBossListPage;
        }
    }

    /// <summary>
    /// Rebuilds the scroll data for one tab. The two filters are exact complements: collected takes
    /// companions that are owned or whose criteria are all complete, locked takes those that are
    /// neither, so each configured companion appears in exactly one tab. A companion with no
    /// criteria counts as complete, since TrueForAll on an empty list is true. Collected rows are
    /// sorted by rarity highest first and locked rows lowest first; with rarities 1, 3 and 2 the
    /// collected order is 3, 2, 1.
    /// </summary>
    public void ShowContent(bool unlocked)
    {
        var dataWrapperList = new List<object>();

        IEnumerable<KeyValuePair<string, CompanionSetting>> orderedList;

        if (unlocked)
        {
            orderedList = from x 
                in CompanionManager.Instance.CompanionSettings.Where(x => CompanionManager.Instance.UserCompanions.ContainsKey(x.Key) == unlocked || CompanionSettingHelper.GetCriterias(x.Value).TrueForAll(c => c.IsCompleted()))
                orderby x.Value.rarity descending
                select x;
        }
        else
        {
            orderedList = from x
                in CompanionManager.Instance.CompanionSettings.Where(x => CompanionManager.Instance.UserCompanions.ContainsKey(x.Key) == unlocked && !CompanionSettingHelper.GetCriterias(x.Value).TrueForAll(c => c.IsCompleted()))
                          orderby x.Value.rarity
                          select x;
        }

        foreach (var setting in orderedList)
        {
            // The tab flag travels with each row and becomes the banner's displayUnlock.
            object data = new CompanionBannerData(setting.Value, unlocked, this);
            dataWrapperList.Add(data);
        }

        scrollModule.SetDataList(dataWrapperList);
        // Every tab switch and every refresh after an unlock re-evaluates the tutorial step.
        CheckTutorial();
    }

    public override void didAppear()
    {
        base.didAppear();
        // Reports CompanionStart to the tutorial when the page appears.
        TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.CompanionStart);
        CompanionManager.CheckAnyAnimationUnlockAndShowPopup(null);
    }

    public override void WillBeBack()
    {
        base.WillBeBack();
        // Coming back to this page re-checks the tutorial step.
        CheckTutorial();
    }

    
    /// <summary>
    /// Resets the tutorial control, then acts on the current step. Most steps show a guide text
    /// and, once it is dismissed, place a forced finger on one button of the first banner in the
    /// scroll pool. The steps chain across pages: unlock, then video, then train, gift and skill-up
    /// buttons, then the animation dialog and the main button. If the pool is null or its first
    /// cell has no banner, no finger is shown.
    /// </summary>
    public void CheckTutorial()
    {
        MainGameController.RunningGame.pageManager.TutorialControl.ResetPage();
        TutorialStepID currentTutorialStep = TutorialManager.CurrentTutorial.CurrentTutorialStep();
        switch (currentTutorialStep)
        {
            // Both steps lead to the unlock guide. The finger's tap callback raises the touch
            // blocker and moves to CompanionUnlocked; the unlock result then refreshes the
            // collected tab, whose CheckTutorial reaches the next case.
            case TutorialStepID.ProStageBattle1:
            case TutorialStepID.CompanionStart:
                GuideDialog.ShowGuideText(
                    Localization.Get("guide_msg_companion_1.02"),
                    GuideDialogPosition.Bottom,
                    () =>
                    {
                        GuideDialog.DismissGuideText();
                        if (scrollModule.elementPool != null)
                        {
                            var companionPanel = scrollModule.elementPool.First().GetComponent<CompanionBanner>();
                            if (companionPanel != null)
                            {
                                MainGameController.RunningGame.pageManager.TutorialControl.ShowFingerOnTarget(companionPanel.unlockBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate
                                {
                                    MainGameController.RunningGame.pageManager.setupTouchBlocker(true);
                                    TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.CompanionUnlocked);
                                }, false, null);
                            }
                        }
                    });
                break;
            case TutorialStepID.CompanionUnlocked:
                // Lowers the touch blocker raised by the unlock tap, then points at the video
                // button.
                MainGameController.RunningGame.pageManager.setupTouchBlocker(false);
                GuideDialog.ShowGuideText(
                    Localization.Get("guide_msg_companion_1.03"),
                    GuideDialogPosition.Bottom,
                    () =>
                    {
                        GuideDialog.DismissGuideText();
                        if (scrollModule.elementPool != null)
                        {
                            var companionPanel = scrollModule.elementPool.First().GetComponent<CompanionBanner>();
                            if (companionPanel != null)
                            {
                                MainGameController.RunningGame.pageManager.TutorialControl.ShowFingerOnTarget(companionPanel.vedioBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate
                                {
                                }, false, null);
                            }
                        }
                    });
                break;
            // Points at the train button; unlike the steps above, the guide text stays until the
            // finger's target is tapped.
            case TutorialStepID.CompanionAnimationCriteriaView:
                GuideDialog.ShowGuideText(
                    Localization.Get("guide_msg_companion_1.06"),
                    GuideDialogPosition.Bottom,
                    () =>
                    {
                        if (scrollModule.elementPool != null)
                        {
                            var companionPanel = scrollModule.elementPool.First().GetComponent<CompanionBanner>();
                            if (companionPanel != null)
                            {
                                MainGameController.RunningGame.pageManager.TutorialControl.ShowFingerOnTarget(companionPanel.trainBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate
                                {
                                    GuideDialog.DismissGuideText();
                                }, false, null);
                            }
                        }
                    });
                break;
            // Points at the gift button; the gift popups handle this same step from their side.
            case TutorialStepID.CompanionTrainItemUsed:
                GuideDialog.ShowGuideText(
                    Localization.Get("guide_msg_companion_1.13"),
                    GuideDialogPosition.Bottom,
                    () =>
                    {
                        if (scrollModule.elementPool != null)
                        {
                            var companionPanel = scrollModule.elementPool.First().GetComponent<CompanionBanner>();
                            if (companionPanel != null)
                            {
                                MainGameController.RunningGame.pageManager.TutorialControl.ShowFingerOnTarget(companionPanel.giftBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate
                                {
                                    GuideDialog.DismissGuideText();
                                }, false, null);
                            }
                        }
                    });
                break;
            // Reached once a gift was sent from the multi-item popup; points at the skill-up
            // button.
            case TutorialStepID.CompanionGiftSent:
                GuideDialog.ShowGuideText(
                    Localization.Get("guide_msg_companion_1.12"),
                    GuideDialogPosition.Bottom,
                    () =>
                    {
                        if (scrollModule.elementPool != null)
                        {
                            var companionPanel = scrollModule.elementPool.First().GetComponent<CompanionBanner>();
                            if (companionPanel != null)
                            {
                                MainGameController.RunningGame.pageManager.TutorialControl.ShowFingerOnTarget(companionPanel.skillUpBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate
                                {
                                    GuideDialog.DismissGuideText();
                                }, false, null);
                            }
                        }
                    });
                break;
            // No guide text here: directly opens the play-animation dialog for the first animation
            // under key 1 of the first banner's companion.
            case TutorialStepID.CompanionSkillUp:
                {
                    if (scrollModule.elementPool != null)
                    {
                        var companionPanel = scrollModule.elementPool.First().GetComponent<CompanionBanner>();
                        if (companionPanel != null)
                        {
                            var animationSetting = CompanionManager.Instance.CompanionAnimationSetting[companionPanel.companionSetting.id][1].First();
                            EpisodeMainPage.PopPlayAnimationDialog(companionPanel.companionSetting.id, animationSetting);
                        }
                    }
                    break;
                }
            // Points at a clone of the main button placed on the nav bar's main icon, leading the
            // player off this page.
            case TutorialStepID.CompanionAnimationUnlocked:
                GuideDialog.ShowGuideText(
                    Localization.Get("guide_msg_companion_1.18"),
                    GuideDialogPosition.Bottom,
                    () =>
                    {
                        GuideDialog.DismissGuideText();
                        var go = MainSceneController.Instance.CloneForClone(MainSceneController.Instance.MainBtn.gameObject, NavBar.Instance.navBottomBar.iconMain.gameObject);
                        MainGameController.RunningGame.pageManager.TutorialControl.ShowFingerOnTarget(go.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate
                        {
                        }, false, null);
                    });
                break;
            default:
                break;
        }
    }
} 
