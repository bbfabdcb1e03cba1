/*
 * Tests for the Android mobile path of the SDK. Each test resets the static fields of H365UnitySDK
 * through NewBridge and primes H365UnitySDK.reply with a deep-link URL, which comes back as the
 * plugin's answer. Each test then checks both the callbacks and the fields the bridge wrote into
 * H365UnitySDK (url, token, paymentId, serviceToken). Calls that reach the network go to a local
 * SdkServer, swapped in through UpdateEnvironmentDomain. SdkHost.RunUntil pumps frames until the
 * asynchronous callback has fired.
 */
using DALBELIO.Sdk.Unity;
using DALBELIO.Sdk.Unity.Android;
using DALBELIO.Sdk.Unity.Auth;
using DALBELIO.Sdk.Unity.DataAnalyst;
using DALBELIO.Sdk.Unity.Mobile;
using DALBELIO.Sdk.Unity.Payment;
using DALBELIO.Sdk.Unity.Util;
using games.dalbelio.sdk;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using SdkConfig = DALBELIO.Sdk.Unity.Config;

public class SdkMobileTests
{
    private const string Identity = "merchantId=m1&serviceId=s1&utm_source=googleplay&utm_medium=sdk";

    /// <summary>
    /// Setting the stored token before construction makes it the bridge's cached token, as the
    /// "kept" login shows. Clearing reply, url and the overlay id keeps a previous test's values
    /// out of checks such as Assert.Null(H365UnitySDK.url).
    /// </summary>
    private static MobileBridge NewBridge(string storedToken)
    {
        H365UnitySDK.token = storedToken;
        H365UnitySDK.reply = H365UnitySDK.url = H365UnitySDK.adsOverlayServiceId = null;
        var config = new SdkConfig { MerchantId = "m1", ServiceId = "s1", Environment = "production" };
        return new MobileBridge(config, new AppsFlyerConfig(), "en", "1.2", SdkHost.Create());
    }

    /// <summary>
    /// Builds a deep link back into this app carrying one query pair, the shape the plugin answers
    /// with after a portal visit.
    /// </summary>
    private static string Reply(string key, string value) =>
        URLUtility.GetDeepLinkURL(Application.identifier, new Dictionary<string, string> { { key, value } });

    [Fact]
    public void NativeBridge_EachAnswerReachesItsCallsHandler()
    {
        H365UnitySDK.reply = Reply("token", "t");
        var helper = new AndroidDeepLinkHelper();
        var answers = new List<string>();
        helper.SetToken("abc", answers.Add);
        helper.GetToken(answers.Add);
        helper.CleanToken(answers.Add);
        helper.GetToken(answers.Add);
        helper.OpenURL("https://portal.example/login", answers.Add);
        // The payment call gives no handler: its unpaid answer reaches no one.
        helper.OpenURLForPayment("https://portal.example/pay", "p1", "abc");
        // Traced in order: SetToken echoes "abc", GetToken returns it, CleanToken answers "token
        // cleaned", GetToken then gives "", and OpenURL hands back the primed reply unchanged.
        Assert.Equal(new[] { "abc", "abc", "token cleaned", "", H365UnitySDK.reply }, answers);
        // Instead of answering, the payment call leaves its URL and payment id in the plugin
        // fields.
        Assert.Equal(("https://portal.example/pay", "p1"), (H365UnitySDK.url, H365UnitySDK.paymentId));
    }

    [Fact]
    public void MobileBridge_SetsUpThePluginLogsInValidatesAndLogsOut()
    {
        var bridge = NewBridge("");
        // The constructor pushes language, SDK version and the production API domain into the
        // plugin.
        Assert.Equal(("en", "1.2", "https://api.dalbelio.example/api/v1"), (H365UnitySDK.language, H365UnitySDK.version, H365UnitySDK.apiDomain));
        H365UnitySDK.reply = Reply("token", "t 1");
        LoginResult login = null;
        bridge.Login(r => login = r);
        // The space in "t 1" checks that the token survives the trip through the deep link; the
        // result, the bridge and the plugin all hold the same value.
        Assert.Equal(("t 1", "t 1", "t 1"), (login.Token, bridge.Token, H365UnitySDK.token));
        // StartsWith is used because more parameters follow the escaped callback scheme of the app
        // identifier.
        Assert.StartsWith("https://www.dalbelio.example/login?" + Identity + "&callback=com.example.game%3A%2F%2F&", H365UnitySDK.url);

        using var server = new SdkServer();
        server.Routes["/user/get-user-info"] = (200, "{\"userId\":\"u1\"}");
        // Only the middle argument, the API domain, is pointed at the local server; login page and
        // portal stay as they were.
        bridge.UpdateEnvironmentDomain("https://www.dalbelio.example/login", server.Url, "https://www.dalbelio.example");
        RawResponse info = null;
        bridge.Validate(bridge.Token, r => info = r);
        SdkHost.RunUntil(() => info != null);
        Assert.Equal((200, "{\"userId\":\"u1\"}"), (info.StatusCode, info.Data));
        // Validation sends the identity query plus os and sdkVersion, the token as a Bearer
        // header, and no body.
        Assert.Equal("GET /user/get-user-info?" + Identity + "&os=Android&sdkVersion=1.2|Bearer t 1|", server.Requests.Single());

        LogoutResult logout = null;
        bridge.Logout(r => logout = r);
        Assert.Null(logout.Exception);
        Assert.True(string.IsNullOrEmpty(bridge.Token));
        Assert.Equal("", H365UnitySDK.token);
        // Logout clears the token in both places and opens the portal root with logout=true as the
        // last parameter.
        Assert.Matches("^https://www.dalbelio.example/\\?" + Identity + ".*&logout=true$", H365UnitySDK.url);
    }

    [Fact]
    public void Login_CachedTokenOrPortalErrors_AndTheOverlayNeedsAToken()
    {
        // With a cached token, login answers at once and opens no URL, and the overlay is allowed
        // and records the service id.
        var bridge = NewBridge("kept");
        var answers = new List<string>();
        bridge.Login(r => answers.Add(r.Token));
        Assert.Null(H365UnitySDK.url);
        Assert.True(bridge.ShowAdsOverlay());
        Assert.Equal("s1", H365UnitySDK.adsOverlayServiceId);

        bridge = NewBridge("");
        bridge.SetHideLogo(true);
        bridge.Login(r => answers.Add(r.Token));
        // Reply is still null here, so this login gives "The authentication is empty."; a reply
        // with state but no token then gives "invalid" and wipes the token, so the overlay is
        // refused.
        Assert.Contains("&hideLogo=true&", H365UnitySDK.url);
        H365UnitySDK.reply = Reply("state", "1");
        bridge.Login(r => answers.Add(r.Token));
        Assert.Equal(new[] { "kept", "The authentication is empty.", "The authentication is invalid." }, answers);
        Assert.True(string.IsNullOrEmpty(bridge.Token));
        Assert.Equal("", H365UnitySDK.token);
        Assert.False(bridge.ShowAdsOverlay());
    }

    [Fact]
    public void Payment_PostsTheBodyThenHandsTheUrlToThePlugin()
    {
        var bridge = NewBridge("tok");
        using var server = new SdkServer();
        server.Routes["/payment"] = (201, "{\"paymentId\":\"p1\"}");
        bridge.UpdateEnvironmentDomain("https://www.dalbelio.example/login", server.Url, "https://www.dalbelio.example");
        RawResponse answer = null;
        var item = new PaymentData { itemId = "gem", itemName = "Gems", price = 1.5, currency = "USD", quantity = 2 };
        bridge.Pay(item, bridge.Token, r => answer = r);
        SdkHost.RunUntil(() => answer != null);
        Assert.Equal((201, null), (answer.StatusCode, answer.Exception));
        string[] request = server.Requests.Single().Split('|');
        Assert.Equal(("POST /payment", "Bearer tok"), (request[0], request[1]));
        Assert.Contains("{\"paymentData\":{\"itemId\":\"gem\",\"itemName\":\"Gems\",\"price\":1.5,\"currency\":\"USD\",\"quantity\":2}", request[2]);
        Assert.Contains("\\u0022ssaid\\u0022:\\u0022" + H365UnitySDK.ssaid, request[2]);
        Assert.Contains("\"merchantId\":\"m1\",\"serviceId\":\"s1\",\"utm_source\":\"googleplay\",\"utm_medium\":\"sdk\"", request[2]);

        bool left = false;
        // The callback runs before OpenPaymentURL returns; the plugin gets the URL with iap
        // tracking, OS, language and version appended, plus the bridge's token.
        bridge.OpenPaymentURL("https://pay.example/p?id=p1", "p1", () => left = true);
        Assert.True(left);
        Assert.Equal(("https://pay.example/p?id=p1&utm_source=googleplay&utm_medium=iap&os=Android&language=en&sdkVersion=1.2", "p1", "tok"),
            (H365UnitySDK.url, H365UnitySDK.paymentId, H365UnitySDK.serviceToken));
    }
}
