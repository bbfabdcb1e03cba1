/*
 * Picks a working login URL and API domain at startup and caches them in PlayerPrefs.
 * CheckSavedDomainAvailable is the entry point: in production, non-global builds it hands the
 * domain saved in preferences to PrepareDomain. A valid saved domain whose config is younger than
 * needUpdateDays is health-checked, and any dead part is replaced by the first live entry from the
 * saved config's lists. Otherwise UpdateSavedDomainConfig downloads a fresh config, saves it with
 * a timestamp and picks live entries from it. Each check is an asynchronous Util.APIUtil.Get whose
 * callback starts the next step; the shared domainReadyCallback gets true once a domain is
 * confirmed, or false when no config URL answers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DALBELIO.Sdk.Unity.Domain
{
    /// <summary>
    /// Every callback chain below shares the candidate lists and m_currentDomain. Entries removed
    /// after a failed check stay removed for later checks on this instance.
    /// </summary>
    public class DomainService
    {   
        /// <summary>
        /// PlayerPrefs keys for the raw config JSON, the chosen login URL, the API domain, the
        /// front-end domain, and the epoch-millisecond time of the last config save.
        /// </summary>
        static string SAVED_DOMAIN_CONFIG = "H365DomainSettings_saved_domain_config";
        static string SAVED_LOGIN_URL = "H365DomainSettings_saved_login_url";
        static string SAVED_API_DOMAIN = "H365DomainSettings_saved_api_domain";
        static string SAVED_DOMAIN = "H365DomainSettings_saved_domain";
        static string UPDATED_DOMAIN_TIME_MILLIS = "UpdatedDomainTimeMillis";

        private Config m_config;
        private MonoBehaviour m_monoBehaviour;

        /// <summary>
        /// InitAllDomainList makes fresh copies for these; they are null until a config has been
        /// loaded. loginUrlList and domainMap lose entries whose checks fail. domainMap maps each
        /// API domain to its ApiDomainToF2eDomain form.
        /// </summary>
        private List<string> configUrlList;
        private List<string> loginUrlList;
        private IDictionary<string, string> domainMap;
        
        /// <summary>
        /// Compared with the whole days computed in needUpdateDomainConfig.
        /// </summary>
        private int needUpdateDays = 3; // config 檢查 ( 幾天去官方抓一次config檢查 ) 
        /// <summary>
        /// Passed as the second argument of Util.APIUtil.Get together with an API domain. The
        /// domain counts as alive only when the response body is exactly "OK".
        /// </summary>
        private string checkAliveEndpoint = "/readiness";        //getAssertAliveApi

        /// <summary>
        /// Set by CheckSavedDomainAvailable, replacing any pending callback. Every path that
        /// completes calls it once and clears it, so later completions do nothing.
        /// </summary>
        private Action<bool> domainReadyCallback;
        /// <summary>
        /// Becomes true only when a domain was confirmed while the callback was still pending.
        /// After that, CheckSavedDomainAvailable reports false without checking.
        /// </summary>
        private bool domainInitialChecked;

        public string CurrentLoginUrl
        {
            get => m_currentDomain.loginUrl;
        }

        public string CurrentH365ApiDomain
        {
            // Appends "/api/v1" to the chosen API domain on every read.
            get => ApiDomainToH365ApiDomain(m_currentDomain.apiDomain);
        }
        
        public string CurrentF2EDomain
        {
            get => m_currentDomain.domain;
        }

        private Domain m_currentDomain;


        /// <summary>
        /// Set through SetGlobalVersion; when true, CheckSavedDomainAvailable skips all checks.
        /// </summary>
        private bool isGlobalVersion = false;
        
        public DomainService(Config config, MonoBehaviour monoBehaviour)
        {
            m_config = config;
            m_monoBehaviour = monoBehaviour;
            // An empty Domain is created up front, so m_currentDomain is never null when the
            // Current* properties are read.
            m_currentDomain = new Domain("", "", "");
        }

        #region Core

        /// <summary>
        /// Loads the lists from the saved config, or from the bundled default when none is saved.
        /// PrepareDomain runs this first so its fallback branches have lists to search.
        /// </summary>
        public void InitSavedDomainList()
        {
            DomainConfig savedDomainConfig = ReadSavedDomainConfig();
            if (savedDomainConfig == null)
            {
                return;
            }
           
            InitAllDomainList(savedDomainConfig.ConfigUrls.ToList(), savedDomainConfig.LoginUrls.ToList(), savedDomainConfig.ApiDomains.ToList());
        }

        /// <summary>
        /// Reads the saved or default config only for its config URLs, then downloads the latest
        /// config from the first URL that answers. The chain then parses and saves it, finds and
        /// stores the first live login URL, finds and stores the first live API domain with its
        /// front-end domain, and reports true.
        /// </summary>
        public void UpdateSavedDomainConfig()
        {
            DomainConfig savedDomainConfig = ReadSavedDomainConfig();
            if (savedDomainConfig == null)
            {
                return;
            }
            
            DownloadLatestDomainConfig(savedDomainConfig.ConfigUrls.ToList(), rawResponse =>
            {
                // Must run before CheckLoginUrlFromList, because it rebuilds loginUrlList and
                // domainMap from the downloaded config.
                OnDownloadLatestDomainListRawCallback(rawResponse);

                #region CheckLoginUrlAvailable
                
                CheckLoginUrlFromList(loginUrlList, (okLoginUrl) =>
                {
                    m_currentDomain.setLoginUrl(okLoginUrl);
                    SetLoginUrlToPreference(m_currentDomain.loginUrl);
                    
                    #region CheckH365ApiAvailable
                    
                    CheckApiDomainFromList(domainMap
                        , (okApiDomain, okDomain) =>
                        {
                            m_currentDomain.setApiDomain(okApiDomain, okDomain);
                            SetApiDomainToPreference(m_currentDomain.apiDomain, m_currentDomain.domain);

                            // The chosen domain is saved either way, but only a still-pending
                            // callback marks the initial check as done.
                            if (domainReadyCallback != null)
                            {
                                domainInitialChecked = true;
                                domainReadyCallback(true);
                                domainReadyCallback = null;
                            }
                        });
                    
                    #endregion
                });

                #endregion
            });
        }

        #endregion

        #region Event Call
        
        /// <summary>
        /// Checks run only in the production environment, with isGlobalVersion false and no earlier
        /// success. Any other case reports false at once, e.g. a second call after a success.
        /// </summary>
        public void CheckSavedDomainAvailable(Action<bool> callback)
        {
            domainReadyCallback = callback;

            if (m_config.Environment.Equals("production") 
                && !isGlobalVersion
                && !domainInitialChecked)
            {
                PrepareDomain(GetDomainFromPreference());
            }
            else
            {
                if (domainReadyCallback != null)
                {
                    domainReadyCallback(false);
                    domainReadyCallback = null;
                }
            }
        }
        
        /// <summary>
        /// The fast path needs a valid saved domain and a config saved less than needUpdateDays
        /// ago. It re-checks the cached values and searches the lists only for a part that is dead;
        /// otherwise everything comes from a fresh download.
        /// </summary>
        public void PrepareDomain(Domain savedDomain) {
            if (savedDomain.isValid() && !needUpdateDomainConfig()) {
                InitSavedDomainList();

                #region CheckSavedLoginUrlAlive
                
                CheckLoginUrlAlive(savedDomain.loginUrl, (okLoginUrl) =>
                {
                    Debug.Log("[DALBELIO Unity SDK] Cached Login Url's Status : Alive");
                    // The URL is already in preferences, so only the in-memory domain is updated
                    // here.
                    m_currentDomain.setLoginUrl(savedDomain.loginUrl);
                    
                    #region CheckSavedH365ApiAlive
                    
                    CheckApiDomainAlive(savedDomain.apiDomain, (okApiDomain) =>
                    {
                        Debug.Log("[DALBELIO Unity SDK] Cached API Domain's Status : Alive");
                        m_currentDomain.setApiDomain(savedDomain.apiDomain, savedDomain.domain);
                      
                        if (domainReadyCallback != null)
                        {
                            domainInitialChecked = true;
                            domainReadyCallback(true);
                            domainReadyCallback = null;
                        }
                    }, failApiDomain =>
                    {
                        #region CheckH365ApiDomainFromList
                        
                        Debug.LogError("[DALBELIO Unity SDK] Cached Domain's Status : Dead");
                        // The dead domain is dropped from domainMap first, so the list search does
                        // not test it again.
                        if (domainMap.ContainsKey(failApiDomain))
                        {
                            domainMap.Remove(failApiDomain);
                        }

                        CheckApiDomainFromList(domainMap
                            , (okApiDomain, okDomain) =>
                            {
                                m_currentDomain.setApiDomain(okApiDomain, okDomain);
                                SetApiDomainToPreference(m_currentDomain.apiDomain,m_currentDomain.domain);
                                
                                if (domainReadyCallback != null)
                                {
                                    domainInitialChecked = true;
                                    domainReadyCallback(true);
                                    domainReadyCallback = null;
                                }
                            });
                        
                        #endregion
                    });
                    
                    #endregion
                }, failLoginUrl =>
                {
                    #region CheckLoginUrlFromList
                    
                    Debug.LogError("[DALBELIO Unity SDK] Cached Login Url's Status : Dead");
                    // Removing the dead URL from the shared list keeps the search from testing it
                    // again. The search then saves the live URL it finds.
                    if (loginUrlList.Contains(failLoginUrl))
                    {
                        loginUrlList.Remove(failLoginUrl);
                    }

                    CheckLoginUrlFromList(loginUrlList, (okLoginUrl) =>
                    {
                        m_currentDomain.setLoginUrl(okLoginUrl);
                        SetLoginUrlToPreference(m_currentDomain.loginUrl);
                        
                        #region CheckSavedH365ApiAlive
                    
                        // The login URL was replaced, but the saved API domain is still tried
                        // first, with the same fallback as above.
                        CheckApiDomainAlive(savedDomain.apiDomain, (okApiDomain) =>
                        {
                            Debug.Log("[DALBELIO Unity SDK] Cached API Domain's Status : Alive");
                            m_currentDomain.setApiDomain(savedDomain.apiDomain, savedDomain.domain);
                      
                            if (domainReadyCallback != null)
                            {
                                domainInitialChecked = true;
                                domainReadyCallback(true);
                                domainReadyCallback = null;
                            }
                        
                        }, failApiDomain =>
                        {
                            #region CheckH365ApiDomainFromList
                        
                            Debug.LogError("[DALBELIO Unity SDK] Cached Domain's Status : Dead");
                            if (domainMap.ContainsKey(failApiDomain))
                            {
                                domainMap.Remove(failApiDomain);
                            }

                            CheckApiDomainFromList(domainMap
                                , (okApiDomain, okDomain) =>
                                {
                                    m_currentDomain.setApiDomain(okApiDomain, okDomain);
                                    SetApiDomainToPreference(m_currentDomain.apiDomain,m_currentDomain.domain);
                                
                                    if (domainReadyCallback != null)
                                    {
                                        domainInitialChecked = true;
                                        domainReadyCallback(true);
                                        domainReadyCallback = null;
                                    }
                                });
                        
                            #endregion
                        });
                    
                        #endregion
                    });
                    
                    #endregion
                });
                
                #endregion
            }
            else
            {
                // This branch covers a config older than needUpdateDays as well as an invalid
                // saved domain.
                Debug.LogError("[DALBELIO Unity SDK] Cached Domain's Status : Invalid");
                UpdateSavedDomainConfig();
            }
        }
        
        #endregion
        
        
        #region CheckAlive

        /// <summary>
        /// Any status from 1 to 399 means alive, e.g. 200 or 302; 0 and anything from 400 up mean
        /// dead. The URL is passed to the chosen callback so list searches know which entry to
        /// drop.
        /// </summary>
        private void CheckLoginUrlAlive(string url, Action<string> okCallback = null, Action<string> failCallback = null)
        {
            Debug.LogFormat("[DALBELIO Unity SDK] Check Login Url : {0}", url);
            Util.APIUtil.Get(url, "", null, null, rawResponse =>
            {
                Debug.LogFormat("[DALBELIO Unity SDK] Check Login Url's Response StatusCode : {0}", rawResponse.StatusCode); 
                if (rawResponse.StatusCode > 0 && rawResponse.StatusCode < 400)
                {
                    Debug.LogFormat("[DALBELIO Unity SDK] Login Url {0} 's Status : Alive", url);
                    okCallback(url);
                }
                else
                {
                    Debug.LogErrorFormat("[DALBELIO Unity SDK] Login Url {0} 's Status : Dead", url);
                    failCallback(url);
                }
            }, m_monoBehaviour);
        }
        
        /// <summary>
        /// Unlike the login check, this ignores the status code; only the body counts.
        /// </summary>
        private void CheckApiDomainAlive(string domain, Action<string> okCallback = null, Action<string> failCallback = null) 
        {
            Debug.LogFormat("[DALBELIO Unity SDK] Check API Domain {0}", domain);
            Util.APIUtil.Get(domain, checkAliveEndpoint, null, null, rawResponse =>
            {
                if (rawResponse.Data.Equals("OK"))
                {
                    Debug.LogFormat("[DALBELIO Unity SDK] API Domain {0} 's Status : Alive", domain);
                    okCallback(domain);
                }
                else
                {
                    Debug.LogErrorFormat("[DALBELIO Unity SDK] API Domain {0} 's Status : Dead", domain);
                    failCallback(domain);
                }
            }, m_monoBehaviour);
        }
        
        #endregion
        
        #region Config
        
        /// <summary>
        /// Tries the first URL in the list. On failure it removes that URL and recurses, which
        /// mutates the list passed in, so callers hand over a copy (ToList). When every URL fails
        /// the callback is never invoked, and the domain-ready callback gets false instead, so a
        /// later CheckSavedDomainAvailable tries again. An empty list throws at First().
        /// </summary>
        private void DownloadLatestDomainConfig(List<string> configUrlList, Action<RawResponse> callback) {
            string currentCheckConfigUrl = configUrlList.First();
            Debug.LogFormat("[DALBELIO Unity SDK] Check Config Url {0}", currentCheckConfigUrl);

            Util.APIUtil.Get(currentCheckConfigUrl, "", null, null, rawResponse =>
            {
                // Success needs a body and no exception; the status code is not examined.
                if (rawResponse.Data != null && rawResponse.Exception == null) 
                {
                    Debug.LogFormat("[DALBELIO Unity SDK] Config Url {0} 's Status : Alive", currentCheckConfigUrl);
                    callback(rawResponse);
                }
                else
                {
                    Debug.LogErrorFormat("[DALBELIO Unity SDK] Config Url {0} 's Status : Dead", currentCheckConfigUrl);
                    // Remove drops only the first copy, so a URL listed twice is tried twice.
                    if (configUrlList.Contains(currentCheckConfigUrl)) {
                        configUrlList.Remove(currentCheckConfigUrl);
                    }
                    if (configUrlList.Count > 0) {
                        DownloadLatestDomainConfig(configUrlList, callback);
                    }
                    else
                    {
                        Debug.LogError("[DALBELIO Unity SDK] All Config Urls Are Dead");
                        if (domainReadyCallback != null)
                        {
                            domainReadyCallback(false);
                            domainReadyCallback = null;
                        }
                    }
                }
            }, m_monoBehaviour);
        }

        /// <summary>
        /// All three inputs are copied into fresh collections, so removals during checks never
        /// touch the caller's lists. An API domain listed twice keeps a single map entry.
        /// </summary>
        private void InitAllDomainList(List<string> configUrlList, List<string> loginUrlList, List<string> apiDomainList)
        {
            this.configUrlList = new List<string>();
            this.configUrlList.AddRange(configUrlList);
            
            this.loginUrlList = new List<string>();
            this.loginUrlList.AddRange(loginUrlList);

            domainMap = new Dictionary<string, string>();
            for (var i = 0; i < apiDomainList.Count; i++)
            {
                string apiDomain = apiDomainList[i];
                string f2eDomain = ApiDomainToF2eDomain(apiDomain);

                if (!domainMap.ContainsKey(apiDomain))
                {
                    domainMap.Add(apiDomain, f2eDomain);
                }
            }
        }

        /// <summary>
        /// Only a parsed object is saved and used. Saving also stamps the time that
        /// needUpdateDomainConfig measures from.
        /// </summary>
        private void OnDownloadLatestDomainListRawCallback(RawResponse rawResponse)
        {
            Debug.LogFormat("[DALBELIO Unity SDK] Latest Domain Config:\n{0}", rawResponse.Data);
            var domainListResult = JsonUtility.FromJson<DomainListResult>(rawResponse.Data);
            if (domainListResult != null)
            {
                SaveToDomainConfig(rawResponse.Data);
                InitAllDomainList(domainListResult.configUrls.ToList(), domainListResult.loginUrls.ToList(), domainListResult.apiDomains.ToList());
            }
        }

        #endregion

        #region CheckFromList

        /// <summary>
        /// Checks entries from the front, removes each dead one from the list it was given and
        /// recurses; callers that pass the loginUrlList field shrink that shared list. When the
        /// list runs out, it downloads the config again and restarts on the rebuilt loginUrlList.
        /// </summary>
        private void CheckLoginUrlFromList(List<string> targetLoginUrlList, Action<string> loginUrlReadyCallback)
        {
            if (targetLoginUrlList != null && targetLoginUrlList.Count > 0)
            {
                CheckLoginUrlAlive(targetLoginUrlList.First() , (okLoginUrl) =>
                {
                    if (loginUrlReadyCallback != null)
                    {
                        loginUrlReadyCallback(okLoginUrl);
                    }
                }, failLoginUrl =>
                {
                    if (targetLoginUrlList.Contains(failLoginUrl))
                    {
                        targetLoginUrlList.Remove(failLoginUrl);
                    }

                    CheckLoginUrlFromList(targetLoginUrlList, loginUrlReadyCallback);
                });
            }
            else
            {
                Debug.LogError("[DALBELIO Unity SDK] Login url list is empty");
                DownloadLatestDomainConfig(configUrlList.ToList(), rawResponse =>
                {
                    OnDownloadLatestDomainListRawCallback(rawResponse);
                    CheckLoginUrlFromList(loginUrlList, loginUrlReadyCallback);
                });
            }
        }

        /// <summary>
        /// Runs the same search over the map's keys. The ready callback receives the live API
        /// domain and its front-end form, with every "api" in it turned into "www".
        /// </summary>
        private void CheckApiDomainFromList(IDictionary<string, string> targetApiDomainMap, Action<string, string> apiDomainReadyCallback)
        {
            if (targetApiDomainMap != null && targetApiDomainMap.Count > 0)
            {
                CheckApiDomainAlive(targetApiDomainMap.First().Key, okApiDomain =>
                {
                    if (apiDomainReadyCallback != null)
                    {
                        apiDomainReadyCallback(okApiDomain, ApiDomainToF2eDomain(okApiDomain));
                    }
                }, failDomain =>
                {
                    if (targetApiDomainMap.ContainsKey(failDomain))
                    {
                        targetApiDomainMap.Remove(failDomain);
                    }
                    
                    CheckApiDomainFromList(targetApiDomainMap, apiDomainReadyCallback);
                });
            }
            else
            {
                Debug.LogError("[DALBELIO Unity SDK] API Domain list is empty");
                DownloadLatestDomainConfig(configUrlList.ToList(), rawResponse =>
                {
                    OnDownloadLatestDomainListRawCallback(rawResponse);
                    CheckApiDomainFromList(domainMap, apiDomainReadyCallback);
                });
            }
        }

        #endregion

        #region Preferences
        
        /// <summary>
        /// Missing keys read as empty strings, as on first run.
        /// </summary>
        private Domain GetDomainFromPreference()
        {
            string loginUrl = PlayerPrefs.GetString(SAVED_LOGIN_URL, "");
            string apiDomain = PlayerPrefs.GetString(SAVED_API_DOMAIN, "");
            string domain = PlayerPrefs.GetString(SAVED_DOMAIN, "");
            
            return new Domain(loginUrl, apiDomain, domain);
        }

        private void SetLoginUrlToPreference(string loginUrl)
        {
            PlayerPrefs.SetString(SAVED_LOGIN_URL, loginUrl);
            PlayerPrefs.Save();
            Debug.LogFormat("[DALBELIO Unity SDK] {0} Cached", loginUrl);
        }

        /// <summary>
        /// The front-end domain and API domain are saved together so GetDomainFromPreference reads
        /// a matching pair.
        /// </summary>
        private void SetApiDomainToPreference(string apiDomain, string domain)
        {
            PlayerPrefs.SetString(SAVED_DOMAIN, domain);
            PlayerPrefs.SetString(SAVED_API_DOMAIN, apiDomain);
            PlayerPrefs.Save();
            Debug.LogFormat("[DALBELIO Unity SDK] {0} Cached", apiDomain);
        }

        #endregion

        #region Util

        /// <summary>
        /// Replaces every occurrence of "api", not only the first; for example, "apiapi" becomes
        /// "wwwwww".
        /// </summary>
        private string ApiDomainToF2eDomain(string apiDomain)
        {
            return apiDomain.Replace("api", "www");
        }
        
        private string ApiDomainToH365ApiDomain(string apiDomain)
        {
            return apiDomain + "/api/v1";
        }
       
        #endregion
        
        #region Domain Config

        /// <summary>
        /// A saved config takes precedence over the bundled asset; it is the last downloaded JSON
        /// written by SaveToDomainConfig.
        /// </summary>
        private DomainConfig ReadSavedDomainConfig()
        {
            string config = PlayerPrefs.GetString(SAVED_DOMAIN_CONFIG, "");
            Debug.LogFormat("[DALBELIO Unity SDK] Saved Domain Config\n{0}", config);
            if (string.IsNullOrEmpty(config)) {
                Debug.LogFormat("[DALBELIO Unity SDK] Read Default Domain Config");
                // The bundled "dalbelio_domain_conf" text asset is the default config on first run,
                // before any download has been saved.
                config = (Resources.Load("dalbelio_domain_conf") as TextAsset).text;
            }

            return JsonUtility.FromJson<DomainConfig> (config);
        }

        private void SaveToDomainConfig(string jsonString)
        {
            PlayerPrefs.SetString(SAVED_DOMAIN_CONFIG, jsonString);
            // Milliseconds since the Unix epoch, stored as a decimal string for
            // needUpdateDomainConfig to parse.
            PlayerPrefs.SetString(UPDATED_DOMAIN_TIME_MILLIS, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Deletes the config JSON but keeps the timestamp. The next read falls back to the bundled
        /// asset while the age check still sees the old save time.
        /// </summary>
        private void RemoveSavedDomainConfig()
        {
            PlayerPrefs.DeleteKey(SAVED_DOMAIN_CONFIG);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Days since SaveToDomainConfig's stamp, in epoch milliseconds: 86400000 a day, rounded
        /// down, e.g. 259200000 ms gives 3 days, which reaches needUpdateDays. A missing stamp reads
        /// as 0, so the update is due.
        /// </summary>
        private bool needUpdateDomainConfig()
        {
            long updateTime = long.Parse(PlayerPrefs.GetString(UPDATED_DOMAIN_TIME_MILLIS, "0"));
            // Integer division truncates toward zero. A stamp up to a day in the future gives 0
            // days and one further ahead gives a negative count; both are below needUpdateDays.
            long days = (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - updateTime) / 86400000;
            Debug.Log("[DALBELIO Unity SDK] Updated Days : " + days + "/" + needUpdateDays);
            return days >= needUpdateDays;
        }
        
        #endregion

        /// <summary>
        /// Passing true makes CheckSavedDomainAvailable report false without checking.
        /// </summary>
        public void SetGlobalVersion(bool isGlobalVersion)
        {
            this.isGlobalVersion = isGlobalVersion;
        }
    }
}
