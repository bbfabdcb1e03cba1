/*
 * Runs the SDK on Android. It passes settings to the native helper, builds the deep-link URLs that
 * open login, logout and payment pages, and calls the HTTP API through APIUtil. Most native
 * results come back through callbacks instead of return values, and those callbacks write fields
 * such as m_prefToken, m_channel, m_ssaid and m_appSetId. A field read before its callback has run
 * still holds its earlier value, which is null at first. The constructor must finish before any
 * other member is used, because it creates m_deepLink, m_config and m_environment.
 */
using DALBELIO.Sdk.Unity.Android;
using DALBELIO.Sdk.Unity.Auth;
using DALBELIO.Sdk.Unity.DataAnalyst;
using DALBELIO.Sdk.Unity.Domain;
using DALBELIO.Sdk.Unity.Payment;
using DALBELIO.Sdk.Unity.Util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace DALBELIO.Sdk.Unity.Mobile
{
    public class MobileBridge : Bridge
    {
        /// <summary>
        /// Prefab Token
        /// </summary>
        private string m_prefToken;

        /// <summary>
        /// SDK Version
        /// </summary>
        private string m_version;

        /// <summary>
        /// Channel distribution ID
        /// </summary>
        private string m_channel;

        /// <summary>
        /// Language ISO 639-1 code
        /// </summary>
        private string m_languageCode;

        /// <summary>
        /// Hide logo on iframe
        /// </summary>
        private bool m_hideLogo;

        /// <summary>
        /// Android ID
        /// </summary>
        private string m_ssaid;

        /// <summary>
        /// Google Advertising ID
        /// </summary>
        private string m_gaid;

        /// <summary>
        /// App Set ID
        /// </summary>
        private string m_appSetId;

        /// <summary>
        /// Android or iOS
        /// </summary>
        private string m_os;

        private IDeepLinkHelper m_deepLink;
        private H365Config m_config;
        private H365Environment m_environment;
        private AppsFlyerConfig m_appsFlyerConfig;
        private MonoBehaviour m_monoBehaviour;
        /// <summary>
        /// The getter returns the cached field without asking native storage; the constructor fills
        /// that cache from the GetToken answer.
        /// </summary>
        public string Token
        {
            get
            {
                // optimization for each time PlayerPref call
                return m_prefToken;
            }
            // Setting an empty value clears the cache at once and asks native to delete the token,
            // with no handler. Setting a new non-empty value changes nothing locally; the cache
            // takes whatever string native returns from SetToken. Setting the value already
            // cached, for example "abc" when the cache holds "abc", makes no native call.
            private set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // for logout and token expired
                    m_prefToken = value;
                    // local cleanup outside depp link callback

                    // deep remove
                    m_deepLink.CleanToken(null);
                }
                else
                {
                    // for login
                    if (m_prefToken != value)
                    {
                        m_deepLink.SetToken(value, (string token) =>
                        {
                            m_prefToken = token;
                        });
                    }
                }
            }
        }

        public MobileBridge(Config config, AppsFlyerConfig appsFlyerConfig, string languageCode, string version, MonoBehaviour monoBehaviour)
        {
            // The helper comes first because the three calls below use m_deepLink.
            m_deepLink = new AndroidDeepLinkHelper();
            m_os = "Android";

            // These calls run before m_config and m_environment are assigned. They touch only
            // m_deepLink and their own fields, so moving a call that reads m_environment above its
            // assignment would throw a NullReferenceException.
            InitDeviceInfo();
            UpdateVersion(version);
            UpdateLangauge(languageCode);

            m_config = new H365Config(config.MerchantId, config.ServiceId);
            m_environment = new H365Environment(config.Environment);
            m_appsFlyerConfig = appsFlyerConfig;
            m_monoBehaviour = monoBehaviour;

            /// Get current channel and Token
            m_deepLink.GetChannel((string getChannelResultString) =>
            {
                // Until this runs, m_channel is null, and GetDeepLinkURL, Validate, Pay and
                // OpenPaymentURL send it as utm_source just as it is.
                m_channel = getChannelResultString;
            });
            m_deepLink.GetToken((string token) =>
            {
                // Until this answer arrives the cache is empty, so a Login call made earlier opens
                // the login page even if a token is stored.
                m_prefToken = token;
            });

            // Update environment to SDK
            m_deepLink.SetEnvironment(
                m_environment.getF2EDomain(),
                m_environment.getApiDomain(),
                m_environment.getLoginDomain(),
                (string setEnvironmentResultString) =>
                {
                    Debug.Log(setEnvironmentResultString);
                }
            );
        }

        /// <summary>
        /// Construct the deep link url
        ///
        /// For "login": the login domain followed by "?" and the query.
        ///
        /// For other endpoints: the portal domain, "/", the endpoint, "?" and the query.
        /// </summary>
        /// <param name="endpoint">"login" if the endpoint is for login otherwise is empty</param>
        /// <param name="queries">A dictionary of query parameters, don't need to escape the
        ///                       query as it will be escaped in this function.</param>
        /// <returns>The deep link url</returns>
        private string GetDeepLinkURL(string endpoint, Dictionary<string, string> queries)
        {
            // Every deep link carries these parameters; device model and language are read at call
            // time.
            Dictionary<string, string> commonParams = new Dictionary<string, string> {
                { "merchantId", m_config.getMerchantId() },
                { "serviceId", m_config.getServiceId() },
                { "utm_source", m_channel },
                { "utm_medium", "sdk" },
                { "callback", URLUtility.GetDeepLinkURL(Application.identifier, null) },
                { "model", SystemInfo.deviceModel },
                { "os", m_os },
                { "language", m_languageCode},
                { "hideLogo", m_hideLogo.ToString().ToLower() },
                { "sdkVersion", this.m_version }
            };

            // Merge custom queries
            foreach (KeyValuePair<string, string> q in queries)
            {
                // A custom query replaces a common one with the same key. For example,
                // {"language","en"} overrides m_languageCode.
                commonParams[q.Key] = q.Value;
            }

            string query = APIUtil.GetQueryString(commonParams);
            // login is special endpoint and m_environment.getLoginDomain() already
            // returns the full login path. For other endpoints only the domain is
            // returned, so the endpoint is appended.
            bool forLogin = endpoint.Equals("login");
            // endpoint must not be null. With "login" the result is loginDomain + "?" + query.
            // With "", as Logout uses, it is f2eDomain + "/?" + query.
            return string.Format(forLogin ? "{0}{1}?{2}" : "{0}/{1}?{2}",
                forLogin ? m_environment.getLoginDomain() : m_environment.getF2EDomain(),
                forLogin ? "" : endpoint,
                query);
        }

        public void Login(Action<LoginResult> callback)
        {
            LoginResult result;
            // A cached token is returned without any native round trip and without being checked.
            // Validate is the separate server check.
            if (string.IsNullOrEmpty(this.Token))
            {
                string deeplink = GetDeepLinkURL("login", new Dictionary<string, string> {
                    { "login", "true" }
                });

                m_deepLink.OpenURL(deeplink, (resultString) =>
                {
                    if (string.IsNullOrEmpty(resultString))
                    {
                        // A native answer that is empty or null counts as failure and clears any
                        // token through the Token setter.
                        result = new LoginResult("The authentication is empty.");
                        this.Token = "";
                    }
                    else
                    {
                        // The token is parsed out of the string native returns. If no token is
                        // found, that is reported as an invalid authentication.
                        string token = URLUtility.GetAuthorizationToken(resultString);
                        result = string.IsNullOrEmpty(token)
                            ? new LoginResult("The authentication is invalid.")
                            : new LoginResult(token);
                        // Assigning Token sends it to native storage, and m_prefToken changes only
                        // when native answers. So this.Token read right after this line may still
                        // be empty.
                        this.Token = string.IsNullOrEmpty(token) ? "" : token;
                    }

                    // Runs on success and failure alike; only the LoginResult content tells them
                    // apart.
                    callback(result);
                });
            }
            else
            {
                result = new LoginResult(this.Token);
                callback(result);
            }
        }

        public void Logout(Action<LogoutResult> callback)
        {
            // Cleared before the page opens, so the local session ends whatever the page returns.
            this.Token = "";

            string deeplink = GetDeepLinkURL("", new Dictionary<string, string> {
                { "logout", "true" }
            });

            m_deepLink.OpenURL(deeplink, (resultString) =>
            {
                LogoutResult result;
                // An empty answer becomes an error. Any non-empty string counts as success,
                // whatever it says.
                if (string.IsNullOrEmpty(resultString))
                {
                    result = new LogoutResult(new Exception("The authentication is empty."));
                }
                else
                {
                    result = new LogoutResult();
                }

                callback(result);
            });
        }

        public void Validate(string token, Action<RawResponse> callback)
        {
            // A smaller parameter set than GetDeepLinkURL builds: no callback, model, language or
            // hideLogo.
            Dictionary<string, string> queryParams = new Dictionary<string, string> {
                { "merchantId", m_config.getMerchantId() },
                { "serviceId", m_config.getServiceId() },
                { "utm_source", m_channel },
                { "utm_medium", "sdk" },

                { "os", m_os },
                { "sdkVersion", this.m_version }
            };
            // Uses the token argument, not this.Token, so any token can be checked.
            string authheader = string.Format("Bearer {0}", token);

            APIUtil.Get(
                this.m_environment.getApiDomain(),
                "/user/get-user-info",
                queryParams,
                authheader,
                callback,
                m_monoBehaviour
            );
        }

        public void UpdateUserProfile(string userId, string userSn)
        {
            m_deepLink.SetUserProfile(userId, userSn, (string updateResultString) =>
            {
                Debug.Log(updateResultString);
            });
        }

        public void Pay(PaymentData data, string token, Action<RawResponse> callback)
        {
            // SSAID
            if (string.IsNullOrEmpty(m_ssaid))
            {
                // Only sends a request. The answer fills m_ssaid for later calls and does not wait
                // for this one.
                m_deepLink.GetSSAID((string resultString) =>
                {
                    m_ssaid = resultString;
                });
            }

            if (string.IsNullOrEmpty(m_appSetId))
            {
                m_deepLink.GetAppSetId((string resultString) =>
                {
                    m_appSetId = resultString;
                });
            }

            // Built from whatever m_os, m_ssaid, m_gaid and m_appSetId hold at this moment.
            SingularCustomConfig singularCustomConfig = new SingularCustomConfig(m_os, m_ssaid, m_gaid, m_appSetId);

            // Each Pay overwrites AdvertisingId on the shared config object with the JSON of these
            // device IDs.
            m_appsFlyerConfig.AdvertisingId = JsonUtility.ToJson(singularCustomConfig);

            PaymentRequestBody requestBody = new PaymentRequestBody(
                data,
                m_appsFlyerConfig,
                m_config.getMerchantId(),
                m_config.getServiceId(),
                this.m_channel,
                "sdk",
                URLUtility.GetDeepLinkURL(Application.identifier, null),
                this.m_hideLogo,
                this.m_version
            );

            string authorization = string.Format("Bearer {0}", token);

            APIUtil.Post(
                this.m_environment.getApiDomain(),
                "/payment",
                null,
                authorization,
                JsonUtility.ToJson(requestBody),
                callback,
                m_monoBehaviour
            );
        }

        public void OpenPaymentURL(string url, string paymentId, Action callback)
        {
            // Exit game here
            callback?.Invoke();

            // Payment traffic is tagged with utm_medium "iap" instead of "sdk".
            string query = APIUtil.GetQueryString(new Dictionary<string, string> {
                { "utm_source", m_channel },
                { "utm_medium", "iap" },
                { "os", m_os },
                { "language", m_languageCode },
                { "sdkVersion", this.m_version }
            });
            // Joins with "&", so url must already carry a query. For example, "pay?id=1" becomes
            // "pay?id=1&utm_source=…".
            url += ("&" + query);

            // Add result parameters that sent back to game
            using UnityWebRequest request = UnityWebRequest.Get(url);

            // Additional payment url parameters
            request.SetRequestHeader("paymentId", paymentId);
            request.SetRequestHeader("serviceToken", this.Token);

            // Native gets request.url plus paymentId and the cached Token as separate arguments.
            // The using declaration disposes the request when the method returns.
            m_deepLink.OpenURLForPayment(request.url, paymentId, this.Token);
        }

        public void UpdateEnvironmentDomain(string loginDomain, string apiDomain, string domain)
        {
            // Updated locally first, so later deep links and API calls use the new domains even
            // before native answers. Note that SetEnvironment takes them in the order domain,
            // apiDomain, loginDomain.
            m_environment.UpdateDomain(loginDomain, apiDomain, domain);
            m_deepLink.SetEnvironment(domain, apiDomain, loginDomain, (string setEnvironmentResultString) =>
            {
                Debug.Log(setEnvironmentResultString);
            });
        }

        public void UpdateVersion(string version)
        {
            // Stored before the native call, so URLs and payment bodies use the new value whatever
            // native replies.
            this.m_version = version;
            m_deepLink.SetVersion(this.m_version, (string setVersionResultString) =>
            {
                Debug.Log(setVersionResultString);
            });
        }

        public void UpdateLangauge(string languageCode)
        {
            // As with the version, the field changes first and native is only told. Later deep
            // links read m_languageCode.
            this.m_languageCode = languageCode;
            m_deepLink.SetLanguage(this.m_languageCode, (string setLanguageResultString) =>
            {
                Debug.Log(setLanguageResultString);
            });
        }

        public void UpdatePortalConfig(
            string redeemCodePageUrl,
            string topUpPageUrl,
            string webSiteUrl,
            string faqPageUrl,
            string noticePageUrl,
            string adsPageUrl,
            string contactUsEmail)
        {
            m_deepLink.SetPortalConfig(redeemCodePageUrl, topUpPageUrl, webSiteUrl, faqPageUrl, noticePageUrl, adsPageUrl, contactUsEmail, (string setPortalConfigResultString) =>
            {
                Debug.Log(setPortalConfigResultString);
            });
        }

        public void InitFloatBall()
        {
            m_deepLink.InitFloatBall((string initFloatingBallResultString) =>
            {
                Debug.Log(initFloatingBallResultString);
            });
        }

        public void ShowFloatingBall()
        {
            m_deepLink.ShowFloatingBall((string showFloatingBallResultString) =>
            {
                Debug.Log(showFloatingBallResultString);
            });
        }

        public bool ShowAdsOverlay()
        {
            // With no cached token, native is never called. true only means the request was sent,
            // not that an overlay appeared.
            if (string.IsNullOrEmpty(this.Token))
            {
                return false;
            }

            m_deepLink.ShowAdsOverlay(m_config.getServiceId(), (string showAdsOverlayResultString) =>
            {
                Debug.Log(showAdsOverlayResultString);
            });

            return true;
        }

        public void SetHideLogo(bool hideLogo)
        {
            // No native call is made; the value only affects deep links and payment bodies built
            // later.
            this.m_hideLogo = hideLogo;
        }

        public void InitDeviceInfo()
        {
            // The GAID comes through Unity's own API, and m_gaid stays null until this callback
            // runs.
            Application.RequestAdvertisingIdentifierAsync(
                (string advertisingId, bool trackingEnabled, string error) =>
                {
                    this.m_gaid = advertisingId;
                    Debug.Log("Advertising ID " + advertisingId + " " + trackingEnabled + " " + error);
                }
            );

            // SSAID and App Set ID are requested only after native reports that device info is
            // initialized, whatever that report says.
            m_deepLink.InitDeviceInfo((string initDeviceInfoResultString) =>
            {
                m_deepLink.GetSSAID((string resultString) =>
                {
                    m_ssaid = resultString;
                    Debug.Log("SSAID : " + m_ssaid);
                });

                m_deepLink.GetAppSetId((string resultString) =>
                {
                    m_appSetId = resultString;
                    Debug.Log("App Set ID : " + m_appSetId);
                });

                Debug.Log(initDeviceInfoResultString);
            });
        }

        public void SetGlobalVersion()
        {
            // Domains are switched locally first, so the values pushed to native below are the
            // global ones.
            m_environment.SetGlobalDomain();
            // Update environment to SDK
            m_deepLink.SetEnvironment(
                m_environment.getF2EDomain(),
                m_environment.getApiDomain(),
                m_environment.getLoginDomain(),
                (string setEnvironmentResultString) =>
                {
                    Debug.Log(setEnvironmentResultString);
                }
            );
        }
    }
}
