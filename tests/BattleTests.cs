using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Battle effects. The test is the host: it builds what scenes and prefabs hold.
public class BattleTests
{
    /// <summary>
    /// Activation is set before parenting and the script is added last. When active is false the
    /// new script is not woken, which leaves the test time to fill its fields before it activates
    /// the object.
    /// </summary>
    static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(active);
        go.transform.parent = parent;
        return go.AddComponent<T>();
    }

    static void Run(float seconds, float dt = 0.02f)
    {
        // Frames of dt run until Time.time reaches the span less 1e-4 s, so float drift in the
        // summed time cannot add a frame at the end. With dt 0.02, a span of 0.6 gives 30 frames
        // rather than 31.
        for (float end = Time.time + seconds - 1e-4f; Time.time < end;) Engine.Frame(dt);
    }

    /// <summary>
    /// A straight curve from (0,0) to (1,1). A value driven by it equals its normalised time, so
    /// tests can work out expected values from elapsed time.
    /// </summary>
    static AnimationCurve Linear => AnimationCurve.Linear(0f, 0f, 1f, 1f);

    /// <summary>
    /// Board position and colour type go straight into the block's fields, as a board would set
    /// them. The colour is red unless one is given.
    /// </summary>
    static Block B(int x, int y, BlockType type = BlockType.COLOR_RED)
    {
        var b = Make<Block>("block");
        (b._posInBoard, b._type) = (new Vector2(x, y), (int)type);
        return b;
    }

    static List<Block> Blocks(params Block[] blocks) => blocks.ToList();

    [Fact]
    public void BlackOutside_BordersOnlyOffTheLayoutRatio()
    {
        // For 1080x1920 the effect must pick up a border texture, and for 640x1136 it must pick up
        // none. Screen is reset once the loop ends.
        foreach (var (w, h, borders) in new[] { (1080, 1920, true), (640, 1136, false) })
        {
            (Screen.width, Screen.height) = (w, h);
            // Created inactive so the four edge images are assigned before activation runs the
            // script.
            var bo = Make<BlackOutside>("BlackOutside", null, false);
            var imgs = new[] { "L", "R", "T", "B" }.Select(n => Make<UITexture>(n, bo.transform)).ToArray();
            (bo.imgL, bo.imgR, bo.imgT, bo.imgB) = (imgs[0], imgs[1], imgs[2], imgs[3]);
            bo.gameObject.SetActive(true);
            // With borders, the script must have loaded a texture named Out_Border and given that
            // same texture to all four images. Without borders, every image keeps no texture.
            Assert.Equal(borders, bo.tex != null && bo.tex.name == "Out_Border");
            Assert.All(imgs, i => Assert.Same(borders ? bo.tex : null, i.mainTexture));
        }
        (Screen.width, Screen.height) = (1080, 1920);
    }

    [Fact]
    public void BlockFlash_RunsElevenMasksAndTThenHides()
    {
        // Kept inactive until the material and eleven distinct mask textures are in place.
        var flash = Make<BlockFlash>("Flash", null, false);
        var mat = flash.GetComponent<UITexture>().material = new Material();
        var masks = flash.textures = Enumerable.Range(0, 11).Select(i => new Texture2D(i + 1, 1)).ToArray();
        float t0 = Time.time;
        flash.Flash();
        var seen = new List<(int mask, float t)>();
        // Frames of 10 ms run until the flash hides its object, with a 1 s cap so the loop ends
        // either way. Each frame records which mask index is set on _Mask and the _t value.
        while (flash.gameObject.activeSelf && Time.time - t0 < 1f)
        {
            Engine.Frame(0.01f);
            seen.Add((Array.IndexOf(masks, mat.GetTexture("_Mask")), mat.GetFloat("_t")));
        }
        Assert.False(flash.gameObject.activeSelf);
        // The whole flash must take 0.25 to 0.3 s and show masks 0 to 10 in order of first
        // appearance. The last sample, taken in the frame that hid the object, is dropped; the
        // remaining _t values start at 0, end at 1 and never go down.
        Assert.InRange(Time.time - t0, 0.25f, 0.3f);
        Assert.Equal(Enumerable.Range(0, 11), seen.Select(s => s.mask).Distinct());
        var ts = seen.Take(seen.Count - 1).Select(s => s.t).ToList();
        Assert.Equal(0f, ts[0]);
        Assert.Equal(1f, ts[^1]);
        Assert.Equal(ts.OrderBy(t => t), ts);

        // Without a material it would never render: it disables itself.
        Assert.False(Make<BlockFlash>("Bare").enabled);
    }

    /// <summary>
    /// The prefab is built inactive, its label is set to its own UILabel, and the caller fills the
    /// inspector fields. Only the clone is activated, so the prefab itself never runs.
    /// </summary>
    static T Display<T>(Action<T> inspector) where T : DamageDisplayer
    {
        var prefab = Make<T>("Damage", null, false);
        prefab.label = prefab.GetComponent<UILabel>();
        inspector(prefab);
        var d = UnityEngine.Object.Instantiate(prefab);
        d.gameObject.SetActive(true);
        return d;
    }

    /// <summary>
    /// Linear curves make the rise and both fades follow elapsed time directly. The critical mark
    /// and block animation are made as children of the prefab.
    /// </summary>
    static FlyDamage Fly() => Display<FlyDamage>(f =>
    {
        f.curveMove = f.curveFadeIn = f.curveFadeOut = Linear;
        f.criticalEffect = Make<UISprite>("Critical", f.transform);
        f.blockEffect = Make<Spine.Unity.SkeletonAnimation>("Block", f.transform);
    });

    [Fact]
    public void FlyDamage_SumsHitsRisesFadesAndGoes()
    {
        var fly = Fly();
        fly.ShowDamage(30);
        fly.ShowDamage(45);
        Assert.Equal("75", fly.label.text);
        Run(0.6f);
        Assert.Equal(1f, fly.label.alpha);
        Assert.InRange(fly.transform.localPosition.y, 80f, 100f);
        Assert.Equal(0.7f, fly.transform.localScale.x, 4);
        Run(0.6f);
        Assert.InRange(fly.label.alpha, 0.01f, 0.99f);
        Run(0.5f);
        Assert.True(fly == null);
    }

    [Fact]
    public void FlyDamage_HealBlockBuffAndTotalStyling()
    {
        Config.damageShowTotal = true;
        var heal = Fly();
        heal.ShowHeal(20);
        var block = Fly();
        block.ShowBlock();
        var buff = Fly();
        buff.ShowBuff("ATK UP");
        var total = Fly();
        // A total that is also critical and blocked must differ from a plain hit after 0.6 s. It
        // keeps scale 1 instead of 0.7 and stays at height 0 instead of rising. It also turns
        // yellow (255,255,0) with a gradient and shows both the critical mark and the block
        // animation.
        total.isTotal = total.isCritical = total.isBlocked = true;
        total.ShowDamage(100);
        Run(0.6f);
        // A heal shows a plus sign in green, a block shows no number, and a buff shows its own
        // text at size 20 in the named font.
        Assert.Equal(("+20", Color.green), (heal.label.text, heal.label.color));
        Assert.Equal("", block.label.text);
        Assert.Equal(("ATK UP", 20, "MElleHK-Medium"), (buff.label.text, buff.label.fontSize, buff.label.trueTypeFont.name));
        Assert.Equal(1f, total.transform.localScale.x);
        Assert.Equal((Color)new Color32(255, 255, 0, 255), total.label.color);
        Assert.True(total.label.applyGradient && total.criticalEffect.gameObject.activeSelf && total.blockEffect.gameObject.activeSelf);
        Assert.Equal(0f, total.transform.localPosition.y);
        // All four displays must be destroyed by 2.8 s after they were created (0.6 s plus 2.2 s).
        Run(2.2f);
        Assert.True(heal == null && block == null && buff == null && total == null);
    }

    [Fact]
    public void FeverDamage_GrowsHoldsFadesAndFreesThePet()
    {
        var pet = Make<Pet>("Pet");
        var fade = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)); // an ease, unlike Linear
        // Its own sequence lasts 1.5 s; the prefab's lifetime is set above it in the inspector.
        var fever = Display<FeverDamage>(f => (f.pet, f.curveScale, f.curveFade, f.destroyAfter) = (pet, Linear, fade, 2f));
        // The pet points back at its display; the test checks that the display clears this link
        // when it finishes.
        pet.damageDisplay = fever;
        float t0 = Time.time;
        fever.ShowDamage(50);
        fever.ShowDamage(25);
        // Hits add up again, 50 + 25 = 75, and the total is kept in final. Before any frame the
        // display stands at half scale.
        Assert.Equal(("75", 75f, 0.5f), (fever.label.text, fever.final, fever.transform.localScale.x));
        var log = new List<(float t, float scale, float alpha)>();
        // Samples every 50 ms until the object is gone or 3 s pass. Each sample logs the time
        // since the first hit, the scale and the alpha.
        while (fever != null && Time.time - t0 < 3f)
        {
            Engine.Frame(0.05f);
            log.Add((Time.time - t0, fever.transform.localScale.x, fever.label.alpha));
        }
        // Sample 4 falls at 0.25 s, so the scale must have grown from 0.5 to between 0.55 and 0.6.
        Assert.InRange(log[4].scale, 0.55f, 0.6f);
        // The fade start is taken from the last fully opaque sample and must be near 1.3 s. From
        // 0.5 s until then, the scale must hold at 0.65.
        int fading = log.FindIndex(e => e.alpha < 1f);
        float start = log[fading - 1].t;
        Assert.InRange(start, 1.24f, 1.36f); // each phase may end a frame late
        Assert.All(log.Take(fading).Where(e => e.t >= 0.5f), e => Assert.Equal(0.65f, e.scale, 0.001f));
        // During the 0.25 s fade, alpha must be one minus the fade curve at the fraction of the
        // fade elapsed. For example, 0.1 s into the fade, alpha is 1 - fade.Evaluate(0.4).
        foreach (var e in log.Skip(fading).Where(e => e.t < start + 0.25f))
            Assert.Equal(1f - fade.Evaluate((e.t - start) / 0.25f), e.alpha, 0.02f);
        // The log must end 0.25 to 0.3 s after the fade began, well before destroyAfter's 2 s. By
        // then the pet's link to the display must be cleared.
        Assert.InRange(log[^1].t, start + 0.24f, start + 0.31f);
        Assert.True(pet.damageDisplay is null);
    }

    [Fact]
    public void GroupConnects_LinksThePathAndResets()
    {
        // A 7 by 5 map of link drawers, one per board cell, filled as the scene would fill it.
        var group = Make<GroupConnects>("Connects");
        for (int x = 0; x < 7; x++)
            for (int y = 0; y < 5; y++)
                group.map[x, y] = Make<ConnectLines>($"c{x}{y}", group.transform);
        // For the path (0,0), (1,0), (1,1), each of the first two cells must hold a single link to
        // the cell that follows it.
        group.Show(Blocks(B(0, 0), B(1, 0), B(1, 1)));
        Assert.Equal(new Vector2(1, 0), Assert.Single(group.map[0, 0].links));
        Assert.Equal(new Vector2(1, 1), Assert.Single(group.map[1, 0].links));
        // A new path must first clear the links of the old one.
        group.Show(Blocks(B(6, 4), B(5, 4)));
        Assert.Empty(group.map[0, 0].links.Concat(group.map[1, 0].links));
        Assert.Equal(new Vector2(5, 4), Assert.Single(group.map[6, 4].links));
        // A single block is no path: nothing stays lit, and the previous links are cleared.
        group.Show(Blocks(B(3, 3)));
        Assert.Empty(group.listOn);
        Assert.Empty(group.map[6, 4].links);
        // Reset must also clear a link made directly on a drawer.
        group.map[2, 2].LinkTo(2, 3);
        group.Reset();
        Assert.Empty(group.map[2, 2].links);
    }

    [Fact]
    public void GroupDots_LightsPathAndPoolsFliesAlongIt()
    {
        // Dots sit 100 units apart, so cell (x, y) is at (100x, 100y).
        var group = Make<GroupDots>("Dots");
        for (int x = 0; x < 7; x++)
            for (int y = 0; y < 5; y++)
                (group.map[x, y] = Make<UISprite>($"d{x}{y}", group.transform).gameObject).transform.localPosition = new Vector3(x * 100, y * 100, 0);
        // An inactive fly prefab with a UISprite. The flies function later counts the group's
        // children that carry a PathFlyDot.
        var prefab = Make<PathFlyDot>("Fly", null, false);
        prefab.gameObject.AddComponent<UISprite>();
        group.flyPrefab = prefab.gameObject;
        group.Reset();
        Assert.DoesNotContain(group.map.Cast<GameObject>(), d => d.activeSelf);
        // Five blocks, the first one blue, must light exactly five dots.
        group.Show(Blocks(B(0, 0, BlockType.COLOR_BLUE), B(1, 0), B(2, 0), B(2, 1), B(2, 2)));
        Assert.Equal(5, group.map.Cast<GameObject>().Count(d => d.activeSelf));
        Func<PathFlyDot[]> flies = () => group.transform.Cast<Transform>().Select(t => t.GetComponent<PathFlyDot>()).OfType<PathFlyDot>().ToArray();
        var spawns = new List<float>();
        // Over 50 frames of 20 ms, exactly seven flies must appear, at least 0.1 s apart. Each
        // must sit on the path's L shape (along y = 0 up to x = 200, then up x = 200) and be
        // tinted with the first block's blue (25,105,195).
        for (int n = 0; n < 50; n++)
        {
            int before = flies().Length;
            Engine.Frame(0.02f);
            if (flies().Length > before) spawns.Add(Time.time);
        }
        Assert.Equal(7, spawns.Count);
        Assert.All(spawns.Zip(spawns.Skip(1)), p => Assert.True(p.Second - p.First >= 0.1f - 1e-4f));
        Assert.All(flies(), f =>
        {
            var p = f.transform.localPosition;
            Assert.True(p.y == 0 && p.x <= 200 || p.x == 200 && p.y <= 200);
            Assert.Equal((Color)new Color32(25, 105, 195, 255), f.GetComponent<UISprite>().color);
        });
        // After 4 more seconds there are still seven fly objects under the group: they stay as
        // children rather than being destroyed.
        Run(4f);
        Assert.Equal(7, flies().Length);
        // Showing a one-block path must stop the flying. The count drops to 0, all seven flies are
        // pooled and inactive, and no dot is lit. Half a second later none has started again.
        group.Show(Blocks(B(4, 4)));
        Engine.Frame(0.02f);
        Assert.Equal((0, 7, 0), (group.flyCount, group.flyPool.Count, flies().Count(f => f.gameObject.activeSelf)));
        Assert.DoesNotContain(group.map.Cast<GameObject>(), d => d.activeSelf);
        Run(0.5f);
        Assert.Equal(0, group.flyCount);
    }

    // The popup prefab as the editor builds it; the buttons' onClick call the popup.
    static GuidePopup Guide(string persistent, bool loop, BattleMode_LinkGame core)
    {
        // The page files that Explain writes live under this root, so the root is set before the
        // popup is built.
        Application.persistentDataPath = persistent;
        var p = Make<GuidePopup>("GuidePopup", null, false);
        p.TitleLabel = Make<UILabel>("Title", p.transform);
        (p.btnNext, p.btnPrev) = (Make<UIButton>("Next", p.transform), Make<UIButton>("Prev", p.transform));
        // Each button's onClick gets a delegate to the matching popup handler; Tap later fires it
        // by sending OnClick to the button.
        foreach (var (b, call) in new[] { (p.btnNext, p.OnClick_Next), (p.btnPrev, p.OnClick_Prev), (Make<UIButton>("Close", p.transform), (EventDelegate.Callback)p.OnClose) })
            b.onClick.Add(new EventDelegate(call));
        (p.content, p.dotsGrid, p.core, p.allowLoop) = (Make<UITexture>("Content", p.transform), Make<UIGrid>("Dots", p.transform), core, loop);
        p.dotPrefab = Make<UISprite>("Dot", null, false).gameObject;
        // The test works on the GuidePopup of the object that ShowPopUpPage returns. One frame
        // then lets that popup start.
        var shown = CommonMethod.ShowPopUpPage(p.gameObject).GetComponent<GuidePopup>();
        Engine.Frame(0.02f);
        return shown;
    }

    /// <summary>
    /// Finds the named child and sends it OnClick, the way a tap reaches a button.
    /// </summary>
    static void Tap(Component c, string child) => c.transform.Cast<Transform>().First(t => t.name == child).gameObject.SendMessage("OnClick");

    static string Explain(params string[] names)
    {
        // Writes one small file per name under a fresh folder in the temp path. The files share
        // the same bytes except one byte, which is set to i+1. The returned root becomes the
        // persistent path.
        string root = Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(root + "/battle/explain");
        for (int i = 0; i < names.Length; i++)
            File.WriteAllBytes(root + "/battle/explain/" + names[i], new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, (byte)(i + 1), 0, 0, 0, 1, 8, 6, 0, 0, 0 });
        return root;
    }

    /// <summary>
    /// One character per page dot: o for the lit dot and . for the others.
    /// </summary>
    static string Dots(GuidePopup p) => string.Concat(p.dots.Select(d => d.spriteName == "Dot_On" ? "o" : "."));

    [Fact]
    public void GuidePopup_FolderPagesInOrderAndClose()
    {
        string keep = Application.persistentDataPath;
        // The battle flags that its explanation is open; closing the popup must clear this flag.
        var core = Make<BattleMode_LinkGame>("Battle");
        core.showingGameExplain = true;
        // Widths 1 to 4 in this order; by name (p1, p10, p2, pa1) they read 4, 3, 1, 2.
        var p = Guide(Explain("tutor_p2.png", "tutor_pa1.png", "tutor_p10.png", "tutor_p1.png", "other.png"), false, core);
        var pages = new List<(int w, string dots, bool next, bool prev)>();
        void Note() => pages.Add((p.content.mainTexture.width, Dots(p), p.btnNext.isEnabled, p.btnPrev.isEnabled));
        Note();
        foreach (var b in new[] { "Next", "Next", "Next", "Next", "Prev" }) { Tap(p, b); Note(); }
        // Pages must run 4, 3, 1, 2 by width, with the lit dot moving along. Prev is disabled on
        // the first page, and Next is disabled on the last, where another Next changes nothing.
        // other.png is not a page, so there are only four dots.
        Assert.Equal(new[] { (4, "o...", true, false), (3, ".o..", true, true), (1, "..o.", true, true), (2, "...o", false, true), (2, "...o", false, true), (1, "..o.", true, true) }, pages);
        var tex = p.content.mainTexture;
        Tap(p, "Close"); // frees the pages and tells the battle
        Assert.False(core.showingGameExplain);
        Run(0.3f);
        // Within 0.3 s after closing, both the page texture and the popup must be destroyed.
        Assert.True(tex == null && p == null);
        Directory.Delete(Application.persistentDataPath, true);
        Application.persistentDataPath = keep;
    }

    [Fact]
    public void GuidePopup_LoopsAndFallsBackToTheFixedList()
    {
        string keep = Application.persistentDataPath;
        // With looping on, Prev from the first page wraps to the third and both buttons stay
        // enabled. Next from there wraps back to the first page.
        var p = Guide(Explain("tutor_p1.png", "tutor_p2.png", "tutor_p3.png"), true, null);
        Tap(p, "Prev");
        Assert.Equal(("..o", true, true, 3), (Dots(p), p.btnNext.isEnabled, p.btnPrev.isEnabled, p.content.mainTexture.width));
        Tap(p, "Next");
        Assert.Equal(("o..", 1), (Dots(p), p.content.mainTexture.width));
        // With the folder gone, the popup falls back to a fixed list of eleven pages, the last
        // named tutor_pa11.png.
        Directory.Delete(Application.persistentDataPath, true);
        p = Guide(Application.persistentDataPath, false, null);
        Assert.Equal(11, p.dots.Count);
        Assert.Equal("tutor_pa11.png", p.files[^1]);
        Tap(p, "Close");
        Run(0.3f);
        Assert.True(p == null);
        Application.persistentDataPath = keep;
    }

    [Fact]
    public void TargetMarker_FollowsHidesInCutScenesAndToggles()
    {
        var core = Make<CoreGameSystem>("Core");
        var (pet, m) = (Make<Pet>("Pet"), Make<TargetMarker>("Marker", null, false));
        pet.transform.position = new Vector3(100, 50, 0);
        (m.core, m.pet, m.widget, m.uiOrder) = (core, pet, m.gameObject.AddComponent<UISprite>(), Make<UILabel>("Order", m.transform));
        Config.battleMultiTargeting = true;
        Assert.True(m.Toggle() && m.gameObject.activeSelf && m.uiOrder.gameObject.activeSelf);
        Config.battleMultiTargeting = false;
        Assert.Equal((5, 5), (m.gameObject.layer, m.uiOrder.gameObject.layer));
        // In the swap-block state the marker follows the pet at z -50 and is fully visible. During
        // a god cut scene it keeps following, but its widget alpha drops to 0.
        core._gameState = GameState.GAME_SWAP_BLOCK;
        Engine.Frame(0.02f);
        Assert.Equal((new Vector3(100, 50, -50), 1f), (m.transform.position, m.widget.alpha));
        core.godCutScene = true;
        pet.transform.position = new Vector3(-20, 0, 0);
        Engine.Frame(0.02f);
        Assert.Equal((new Vector3(-20, 0, -50), 0f), (m.transform.position, m.widget.alpha));
        // The order is shown one-based: order 0 displays as 1.
        m.SetOrder(0);
        Assert.Equal("1", m.uiOrder.text);
        // A second Toggle turns the marker off and returns false. With no pet, or with no core, it
        // cannot be turned on.
        Assert.False(m.Toggle() || m.gameObject.activeSelf);
        m.pet = null;
        Assert.False(m.Toggle());
        (m.pet, m.core) = (pet, null);
        Assert.False(m.On() || m.gameObject.activeSelf);
    }

    [Fact]
    public void ZoomToPet_AnimatesAndPansTheCameraToThePet()
    {
        var zoom = Make<ZoomToPet>("Camera");
        var (cam, pet) = (zoom.GetComponent<Camera>(), Make<Pet>("Pet"));
        (zoom.curve, pet.transform.position) = (Linear, new Vector3(300, 400, 0));
        zoom.ZoomIn(); // no pet yet: nothing to zoom to
        Run(0.1f);
        Assert.Equal(1f, zoom.zoom);
        // Zooms to 0.333. The pan target is the pet at (300, 400) plus the offset (0, -100), which
        // gives (300, 300). At size 0.65, for example, y is 300 * 0.35 / 0.67, about 156.7.
        zoom.ZoomTo(pet, 0.333f);
        Run(0.16f);
        // Each change pans by (1 - zoom) / (1 - 0.33) onto the pet plus the offset (0, -100).
        Assert.InRange(cam.orthographicSize, 0.5f, 0.8f);
        Assert.Equal(300 * (1f - cam.orthographicSize) / 0.67f, cam.transform.position.y, 0.01f);
        Run(0.25f);
        // At the end, zoom and size are both 0.333, and x and y are 300 * 0.667 / 0.67, about
        // 298.7, just short of 300.
        Assert.Equal((0.333f, 0.333f, 0f), (zoom.zoom, cam.orthographicSize, cam.transform.position.z));
        Assert.All(new[] { cam.transform.position.x, cam.transform.position.y }, v => Assert.Equal(300 * 0.667f / 0.67f, v, 0.01f));
        // Zooming out part way and then in again must not jump: zoom keeps the value already
        // reached, which is between 0.4 and 0.7.
        zoom.ZoomOut();
        Run(0.1f);
        float back = zoom.zoom;
        zoom.ZoomIn();
        Assert.Equal(back, zoom.zoom);
        Assert.InRange(back, 0.4f, 0.7f);
        Run(0.2f);
        // A full zoom out must bring the size back to 1 and the camera back to the origin.
        zoom.ZoomOut();
        Run(0.4f);
        Assert.Equal((1f, 1f, Vector3.zero), (zoom.zoom, cam.orthographicSize, cam.transform.position));
    }
}
