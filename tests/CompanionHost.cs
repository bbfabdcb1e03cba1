// The host's part of the companion screens, as the editor and the main scene hold it: prefabs
// registered with Resources, the scene's singletons and the game data. For the tests and the example.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class CompanionHost
{
    // Alice is owned (rarity 2), Bella's criteria are met (3), Cora has an open one (1). Cake is held
    // 5 times, Flower not at all (it has redirect data); Shard and Key are criteria.
    public const string Alice = "101", Bella = "102", Cora = "103", Flower = "i1", Cake = "i2", Shard = "shard", Key = "key";

    /// <summary>
    /// Page, Game and Finger are set by each Build and read by the tests; scene keeps the previous
    /// build's root so that the next Build can switch it off.
    /// </summary>
    public static CompanionBossListPage Page;
    public static MainGameController Game;
    public static TutorialControl Finger;
    static GameObject scene;

    // On each popup and page prefab: the host finds what a tap opened with Last<T>().
    public class Opened : MonoBehaviour
    {
        /// <summary>
        /// Entries are added but never removed, so destroyed objects stay in the list until Last
        /// filters them out.
        /// </summary>
        internal static readonly List<Opened> all = new List<Opened>();

        void Awake() => all.Add(this);
    }

    /// <summary>
    /// Scans in the order the objects woke and returns the last live one that carries T, or null if
    /// none does. Unity's null comparison drops destroyed popups, which is how a test sees that a
    /// popup closed.
    /// </summary>
    public static T Last<T>() where T : Component =>
        Opened.all.Where(o => o != null).Select(o => o.GetComponent<T>()).LastOrDefault(c => c != null);

    /// <summary>
    /// The index is a position in the recycled pool, so the companion a cell shows changes with the
    /// tab and with scrolling.
    /// </summary>
    public static CompanionBanner Cell(int i) => Page.scrollModule.elementPool[i].GetComponent<CompanionBanner>();

    // A tap as NGUI's camera sends it, then one frame.
    public static void Tap(Component target)
    {
        // SendMessage calls OnClick on every component of the target's object, as the button's own
        // handler would receive it.
        target.gameObject.SendMessage("OnClick");
        Engine.Frame(0.1f);
    }

    // A new scene and data (singletons reset, the last scene off). The game's navigation then calls
    // the page's SetupPage and didAppear.
    public static CompanionBossListPage Build()
    {
        scene?.SetActive(false);
        GuideDialog.DismissGuideText();
        PopupAlert.current = null;
        CompanionManager.Instance = new CompanionManager();
        TutorialManager.CurrentTutorial = new TutorialManager();
        InfoManagerOf<CompanionItemSetting>.instance = new InfoManagerOf<CompanionItemSetting>();
        ServerSettingManager.Instance = new ServerSettingManager();
        RedirectSetting.Instance = new RedirectSetting();
        // Files the game downloads go into a folder under the temp path, so every Build writes
        // into the same place.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "companionhost");
        // Alice's list icon is a file of 640 pixels, while Bella's below is a Resources texture
        // named C102. The list test expects a 640 width for one and that name for the other.
        Png("/companion/C" + Alice + "/List_Icon.png", 640);
        Png("/item/Cake.png", 64);
        Png("/item/Flower.png", 64);
        Resources.Register("Companion/C" + Bella + "/List_Icon", new Texture2D(640, 640) { name = "C" + Bella });

        // Templates hang under an inactive root, so what Last finds are the copies the game makes
        // from them, whose names end in "(Clone)" as the tests expect.
        var p = Node("Prefabs", null, false).transform;
        // The condition bar carries its label on its own object and a "Done" child that is shown
        // when a criterion is met.
        var bar = Add<CompanionUnlockConditionBar>("ConditionBar", p);
        (bar.conditionLabel, bar.completedMark) = (bar.gameObject.AddComponent<UILabel>(), Node("Done", bar.transform));

        var b = Add<CompanionBanner>("Banner", p);
        var t = b.transform;
        // The banner template is inactive, so a copy starts hidden until the page fills it, and
        // Names counts only active cells.
        b.gameObject.SetActive(false);
        (b.nameLB, b.bannerLoader, b.unlockConditionBarPrefab) = (L("Name", t), Image("Banner", t), bar);
        // Three content groups, unlocked, completed and locked, hold the controls for each state;
        // the tests' Layout reads which one is active.
        var on = (b.unlockedContent = Node("Unlocked", t)).transform;
        (b.levellLB, b.skillPointLB, b.bossExpBar) = (L("Level", on), L("SkillPoint", on), Add<UISlider>("Exp", on));
        (b.vedioBtn, b.skillUpBtn) = (Btn("Video", on, b.OnVideoButtonClick), Btn("Skill", on, b.OnSkillButtonClick));
        (b.giftBtn, b.trainBtn) = (Btn("Gift", on, b.OnGivingButtonClick), Btn("Train", on, b.OnTrainButtonClick));
        // The unlock button lives under the completed group and the criteria grid under the locked
        // group, so each appears only in that state.
        b.unlockBtn = Btn("Unlock", (b.completedContent = Node("Completed", t)).transform, b.OnUnlockClicked);
        b.ConditionGrid = Add<UIGrid>("Conditions", (b.lockedContent = Node("Locked", t)).transform);

        var row = Add<CompanionGiftItem>("GiftItem", p);
        t = row.transform;
        (row.itemIcon, row.itemNameLabel, row.itemDesc) = (Image("Icon", t), L("Name", t), L("Desc", t));
        (row.quantityLabel, row.giveBtn) = (L("Quantity", t), Btn("Give", t, row.OnGiveClick));

        // The gift popup clones the row template once for each gift item.
        var gift = Popup<CompanionGiveItemPopup>(p, "Companion/CompanionGiveItemPopupPage");
        t = gift.transform;
        (gift.giftItemPrefab, gift.levelLabel, gift.expLabel) = (row, L("Level", t), L("Exp", t));
        (gift.expProgression, gift.skillPointLabel) = (Add<UISlider>("ExpBar", t), L("SkillPoint", t));
        (gift.itemGrid, gift.closeBtn) = (Add<UIGrid>("Items", t), Btn("Close", t, gift.OnClose));

        var qty = Popup<CompanionGiveMultiItemPopup>(p, "Companion/CompanionGiveMultiItemPopupPage");
        t = qty.transform;
        (qty.itemNameLabel, qty.itemNumLabel, qty.SkillPointLabel, qty.AddPointLabel) = (L("Name", t), L("Number", t), L("Skill", t), L("Add", t));
        qty.slider = Add<UISlider>("Slider", t);
        qty.slider.value = 0f; // as the prefab's slider stands
        // Tests set slider.value directly, and this handler turns the new value into a quantity.
        qty.slider.onChange.Add(new EventDelegate(qty.SliderChange));
        (qty.addBtn, qty.prevBtn) = (Btn("+", t, qty.AddGiveQuantity), Btn("-", t, qty.PrevGiveQuantity));
        (qty.maxBtn, qty.minBtn) = (Btn("Max", t, qty.MaxQuantity), Btn("Min", t, qty.MinQuantity));
        qty.giveBtn = Btn("Send", t, qty.OnSendGiftClick);

        Popup<PopupPageContainer>(p, "Companion/CompanionSkillPopupPage");
        Popup<PopupPageContainer>(p, "Companion/PlayAnimationDialog");
        var redirect = Popup<RedirectPopup>(p, "RedirectSys/ItemRedirectPopup");
        redirect.descLabel = L("Desc", redirect.transform);
        foreach (var name in new[] { "CompanionTrainPage", "EpisodeGalleryViewPage" })
        {
            // The train page and the gallery page are plain page controllers; Opened lets Last
            // find their copies by name and title.
            Resources.Register("Prefabs/Pages UI/Companion/" + name, Add<PageControllerBase>(name, p).gameObject.AddComponent<Opened>().gameObject);
        }
        // The UISprite is the widget whose depth the effect test reads.
        Resources.Register("Prefabs/Other/LvUp", Add<Lvup>("LvUp", p).gameObject.AddComponent<UISprite>().gameObject);

        // The main scene, switched on once built, as a scene loads.
        var s = (scene = Node("Scene", null, false)).transform;
        Game = Add<MainGameController>("Game", s);
        var pages = Game.pageManager = Add<PageManager>("PageManager", Game.transform);
        // The finger stays hidden until a tutorial step points it at a widget.
        Finger = pages.TutorialControl = Add<TutorialControl>("Finger", pages.transform);
        Finger.gameObject.SetActive(false);
        pages.touchBlocker = Node("TouchBlocker", pages.transform, false);
        // The page hangs under a MainPageController, which the gift test reaches through
        // MainPageController.instance.
        Page = Add<CompanionBossListPage>("CompanionBossListPage", Add<MainPageController>("MainPage", s).transform);
        Page.scrollModule = Add<UIScrollModule>("Scroll", Page.transform);
        Page.scrollModule.cellPrefab = b.gameObject;
        t = (Page.buttonBar = Add<TabBar>("Tabs", Page.transform)).transform;
        // The order of the tabs is Collected, then Locked.
        Page.buttonBar.tabs.AddRange(new[] { Page.btnCollected = Btn("Collected", t), Page.btnLocked = Btn("Locked", t) });
        var main = Add<MainSceneController>("MainScene", s);
        // The last tutorial step points the finger at a copy of this button.
        main.MainBtn = Btn("MainBtn", main.transform);
        var nav = Add<NavBar>("NavBar", s);
        nav.navBottomBar = Add<NavBottomBar>("NavBottomBar", nav.transform);
        nav.navBottomBar.iconMain = Add<UISprite>("IconMain", nav.navBottomBar.transform);
        // A known position, so the test can compare where the finger's target is placed with where
        // the icon is.
        nav.navBottomBar.iconMain.transform.localPosition = new Vector3(-400f, -900f, 0f);

        var m = CompanionManager.Instance;
        // Worked numbers: Alice has levelExp {100, 200} and exp 50, so her bar reads 0.5. Bella's
        // single entry of 50 is filled by 5 cakes at 10 each.
        m.CompanionSettings[Alice] = Companion(Alice, "Alice", 2, new[] { 100, 200 }, (Key, 1));
        m.CompanionSettings[Bella] = Companion(Bella, "Bella", 3, new[] { 50 }, (Shard, 3));
        m.CompanionSettings[Cora] = Companion(Cora, "Cora", 1, new[] { 100, 200 }, (Shard, 1), (Key, 1));
        var alice = m.UserCompanions[Alice] = new UserCompanion { id = Alice };
        (alice.exp.Value, alice.skillPoint.Value) = (50, 2);
        // Bella's level-1 animation supplies the title the unlock dialog shows.
        m.CompanionAnimationSetting[Bella] = new Dictionary<int, List<CompanionAnimationSetting>> { [1] = new() { new() { id = "b1", name = "anim_bella_1" } } };
        var gifts = InfoManagerOf<CompanionItemSetting>.instance.InfoMap;
        gifts[Flower] = new CompanionItemSetting { id = Flower, loyaltyReward = 10, skillPoinReward = 1 };
        // One cake gives 10 exp and 5 skill points, which the gift tests multiply by the quantity
        // given.
        gifts[Cake] = new CompanionItemSetting { id = Cake, loyaltyReward = 10, skillPoinReward = 5 };
        var items = ServerSettingManager.Instance.dict_AllItemBaseInfo;
        (items[Flower], items[Cake], items[Shard], items[Key]) = (Item("Flower"), Item("Cake"), Item("Shard"), Item("Key"));
        (Game.playerInfo.itemDict[Cake], Game.playerInfo.itemDict[Shard]) = (Item("Cake", 5), Item("Shard", 3));
        // This entry gives Flower, which is never held, a redirect popup.
        RedirectSetting.Instance.redirectList.Add(new RedirectData { rewardType = RewardType.Item, rewardId = Flower, description = "redirect_flower" });

        scene.SetActive(true);
        return Page;
    }

    /// <summary>
    /// Each (item, n) tuple becomes one criterion requiring n of that item.
    /// </summary>
    static CompanionSetting Companion(string id, string name, int rarity, int[] levelExp, params (string item, int n)[] criteria) => new CompanionSetting
    {
        id = id, name = name, rarity = rarity, levelExp = levelExp.ToList(),
        criterias = criteria.Select(c => new CompanionCriteria { itemId = c.item, quantity = c.n }).ToList(),
    };

    static ItemData Item(string name, int held = 0) => new ItemData { ItemName = name, ItemQTY = held, ItemIconPath = "/item/" + name + ".png" };

    /// <summary>
    /// A null parent leaves the object at the root, and worldPositionStays false keeps its local
    /// values as set.
    /// </summary>
    static GameObject Node(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        go.transform.SetParent(parent, false);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component => Node(name, parent).AddComponent<T>();

    static UILabel L(string name, Transform parent) => Add<UILabel>(name, parent);

    /// <summary>
    /// Each button carries a UISprite, the widget that the tutorial finger targets. With no
    /// callback, an empty list is added.
    /// </summary>
    static UIButton Btn(string name, Transform parent, EventDelegate.Callback onClick = null)
    {
        var button = Add<UISprite>(name, parent).gameObject.AddComponent<UIButton>();
        button.onClick.AddRange(onClick == null ? new EventDelegate[0] : new[] { new EventDelegate(onClick) });
        return button;
    }

    /// <summary>
    /// Tests read the loaded texture from ui1.mainTexture.
    /// </summary>
    static ImageFromFile Image(string name, Transform parent)
    {
        var image = Add<ImageFromFile>(name, parent);
        image.ui1 = image.gameObject.AddComponent<UITexture>();
        return image;
    }

    /// <summary>
    /// The object is named after the last path segment, so its copy is named, for example,
    /// "CompanionSkillPopupPage(Clone)". It is registered under "Prefabs/Pages UI/" followed by the
    /// path.
    /// </summary>
    static T Popup<T>(Transform parent, string path) where T : PopupPageContainer
    {
        var popup = Add<T>(Path.GetFileName(path), parent);
        popup.gameObject.AddComponent<Opened>();
        popup.TitleLabel = L("Title", popup.transform);
        Resources.Register("Prefabs/Pages UI/" + path, popup.gameObject);
        return popup;
    }

    // A square image downloaded to the persistent folder: a PNG header is all the stand-in reads.
    static void Png(string path, int size)
    {
        // The path starts with a slash and is appended directly to the folder.
        string file = Application.persistentDataPath + path;
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // BitConverter gives the low byte first on little-endian hardware; reversing puts the high
        // byte first, so 640 becomes 0, 0, 2, 128.
        var side = Enumerable.Reverse(BitConverter.GetBytes(size));
        // The size is appended twice, once for each side of the square.
        File.WriteAllBytes(file, new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 }.Concat(side).Concat(side).ToArray());
    }
}
