// The host's part, played by a console program: the companion page as the main scene holds it
// (CompanionHost, shared with the tests), a few taps on it, then a login through the portal's
// plug-in stand-in.
using System;
using System.Linq;
using DALBELIO.Sdk.Unity.DataAnalyst;
using DALBELIO.Sdk.Unity.Mobile;
using UnityEngine;
using static CompanionHost;

var page = Build();
page.SetupPage();
page.didAppear();
Engine.Frame(0.1f);
Print("The collected tab");

Tap(page.btnLocked);
Print("The locked tab");

Tap(page.btnCollected);
Tap(Cell(0).unlockBtn);
Print("Bella unlocked");

Tap(Cell(1).giftBtn);
var cake = Last<CompanionGiveItemPopup>().itemGrid.transform.GetChild(1).GetComponent<CompanionGiftItem>();
Tap(cake.giveBtn);
var quantity = Last<CompanionGiveMultiItemPopup>();
Tap(quantity.addBtn);
Console.WriteLine("Giving " + quantity.itemNumLabel.text + " " + quantity.itemNameLabel.text + ", " + quantity.AddPointLabel.text);
Tap(quantity.giveBtn);
Print("Two cakes given to Alice (" + cake.quantityLabel.text + " left)");

// The portal sends back the game's deep link with the token.
games.dalbelio.sdk.H365UnitySDK.reply = Application.identifier + "://?token=example-token";
var config = new DALBELIO.Sdk.Unity.Config { MerchantId = "merchant", ServiceId = "service", Environment = "production" };
var bridge = new MobileBridge(config, new AppsFlyerConfig(), "en", "1.0.0", page);
bridge.Login(result => Console.WriteLine("LoginResult: " + result.Token));

void Print(string title)
{
    Console.WriteLine("== " + title);
    foreach (var banner in page.scrollModule.elementPool.Where(c => c.activeSelf).Select(c => c.GetComponent<CompanionBanner>()))
    {
        var bars = banner.ConditionGrid.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => t.GetComponent<CompanionUnlockConditionBar>().conditionLabel.text);
        string state = banner.unlockedContent.activeSelf
            ? string.Format("level {0}, skill points {1}, exp bar {2:0.00}", banner.levellLB.text, banner.skillPointLB.text, banner.bossExpBar.value)
            : banner.completedContent.activeSelf ? "ready to unlock" : "locked: " + string.Join(", ", bars);
        var texture = banner.bannerLoader.ui1.mainTexture;
        Console.WriteLine("  {0}: {1}; banner {2}", banner.nameLB.text, state, texture == null ? "none" : texture.name);
    }
}
