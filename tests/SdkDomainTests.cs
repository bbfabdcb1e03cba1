/*
 * Tests DomainService, which chooses a login URL and an API domain and saves them in PlayerPrefs.
 * It tries the saved values first, then the bundled lists, and when a list runs out it downloads
 * the config from a URL in the bundle. SdkServer answers HTTP requests from its Routes table and
 * records each request. Start writes the bundled config and the saved values before a service is
 * created, and Check waits for the one callback that CheckSavedDomainAvailable gives. The cases
 * cover the download path, the fallback and liveness rules, the single check per service, and the
 * three-day age limit on saved domains.
 */
using DALBELIO.Sdk.Unity;
using DALBELIO.Sdk.Unity.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using SdkConfig = DALBELIO.Sdk.Unity.Config;

public class SdkDomainTests
{
    /// <summary>
    /// This is the only config for which the service checks anything; the staging case answers
    /// false at once.
    /// </summary>
    private static readonly SdkConfig Production = new SdkConfig { MerchantId = "m1", ServiceId = "s1", Environment = "production" };

    private static string Conf(SdkServer s, string[] loginUrls, string[] apiDomains)
    {
        // Builds a JSON array of quoted URLs.
        string List(IEnumerable<string> urls) => "[" + string.Join(",", urls.Select(u => "\"" + u + "\"")) + "]";
        // The config always lists the server's "/c" as its only config URL.
        return "{\"configUrls\":" + List(new[] { s.Url + "/c" }) + ",\"loginUrls\":" + List(loginUrls) + ",\"apiDomains\":" + List(apiDomains) + "}";
    }

    // The bundled config lists and the saved login URL and API domain: paths on the server, or full URLs.
    private static SdkServer Start(string[] loginUrls, string[] apiDomains, string savedLogin, string savedApi, double stampDaysAgo)
    {
        // Clears the saved values and the time stamp from earlier runs.
        PlayerPrefs.DeleteAll();
        var s = new SdkServer();
        // A relative path is prefixed with the server's URL; a full URL such as DeadUrl() is kept
        // as it is.
        string Url(string u) => u.StartsWith("http") ? u : s.Url + u;
        Resources.Register("dalbelio_domain_conf", new TextAsset(Conf(s, loginUrls.Select(Url).ToArray(), apiDomains.Select(Url).ToArray())));
        if (savedLogin != null)
        {
            PlayerPrefs.SetString("H365DomainSettings_saved_login_url", Url(savedLogin));
            PlayerPrefs.SetString("H365DomainSettings_saved_api_domain", Url(savedApi));
            // The API domain is stored under two keys.
            PlayerPrefs.SetString("H365DomainSettings_saved_domain", Url(savedApi));
            // The time stamp is in Unix milliseconds, stampDaysAgo days in the past.
            PlayerPrefs.SetString("UpdatedDomainTimeMillis", DateTimeOffset.UtcNow.AddDays(-stampDaysAgo).ToUnixTimeMilliseconds().ToString());
        }
        return s;
    }

    private static List<bool> Check(DomainService service)
    {
        var answers = new List<bool>();
        service.CheckSavedDomainAvailable(answers.Add);
        // Pumps the host until the callback has answered.
        SdkHost.RunUntil(() => answers.Count > 0);
        // The extra frames give the callback time to run again, so the one-element asserts also
        // rule out a second answer.
        for (int i = 0; i < 10; i++)
        {
            Engine.Frame(0.02f);
        }
        return answers;
    }

    private static (string, string) Saved() =>
        (PlayerPrefs.GetString("H365DomainSettings_saved_login_url"), PlayerPrefs.GetString("H365DomainSettings_saved_api_domain"));

    [Fact]
    public void DomainService_DownloadsTheConfigAndSavesTheLiveDomains()
    {
        using var s = Start(new string[0], new string[0], null, null, 0);
        s.Routes["/c"] = (200, Conf(s, new[] { s.Url + "/l1" }, new[] { s.Url + "/a1" }));
        s.Routes["/l1"] = (200, "login");
        s.Routes["/a1/readiness"] = (200, "OK");
        var service = new DomainService(Production, SdkHost.Create());
        Assert.Equal(new[] { true }, Check(service));
        // The API domain property gets "/api/v1" appended, while the other domain property keeps
        // the bare domain.
        Assert.Equal((s.Url + "/l1", s.Url + "/a1/api/v1", s.Url + "/a1"), (service.CurrentLoginUrl, service.CurrentH365ApiDomain, service.CurrentF2EDomain));
        Assert.Equal((s.Url + "/l1", s.Url + "/a1"), Saved());
        int requests = s.Requests.Count;

        // Checked once; outside production or in the global version: false at once, no request.
        var global = new DomainService(Production, SdkHost.Create());
        global.SetGlobalVersion(true);
        var staging = new DomainService(new SdkConfig { Environment = "staging" }, SdkHost.Create());
        foreach (var other in new[] { service, global, staging })
        {
            var answers = new List<bool>();
            other.CheckSavedDomainAvailable(answers.Add);
            Assert.Equal(new[] { false }, answers);
        }
        // None of the three extra checks sent a request.
        Assert.Equal(requests, s.Requests.Count);

        // Every config URL dead: false, and a later check tries again.
        s.Routes.Remove("/c");
        PlayerPrefs.DeleteAll();
        var offline = new DomainService(Production, SdkHost.Create());
        // With the config URL gone there is nothing to fall back to, so the answer is false. The
        // same service answers true once the route is back.
        Assert.Equal(new[] { false }, Check(offline));
        s.Routes["/c"] = (200, Conf(s, new[] { s.Url + "/l1" }, new[] { s.Url + "/a1" }));
        Assert.Equal(new[] { true }, Check(offline));
    }

    [Fact]
    public void DeadSavedDomains_FallBackThroughTheListsAndDownloadWhenOneRunsEmpty()
    {
        // Alive: a status from 1 to 399 (0 is no answer); an API domain whose /readiness says exactly OK.
        using var s = Start(new[] { SdkHost.DeadUrl(), "/l399", "/l200" }, new[] { "/ok-lower", "/down" }, "/l400", "/ok-lower", 0);
        s.Routes["/l400"] = (400, "");
        s.Routes["/l399"] = (399, "");
        s.Routes["/l200"] = (200, "");
        s.Routes["/ok-lower/readiness"] = (200, "ok");
        s.Routes["/live/readiness"] = (200, "OK");
        s.Routes["/c"] = (200, Conf(s, new[] { s.Url + "/l200" }, new[] { s.Url + "/live" }));
        var service = new DomainService(Production, SdkHost.Create());
        Assert.Equal(new[] { true }, Check(service));
        // Login: saved /l400 is dead, the dead URL fails, and /l399 is the first live entry. API:
        // /ok-lower answers "ok" rather than "OK" and /down has no route, so the list runs out and
        // the download supplies /live.
        Assert.Equal((s.Url + "/l399", s.Url + "/live"), Saved());
        // The login URL stays /l399 even though the downloaded config lists /l200.
        Assert.Equal((s.Url + "/l399", s.Url + "/live/api/v1"), (service.CurrentLoginUrl, service.CurrentH365ApiDomain));
    }

    [Fact]
    public void SavedDomains_AreKeptUntilTheConfigIsThreeDaysOld()
    {
        // At 0.1 days the saved /l1 is kept and no config is requested. At 4 days the config is
        // downloaded and its /l2 replaces the saved URL.
        foreach (var (daysAgo, login) in new[] { (0.1, "/l1"), (4.0, "/l2") })
        {
            using var s = Start(new[] { "/l1" }, new[] { "/a1" }, "/l1", "/a1", daysAgo);
            s.Routes["/l1"] = s.Routes["/l2"] = (200, "");
            s.Routes["/a1/readiness"] = s.Routes["/a2/readiness"] = (200, "OK");
            s.Routes["/c"] = (200, Conf(s, new[] { s.Url + "/l2" }, new[] { s.Url + "/a2" }));
            var service = new DomainService(Production, SdkHost.Create());
            Assert.Equal(new[] { true }, Check(service));
            Assert.Equal(s.Url + login, service.CurrentLoginUrl);
            Assert.Equal(daysAgo > 3, s.Got("GET /c|"));
        }
        // The 4-day run downloaded last, so its new time stamp should fall within the last minute.
        long stamp = long.Parse(PlayerPrefs.GetString("UpdatedDomainTimeMillis"));
        Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - stamp, 0, 60000);
    }
}
