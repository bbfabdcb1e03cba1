/*
 * Fills one row of the companion list from a companion setting and its owned record, and forwards
 * the row's buttons to other companion pages. The list page's cell update calls
 * importCompanionData with new data, so the method first ends the reactive bindings of the
 * previous companion. It then binds the level, skill point and exp widgets to the owned record,
 * loads the banner image and picks which content block to show. Condition bars it creates are kept
 * for later imports. Unlock results and closed gift or skill pages report back to the owning list
 * page so its tutorial check runs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class CompanionBanner : MonoBehaviour
{
    public CompanionSetting companionSetting;
    public UILabel nameLB;
    public UILabel levellLB;
    public UISlider bossExpBar;
    public UILabel skillPointLB;

    public UIGrid ConditionGrid;
    public GameObject unlockedContent;
    public GameObject lockedContent;
    public GameObject completedContent;
    public ImageFromFile bannerLoader;
    public CompanionBossListPage companionBossListPage;
    public CompanionUnlockConditionBar unlockConditionBarPrefab;

    public UIButton unlockBtn;
    public UIButton vedioBtn;
    public UIButton skillUpBtn;
    public UIButton giftBtn;
    public UIButton trainBtn;

    /// <summary>
    /// Condition bars created so far for this row; the list only grows, and bars beyond the current
    /// companion's criteria count are hidden rather than destroyed.
    /// </summary>
    List<CompanionUnlockConditionBar> unlockBarList = new List<CompanionUnlockConditionBar>();
    // The level, skill point and exp bindings of the companion the row shows now.
    List<IDisposable> recordBindings = new List<IDisposable>();

    public void importCompanionData(CompanionSetting companionSetting, bool displayUnlock, CompanionBossListPage companionBossListPage)
    {
        this.companionSetting = companionSetting;
        string id = companionSetting.id;
        this.companionBossListPage = companionBossListPage;

        // A recycled row drops the bindings of the companion it showed before.
        recordBindings.ForEach(binding => binding.Dispose());
        recordBindings.Clear();

        if(CompanionManager.Instance.UserCompanions.TryGetValue(id, out var record))
        {
            // Each binding lasts until the row is re-imported or destroyed.
            record.skillPoint.Subscribe(change =>
            {
                skillPointLB.text = change.ToString();
            }).AddTo(recordBindings);

            record.level.Subscribe(change =>
            {
                levellLB.text = change.ToString();
            }).AddTo(recordBindings);

            CompanionSettingHelper.GetCurrentExp(record).Subscribe(change =>
            {
                // At max level the bar is shown full whatever the exp value is; otherwise it is
                // current exp over the exp needed for the next level, clamped to the 0..1 range,
                // so any overshoot still shows as full.
                if(CompanionSettingHelper.ReachMaxLevel(record))
                {
                    bossExpBar.value = 1;
                }
                else
                {
                    bossExpBar.value = Mathf.Clamp01(change / CompanionSettingHelper.NextLevelExpRequired(record));
                }
            }).AddTo(recordBindings);
        }
        else
        {
            // An unowned companion has no level, skill points or exp to show.
            levellLB.text = "";
            skillPointLB.text = "";
            bossExpBar.value = 0;
        }

        nameLB.text = companionSetting.name;
        // A banner texture already available through AssetsManager is used directly; otherwise it
        // is loaded from a per-companion path built from the id.
        var tex = AssetsManager.LoadCompanionBanner(id);
        if(tex != null)
        {
            bannerLoader.ui1.mainTexture = tex;
        }
        else
        {
            string path = string.Format("/companion/C{0}/List_Icon.png", id);
            bannerLoader.LoadTex(path);
        }

        // displayUnlock is true on the collected tab, which lists owned companions and also
        // unowned ones whose unlock criteria are all complete, so a missing record there means the
        // companion is ready to unlock: the completed block is shown and the banner greyed.
        if(displayUnlock)
        {
            // record is still the default left by the failed TryGetValue above when the companion
            // is not owned.
            if(record == null)
            {
                unlockedContent.SetActive(false);
                lockedContent.SetActive(false);
                completedContent.SetActive(true);
                bannerLoader.GetComponent<UITexture>().color = Utility.hexToColor("8f8f8f");
            }
            else
            {
                unlockedContent.SetActive(true);
                lockedContent.SetActive(false);
                completedContent.SetActive(false);
                bannerLoader.GetComponent<UITexture>().color = Color.white;
            }            
        }
        else
        {
            lockedContent.SetActive(true);

            // Creates just enough extra bars for this companion's criteria; for example a row
            // holding 2 bars that now shows a companion with 4 criteria instantiates 2 more under
            // the grid.
            if(unlockBarList.Count < CompanionSettingHelper.GetCriterias(companionSetting).Count)
            {
                for(int i = unlockBarList.Count; i < CompanionSettingHelper.GetCriterias(companionSetting).Count; ++i)
                {
                    var bar = Instantiate(unlockConditionBarPrefab, ConditionGrid.transform);
                    unlockBarList.Add(bar);
                }
            }

            // Fills bars in criteria order and hides the surplus, so a row reused from a
            // 4-criteria companion for a 3-criteria one hides its fourth bar.
            for(int i = 0; i < unlockBarList.Count; ++i)
            {
                var criteriaLsit = CompanionSettingHelper.GetCriterias(companionSetting);
                if (i < criteriaLsit.Count)
                {
                    unlockBarList[i].Setup(criteriaLsit[i]);
                    unlockBarList[i].gameObject.SetActive(true);
                }
                else
                {
                    unlockBarList[i].gameObject.SetActive(false);
                }
            }
            // Reposition lays the grid out again after bars were shown or hidden.
            ConditionGrid.Reposition();

            unlockedContent.SetActive(false);
            completedContent.SetActive(false);
            bannerLoader.GetComponent<UITexture>().color = Utility.hexToColor("8f8f8f");
        }
    }

    public void OnUnlockClicked()
    {
        var request = CompanionManager.Instance.UnlockCompanion(companionSetting.id);
        // The collected tab is rebuilt either way: on success the new companion appears there; a
        // failed unlock, refused without a message, shows the companion where it now stands and
        // lets CheckTutorial lift the touch blocker that the tutorial's unlock tap set.
        request.Subscribe(r =>
        {
            companionBossListPage.OnCollectedBtnClicked();
        }, error =>
        {
            companionBossListPage.OnCollectedBtnClicked();
        }).AddTo(this);
    }

    public void OnTrainButtonClick()
    {
        MainPageController.instance.OpenCompanionTrain(companionSetting);
    }

    public void OnGivingButtonClick()
    {
        // When the gift page closes, the list page's tutorial check runs again so the next
        // tutorial step can point at the next button.
        MainPageController.instance.OpenGiveGiftPage(companionSetting).onCloseDelegate += companionBossListPage.CheckTutorial;
    }

    public void OnSkillButtonClick()
    {
        MainPageController.instance.OpenCompanionSkillPage(companionSetting).onCloseDelegate += companionBossListPage.CheckTutorial;
    }

    public void OnVideoButtonClick()
    {
        MainPageController.instance.SwitchEpisodeGalleryViewPage(companionSetting);
    }

    /// <summary>
    /// The row's bindings end with it, so the record streams no longer call back into this row.
    /// </summary>
    void OnDestroy()
    {
        recordBindings.ForEach(binding => binding.Dispose());
    }
}
