/*
 * Each test rebuilds the host scene and data with Build and then drives the companion list page
 * the way the game's navigation does, calling SetupPage and then didAppear. It taps the page's
 * tabs, its banner buttons and the popups those buttons open, and checks labels, enabled states
 * and the player's records. The helpers read state back from the scroll module's pooled cells and
 * from whatever Last finds. Because the pool recycles cells, each check reads the cells again
 * after a tap and does not keep an earlier cell reference. The tutorial tests move forward by
 * tapping the guide text and then the finger.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static CompanionHost;

// The companion screens, through the game's own classes as the game joins them;
// CompanionHost plays the editor and the scene, taps are OnClick followed by a frame.
public class CompanionTests
{
    /// <summary>
    /// Same order as the game's navigation: SetupPage fills the page before didAppear runs, and the
    /// tutorial guide starts from didAppear.
    /// </summary>
    static CompanionBossListPage Open()
    {
        var page = Build();
        page.SetupPage();
        page.didAppear();
        return page;
    }

    /// <summary>
    /// The first active content group wins, checked as unlocked, then completed, then locked; a
    /// cell with all three groups hidden reads "none".
    /// </summary>
    static string Layout(CompanionBanner b) =>
        b.unlockedContent.activeSelf ? "unlocked" : b.completedContent.activeSelf ? "completed" : b.lockedContent.activeSelf ? "locked" : "none";

    /// <summary>
    /// Only active cells are read, in pool order, because the pool also holds hidden cells that the
    /// current tab did not fill.
    /// </summary>
    static string[] Names() =>
        Page.scrollModule.elementPool.Where(c => c.activeSelf).Select(c => c.GetComponent<CompanionBanner>().nameLB.text).ToArray();

    /// <summary>
    /// Hidden bars in the grid are skipped, and each remaining bar reads as its label followed by "
    /// done" when its completed mark is on.
    /// </summary>
    static string[] Bars(CompanionBanner b) => b.ConditionGrid.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
        .Select(t => t.GetComponent<CompanionUnlockConditionBar>()).Select(c => c.conditionLabel.text + (c.completedMark.activeSelf ? " done" : "")).ToArray();

    static CompanionGiftItem[] Rows(CompanionGiveItemPopup popup) =>
        popup.itemGrid.transform.Cast<Transform>().Select(t => t.GetComponent<CompanionGiftItem>()).ToArray();

    /// <summary>
    /// The tuple order is count label, points label, then whether the add, max, prev and min
    /// buttons are enabled.
    /// </summary>
    static (string, string, bool, bool, bool, bool) State(CompanionGiveMultiItemPopup q) =>
        (q.itemNumLabel.text, q.AddPointLabel.text, q.addBtn.isEnabled, q.maxBtn.isEnabled, q.prevBtn.isEnabled, q.minBtn.isEnabled);

    /// <summary>
    /// Returns null while the guide dialog is hidden, so an assert can also check that no guide is
    /// showing.
    /// </summary>
    static string Guide => GuideDialog.instance.gameObject.activeSelf ? GuideDialog.instance.label.text : null;

    static UserCompanion Record(string id) => CompanionManager.Instance.UserCompanions[id];

    static int Held(string item) => Game.playerInfo.itemDict[item].ItemQTY;

    [Fact]
    public void ListPage_FillsTheTabsAndBanners()
    {
        var page = Open();
        // The pool holds four cells even though the collected tab fills only two of them.
        Assert.Equal(4, page.scrollModule.elementPool.Count);
        Assert.Equal(new[] { "Bella", "Alice" }, Names());
        var bella = Cell(0);
        // Bella's criteria are met but she is not owned, so her banner is in the completed layout
        // and its texture comes from the Resources entry named C102.
        Assert.Equal(("completed", "C102"), (Layout(bella), bella.bannerLoader.ui1.mainTexture.name));
        Assert.Equal(Utility.hexToColor("8f8f8f"), bella.bannerLoader.ui1.color);
        var alice = Cell(1);
        // Alice has 50 exp against levelExp[0] of 100, so the bar reads 50 / 100 = 0.5 at level 1
        // with her 2 skill points.
        Assert.Equal(("unlocked", "1", "2", 0.5f), (Layout(alice), alice.levellLB.text, alice.skillPointLB.text, alice.bossExpBar.value));
        Assert.Equal((640, Color.white), (alice.bannerLoader.ui1.mainTexture.width, alice.bannerLoader.ui1.color));

        Tap(page.btnLocked);
        Assert.Equal(new[] { "Cora" }, Names());
        // A locked banner loads no texture.
        Assert.Equal(("locked", null), (Layout(Cell(0)), Cell(0).bannerLoader.ui1.mainTexture));
        // Three shards are held, but the bar reads 1/1 because that is all the criterion asks for;
        // no key is held, so that criterion stays open.
        Assert.Equal(new[] { "Shard 1/1 done", "Key 0/1" }, Bars(Cell(0)));
        // The button of the active tab is the disabled one.
        Assert.Equal((true, false), (page.btnCollected.isEnabled, page.btnLocked.isEnabled));

        Tap(page.btnCollected);
        Assert.Equal(new[] { "Bella", "Alice" }, Names());
        Assert.Equal("completed", Layout(Cell(0)));
    }

    [Fact]
    public void LockedTab_LowestRarityFirst_DragRecyclesCells()
    {
        var page = Build();
        var names = new[] { "Dana", "Eve", "Finn", "Gil", "Hana" };
        for (int i = 0; i < names.Length; i++)
        {
            // Builds ids "104" to "108". Dana gets rarity 0 and the others get 4 to 7, so Cora's
            // rarity of 1 falls between Dana and Eve.
            CompanionManager.Instance.CompanionSettings["10" + (4 + i)] = new CompanionSetting
            {
                id = "10" + (4 + i), name = names[i], rarity = i == 0 ? 0 : 3 + i, criterias = { new CompanionCriteria { itemId = Key, quantity = 1 } },
            };
        }
        // The settings are added after Build and before SetupPage, so the page reads them when it
        // fills the tabs.
        page.SetupPage();
        Tap(page.btnLocked);
        // Sorted by rarity 0, 1, 4, 5, 6, 7, but only the first four fit in the four cells.
        Assert.Equal(new[] { "Dana", "Cora", "Eve", "Finn" }, Names());
        Assert.Equal(new[] { "Key 0/1" }, Bars(Cell(0)));

        // Six companions in four cells: a drag up past the end, then down past the start.
        page.scrollModule.gameObject.SendMessage("OnDrag", new Vector2(0f, 1000f));
        // After the drag the last four companions show, Eve through Hana.
        Assert.Equal(new[] { "Eve", "Finn", "Gil", "Hana" }, Names());
        page.scrollModule.gameObject.SendMessage("OnDrag", new Vector2(0f, -1000f));
        Assert.Equal(new[] { "Dana", "Cora", "Eve", "Finn" }, Names());
    }

    [Fact]
    public void BannerButtons_UnlockAndOpenTheirPages()
    {
        Open();
        // Bella's completed layout offers the unlock button, and one tap makes her owned at level
        // 1.
        Tap(Cell(0).unlockBtn);
        Assert.Equal(1, Record(Bella).level.Value);
        Assert.Equal(new[] { "Bella", "Alice" }, Names());
        Assert.Equal(("unlocked", "1"), (Layout(Cell(0)), Cell(0).levellLB.text));
        // Unlocking opens the animation dialog titled with her name and her level-1 animation.
        Assert.Equal("Bella anim_bella_1", Last<PopupPageContainer>().TitleLabel.text);

        var alice = Cell(1);
        Tap(alice.trainBtn);
        Assert.Equal(("CompanionTrainPage(Clone)", "Alice"), (Last<PageControllerBase>().name, Last<PageControllerBase>().title));
        Tap(alice.vedioBtn);
        Assert.Equal(("EpisodeGalleryViewPage(Clone)", "Alice"), (Last<PageControllerBase>().name, Last<PageControllerBase>().title));
        Tap(alice.skillUpBtn);
        Assert.Equal(("CompanionSkillPopupPage(Clone)", "Alice"), (Last<PopupPageContainer>().name, Last<PopupPageContainer>().TitleLabel.text));
        // The gift popup is titled with the companion's name.
        Tap(alice.giftBtn);
        var gift = Last<CompanionGiveItemPopup>();
        Assert.Equal("SentGiftToAlice", gift.TitleLabel.text);
        GuideDialog.DismissGuideText();
        Tap(gift.closeBtn);
        Assert.True(gift == null);
        // Closing the gift popup shows the start step's guide again, even though it was dismissed
        // just before the close.
        Assert.Equal("guide_msg_companion_1.02", Guide);

        // The row that showed Bella shows Cora: Bella's bindings are gone, Cora's labels empty.
        Tap(Page.btnLocked);
        // If the cell still followed Bella's record, this change would show up in its skill point
        // label.
        Record(Bella).skillPoint.Value = 9;
        Assert.Equal(("Cora", "", ""), (Cell(0).nameLB.text, Cell(0).levellLB.text, Cell(0).skillPointLB.text));
    }

    [Fact]
    public void Unlock_WithAnOpenCriterion_IsRefusedSilently()
    {
        Open();
        // Bella needs three shards, so with two held her criterion is open again.
        Game.playerInfo.itemDict[Shard].ItemQTY = 2; // Bella's criterion is open again
        GuideThenFinger("guide_msg_companion_1.02", Cell(0).unlockBtn);
        Assert.False(CompanionManager.Instance.UserCompanions.ContainsKey(Bella));
        // The list is rebuilt without Bella, and the tutorial's touch blocker is lifted.
        Assert.Equal(new[] { "Alice" }, Names());
        Assert.False(Game.pageManager.touchBlocker.activeSelf);
        // Nothing is shown for the refusal, and no alert is raised.
        Assert.Null(PopupAlert.current);
    }

    /// <summary>
    /// Tapping the guide text moves the tutorial on to the finger, which must point at the button's
    /// widget; tapping the finger then clicks that button.
    /// </summary>
    static void GuideThenFinger(string text, UIButton target)
    {
        Assert.Equal(text, Guide);
        Tap(GuideDialog.instance);
        Assert.Same(target.GetComponent<UIWidget>(), Finger.target);
        Tap(Finger);
    }

    [Fact]
    public void Tutorial_PointsEachStepAtItsButton()
    {
        var page = Build();
        var tutorial = TutorialManager.CurrentTutorial;
        page.SetupPage();
        page.didAppear();
        // didAppear puts the tutorial at its first companion step, which points at Bella's unlock
        // button in cell 0.
        Assert.Equal(TutorialStepID.CompanionStart, tutorial.CurrentTutorialStep());
        GuideThenFinger("guide_msg_companion_1.02", Cell(0).unlockBtn);
        Assert.True(CompanionManager.Instance.UserCompanions.ContainsKey(Bella));
        Assert.Equal(TutorialStepID.CompanionUnlocked, tutorial.CurrentTutorialStep());
        Assert.False(Game.pageManager.touchBlocker.activeSelf);
        var unlockDialog = Last<PopupPageContainer>();

        GuideThenFinger("guide_msg_companion_1.03", Cell(0).vedioBtn);
        Assert.Equal("EpisodeGalleryViewPage(Clone)", Last<PageControllerBase>().name);
        tutorial.UpdateTutorialStep(TutorialStepID.CompanionAnimationCriteriaView); // the gallery's part
        // WillBeBack runs as it would when the page is returned to, and the page then shows the
        // guide for the step that the other page left behind.
        page.WillBeBack();
        GuideThenFinger("guide_msg_companion_1.06", Cell(0).trainBtn);
        Assert.Equal(("CompanionTrainPage(Clone)", null), (Last<PageControllerBase>().name, Guide));
        tutorial.UpdateTutorialStep(TutorialStepID.CompanionTrainItemUsed); // the train page's part
        page.WillBeBack();
        GuideThenFinger("guide_msg_companion_1.13", Cell(0).giftBtn);
        var gift = Last<CompanionGiveItemPopup>();
        // Row 1 is Cake. Giving from it opens the quantity popup, and the finger moves on to that
        // popup's send button.
        GuideThenFinger("guide_msg_companion_1.15", Rows(gift)[1].giveBtn);
        Assert.Same(Last<CompanionGiveMultiItemPopup>().giveBtn.GetComponent<UIWidget>(), Finger.target);
        Tap(Finger);
        // The quantity popup starts at one item, so one cake gives Bella 0 + 5 skill points.
        Assert.Equal((TutorialStepID.CompanionGiftSent, 5), (tutorial.CurrentTutorialStep(), Record(Bella).skillPoint.Value));
        Assert.Same(gift.closeBtn.GetComponent<UIWidget>(), Finger.target);
        Tap(Finger);
        GuideThenFinger("guide_msg_companion_1.12", Cell(0).skillUpBtn);
        var skill = Last<PopupPageContainer>();
        tutorial.UpdateTutorialStep(TutorialStepID.CompanionSkillUp); // the skill page's part
        // Closing the skill popup opens a new animation dialog, a different object from the one
        // the unlock opened.
        skill.OnClose();
        Engine.Frame(0.1f);
        var dialog = Last<PopupPageContainer>();
        Assert.NotSame(unlockDialog, dialog);
        Assert.Equal("Bella anim_bella_1", dialog.TitleLabel.text);
        tutorial.UpdateTutorialStep(TutorialStepID.CompanionAnimationUnlocked); // the dialog's part
        page.WillBeBack();
        Assert.Equal("guide_msg_companion_1.18", Guide);
        Tap(GuideDialog.instance);
        var icon = NavBar.Instance.navBottomBar.iconMain;
        // The last finger points at a copy of MainBtn placed under the nav bar icon's parent, at
        // the icon's position.
        Assert.Equal(("MainBtn(Clone)", icon.transform.parent, icon.transform.position),
            (Finger.target.name, Finger.target.transform.parent, Finger.target.transform.position));

        page.didAppear();
        // A second didAppear leaves the finished tutorial step as it is.
        Assert.Equal(TutorialStepID.CompanionAnimationUnlocked, tutorial.CurrentTutorialStep());
    }

    [Fact]
    public void GiftPopup_ListsTheItemsAndTheRecord()
    {
        Open();
        Tap(Cell(1).giftBtn);
        var gift = Last<CompanionGiveItemPopup>();
        var rows = Rows(gift);
        // Flower is listed with 0 held because it is missing from the player's items; Cake shows
        // its 5.
        Assert.Equal(new[] { "Flower 0", "Cake 5" }, rows.Select(r => r.itemNameLabel.text + " " + r.quantityLabel.text));
        // The description gives both rewards, and the 64-wide icon comes from the downloaded
        // /item/Cake.png.
        Assert.Equal(("loyaltyReward 10\nskillPointReward 5", 64), (rows[1].itemDesc.text, rows[1].itemIcon.ui1.mainTexture.width));
        // Alice's record traced: level 1, 50 of levelExp[0] 100, a bar of 0.5 and 2 skill points.
        Assert.Equal(("LV1", "50/100", 0.5f, "2"), (gift.levelLabel.text, gift.expLabel.text, gift.expProgression.value, gift.skillPointLabel.text));

        var other = MainPageController.instance.OpenGiveGiftPage(CompanionManager.Instance.CompanionSettings[Cora]);
        // Cora is not owned, so Setup reports false and fills no rows.
        Assert.False(other.Setup(CompanionManager.Instance.CompanionSettings[Cora]));
        Assert.Empty(Rows(other));
    }

    [Fact]
    public void GiftPopup_ShowsALevelUpThatLeavesTheExpUnchanged()
    {
        Open();
        Tap(Cell(0).unlockBtn);
        Tap(Cell(0).giftBtn);
        var gift = Last<CompanionGiveItemPopup>();
        Assert.Equal("0/50", gift.expLabel.text); // 5 cakes give 50: level 2, her last, with 0 exp left
        Tap(Rows(gift)[1].giveBtn);
        var quantity = Last<CompanionGiveMultiItemPopup>();
        Tap(quantity.maxBtn);
        Tap(quantity.giveBtn);
        // Five cakes give 50 exp, which fills levelExp[0] of 50, so she reaches level 2 with no
        // further entry: the label reads MAX and the bar is full. Skill points are 5 × 5 = 25.
        Assert.Equal(("LV2", "MAX", 1f, "25"), (gift.levelLabel.text, gift.expLabel.text, gift.expProgression.value, gift.skillPointLabel.text));
        // The banner behind the popup shows the new level too.
        Assert.Equal(("2", 1f), (Cell(0).levellLB.text, Cell(0).bossExpBar.value));
    }

    [Fact]
    public void GiftItem_SetupGiveRedirectAndEffect()
    {
        Open();
        // i9 has no entry in the item info, so its row gets an empty name and quantity 0, and an
        // alert names the id.
        InfoManagerOf<CompanionItemSetting>.instance.InfoMap["i9"] = new CompanionItemSetting { id = "i9", loyaltyReward = 1 };
        Tap(Cell(1).giftBtn);
        var rows = Rows(Last<CompanionGiveItemPopup>());
        Assert.Equal(("0", "", "No Item i9"), (rows[2].quantityLabel.text, rows[2].itemNameLabel.text, PopupAlert.current.text));
        Assert.Equal(("0", "Flower", 64), (rows[0].quantityLabel.text, rows[0].itemNameLabel.text, rows[0].itemIcon.ui1.mainTexture.width));

        Tap(rows[1].giveBtn);
        Assert.Equal("Cake", Last<CompanionGiveMultiItemPopup>().itemNameLabel.text);
        Tap(rows[0].giveBtn);
        var redirect = Last<RedirectPopup>();
        // Flower is not held and has redirect data, so tapping give opens the redirect popup with
        // its description.
        Assert.Equal(("redirect_flower", RestorePageId.None), (redirect.descLabel.text, redirect.restorePageId));
        redirect.OnClose();
        RedirectSetting.Instance.redirectList.Clear();
        Tap(rows[0].giveBtn);
        // Without redirect data, tapping give on an item that is not held opens nothing.
        Assert.Null(Last<RedirectPopup>());

        rows[1].ShowSuccessEffectOn(rows[1].gameObject);
        var effect = rows[1].transform.Cast<Transform>().Select(t => t.GetComponent<Lvup>()).Single(l => l != null);
        // The effect is added as a child of the row, with depth 300.
        Assert.Equal(300, effect.GetComponent<UIWidget>().depth);
        Engine.Frame(0.6f);
        Engine.Frame(0.6f);
        // After 1.2 seconds of frames the effect has destroyed itself.
        Assert.True(effect == null);
    }

    [Fact]
    public void QuantityPopup_MovesTheQuantityAndSendsTheGift()
    {
        Open();
        Tap(Cell(1).giftBtn);
        var gift = Last<CompanionGiveItemPopup>();
        var cake = Rows(gift)[1];
        Tap(cake.giveBtn);
        var q = Last<CompanionGiveMultiItemPopup>();
        // The quantity starts at 1 of 5 (+5 points), so only the buttons that raise it are
        // enabled.
        Assert.Equal(("01 / 05", "+5", true, true, false, false), State(q));
        Tap(q.maxBtn);
        // At the maximum of 5 (+25 points) only the buttons that lower it stay enabled.
        Assert.Equal(("05 / 05", "+25", false, false, true, true), State(q));
        Tap(q.addBtn);
        Assert.Equal("05 / 05", q.itemNumLabel.text);
        Tap(q.minBtn);
        Assert.Equal("01 / 05", q.itemNumLabel.text);
        Tap(q.addBtn);
        Tap(q.addBtn);
        Tap(q.addBtn);
        Tap(q.prevBtn);
        // 1 + 3 − 1 = 3 items, which is 3 × 5 = 15 points.
        Assert.Equal(("03 / 05", "+15", true, true, true, true), State(q));
        q.slider.value = 0.75f;
        // The slider maps 0 to 1 and 1 to 5, so 0.75 gives 1 + 0.75 × 4 = 4, and the 0.5 that
        // follows gives 3.
        Assert.Equal("04 / 05", q.itemNumLabel.text);
        q.slider.value = 0.5f;

        Tap(q.giveBtn);
        // Three cakes are given: 5 − 3 = 2 left, 2 + 3 × 5 = 17 skill points and 50 + 3 × 10 = 80
        // exp.
        Assert.Equal((2, 17, 80), (Held(Cake), Record(Alice).skillPoint.Value, Record(Alice).exp.Value));
        // A successful send closes the quantity popup.
        Assert.True(q == null);
        // The row and the gift popup show the new counts without being reopened.
        Assert.Equal(("2", "80/100", "17"), (cake.quantityLabel.text, gift.expLabel.text, gift.skillPointLabel.text));
    }

    [Fact]
    public void QuantityPopup_FailedSendStaysOpen_OneItemFixesTheSlider()
    {
        Open();
        Tap(Cell(1).giftBtn);
        var cake = Rows(Last<CompanionGiveItemPopup>())[1];
        Tap(cake.giveBtn);
        var q = Last<CompanionGiveMultiItemPopup>();
        Tap(q.maxBtn);
        Game.playerInfo.itemDict[Cake].ItemQTY = 1; // spent elsewhere meanwhile
        Tap(q.giveBtn);
        // Five cakes were asked for but only one is held, so the send is refused and the popup
        // stays open with nothing spent.
        Assert.True(q != null);
        Assert.Equal((1, 2), (Held(Cake), Record(Alice).skillPoint.Value));
        q.OnClose();
        Engine.Frame(0.1f);
        // The row shows the changed count once the popup has closed.
        Assert.Equal("1", cake.quantityLabel.text);

        Tap(cake.giveBtn);
        q = Last<CompanionGiveMultiItemPopup>();
        Assert.Equal(("01 / 01", "+5", false, false, false, false), State(q));
        // With a single item, all four buttons are disabled and the slider stays at 1 and is
        // switched off.
        Assert.Equal((1f, false), (q.slider.value, q.slider.enabled));
        Tap(q.giveBtn);
        // 1 − 1 = 0 cakes left and 2 + 5 = 7 skill points.
        Assert.Equal((0, 7), (Held(Cake), Record(Alice).skillPoint.Value));
    }
}
