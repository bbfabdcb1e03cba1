/*
 * Tests DataAnalystManager's fan-out of analytics events to AppsFlyer and Singular, whose SDK
 * classes here record each started flag and each event in static fields. NewManager resets that
 * static state and registers the key resource before constructing a manager, so every case starts
 * from a known state. The cases cover starting both services, the effect of a missing or empty
 * key, the per-service switches, custom events, and price formatting under a culture that uses a
 * comma as its decimal separator.
 */
using AppsFlyerSDK;
using DALBELIO.Sdk.Unity.DataAnalyst;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class SdkDataAnalystTests
{
    /// <summary>
    /// The conversion data marks a first launch, so the game object's AppsFlyer script can report
    /// it once AppsFlyer has started.
    /// </summary>
    private static DataAnalystManager NewManager(string devKey, GameObject go)
    {
        AppsFlyer.events.Clear();
        AppsFlyer.started = false;
        AppsFlyer.conversionData = "{\"is_first_launch\":true,\"campaign\":\"spring\",\"cost\":1.5}";
        SingularSDK.events.Clear();
        SingularSDK.initialized = false;
        // The dev key is read from a JSON TextAsset registered under "appsflyer_key".
        Resources.Register("appsflyer_key", new TextAsset("{\"devKey\":\"" + devKey + "\"}"));
        return new DataAnalystManager(go);
    }

    [Fact]
    public void DataAnalystManager_StartsBothServicesAndSendsEachEventToBoth()
    {
        var go = new GameObject("analyst");
        var manager = NewManager("key1", go);
        Assert.True(AppsFlyer.started && SingularSDK.initialized);
        // The app id is the application's identifier.
        Assert.Equal(("key1", Application.identifier), (AppsFlyer.devKey, AppsFlyer.appId));
        Assert.True(go.GetComponent<AppsFlyerCustomObjectScript>().IsFirstLaunch);
        manager.Login();
        // A single Login gives exactly one event to each service, under each service's own event
        // name.
        Assert.Equal(AFInAppEvents.LOGIN, AppsFlyer.events.Single().Key);
        Assert.Equal("sng_login", SingularSDK.events.Single().Key);
    }

    [Fact]
    public void NoKeyLeavesAppsFlyerOff_SwitchesAndCustomEvents()
    {
        var go = new GameObject("analyst");
        var manager = NewManager("", go);
        // With an empty key AppsFlyer never starts, and the first-launch flag stays false.
        Assert.False(AppsFlyer.started || go.GetComponent<AppsFlyerCustomObjectScript>().IsFirstLaunch);
        Assert.True(SingularSDK.initialized);

        manager.SetSingularOn(false);
        manager.LevelAchieved(3, 90);
        manager.SendCustomEvent(AFInAppEvents.LEVEL_ACHIEVED, null);
        manager.SendCustomEvent("gift_sent", new Dictionary<string, string> { { "item", "rose" } });
        // With Singular switched off, none of the three events above reach it.
        Assert.Empty(SingularSDK.events);
        manager.SetAppsflyerOn(false);
        manager.SetSingularOn(true);
        manager.ShowAds();
        // Only two AppsFlyer events are recorded: the custom event with null parameters sends
        // nothing.
        Assert.Equal(new[] { AFInAppEvents.LEVEL_ACHIEVED, "gift_sent" }, AppsFlyer.events.Select(e => e.Key));
        // LevelAchieved sends the level and the score as strings.
        Assert.Equal(new Dictionary<string, string> { { AFInAppEvents.LEVEL, "3" }, { AFInAppEvents.SCORE, "90" } }, AppsFlyer.events[0].Value);
        // With AppsFlyer switched off, ShowAds reaches Singular only.
        Assert.Equal("sng_show_ads", SingularSDK.events.Single().Key);

        // On a device whose decimal separator is a comma, the price still reads 1.5.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        manager.SetAppsflyerOn(true);
        manager.InitiatedCheckout("gem", "Gems", 1.5, "EUR", 2);
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Both services receive the price formatted with a point, not the comma that the German
        // culture would use.
        Assert.Equal(("1.5", "1.5"), (AppsFlyer.events.Last().Value[AFInAppEvents.PRICE], SingularSDK.events.Last().Value["sng_attr_price"]));

        // Without the key resource Singular still starts.
        Resources.Register("appsflyer_key", null);
        SingularSDK.initialized = false;
        // The manager constructs without throwing when the key resource is missing.
        new DataAnalystManager(new GameObject("analyst"));
        Assert.True(SingularSDK.initialized);
    }
}
