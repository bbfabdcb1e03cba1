// Stand-in of the portal SDK's Android plug-in (Java class games.dalbelio.sdk.H365UnitySDK), reached
// by name from AndroidDeepLinkHelper: a device with plain values that keeps what it is told and
// answers through the callback proxy.
using UnityEngine;

namespace games.dalbelio.sdk
{
    public class H365UnitySDK
    {
        // The device.
        public static string ssaid = "0123456789abcdef";
        public static string gaid = "4f3a2c1e-7b6d-4e5f-8a9b-0c1d2e3f4a5b";
        public static string appSetId = "9e8d7c6b-5a4f-4e3d-9c2b-1a0f9e8d7c6b";
        public static string channel = "googleplay";
        // What the game set.
        public static string language, version, domain, apiDomain, loginDomain, userId, userSn, adsOverlayServiceId;
        public static string[] portalConfig;
        public static bool floatBallFlag, floatBallShown;
        // The token kept in the preferences.
        public static string token = "";
        // The sign-in portal's reply to openURL (the deep link it sends back), set by the host.
        public static string reply;
        // The last URL opened, and the payment it was for.
        public static string url, paymentId, serviceToken;

        private static void Answer(AndroidJavaProxy callback, string result) => callback.Invoke("onSuccess", new object[] { result });

        public static void initDeviceInfo(object activity, AndroidJavaProxy callback) =>
            Answer(callback, string.Join(",", "", "", ssaid, gaid, appSetId, SystemInfo.deviceModel, "Android"));

        public static void getSSAID(object activity, AndroidJavaProxy callback) => Answer(callback, ssaid);

        public static void getGAID(AndroidJavaProxy callback) => Answer(callback, gaid);

        public static void getAppSetId(AndroidJavaProxy callback) => Answer(callback, appSetId);

        public static void getChannel(object activity, AndroidJavaProxy callback) => Answer(callback, channel);

        public static void setLanguage(object activity, string languageCode, AndroidJavaProxy callback)
        {
            language = languageCode;
            Answer(callback, "language: " + language);
        }

        public static void setVersion(object activity, string version, AndroidJavaProxy callback)
        {
            H365UnitySDK.version = version;
            Answer(callback, "version: " + version);
        }

        public static void setPortalConfig(string redeemCodePageUrl, string topUpPageUrl, string webSiteUrl, string faqPageUrl,
            string noticePageUrl, string adsPageUrl, string contactUsEmail, AndroidJavaProxy callback)
        {
            portalConfig = new[] { redeemCodePageUrl, topUpPageUrl, webSiteUrl, faqPageUrl, noticePageUrl, adsPageUrl, contactUsEmail };
            Answer(callback, "portal config: " + string.Join(",", portalConfig));
        }

        public static void setEnvironment(string domain, string apiDomain, string loginDomain, AndroidJavaProxy callback)
        {
            H365UnitySDK.domain = domain;
            H365UnitySDK.apiDomain = apiDomain;
            H365UnitySDK.loginDomain = loginDomain;
            Answer(callback, "environment: " + domain + "," + apiDomain + "," + loginDomain);
        }

        public static void setUserProfile(string userId, string userSn, AndroidJavaProxy callback)
        {
            H365UnitySDK.userId = userId;
            H365UnitySDK.userSn = userSn;
            Answer(callback, "user profile: " + userId + "," + userSn);
        }

        public static void initFloatBall(object activity, bool flag, AndroidJavaProxy callback)
        {
            floatBallFlag = flag;
            Answer(callback, "float ball initialised");
        }

        public static void showFloatingBall(object activity, AndroidJavaProxy callback)
        {
            floatBallShown = true;
            Answer(callback, "float ball shown");
        }

        public static void hideFloatingBall(AndroidJavaProxy callback)
        {
            floatBallShown = false;
            Answer(callback, "float ball hidden");
        }

        public static void showAdsOverlay(object activity, string serviceId, AndroidJavaProxy callback)
        {
            adsOverlayServiceId = serviceId;
            Answer(callback, "ads overlay: " + serviceId);
        }

        public static void setTokenToPreference(object activity, string serviceToken, AndroidJavaProxy callback)
        {
            token = serviceToken;
            Answer(callback, token);
        }

        public static void getTokenFromPreference(object activity, AndroidJavaProxy callback) => Answer(callback, token);

        public static void cleanTokenFromPreference(object activity, AndroidJavaProxy callback)
        {
            token = "";
            Answer(callback, "token cleaned");
        }

        /// <summary>
        /// The sign-in portal: answers the reply the host set, or fails with "" when none is set.
        /// </summary>
        public static void openURL(object activity, string url, AndroidJavaProxy callback)
        {
            H365UnitySDK.url = url;
            if (string.IsNullOrEmpty(reply))
            {
                callback.Invoke("onFailure", new object[] { "" });
            }
            else
            {
                Answer(callback, reply);
            }
        }

        public static void openURLForPayment(object activity, string url, string paymentId, string serviceToken, AndroidJavaProxy callback)
        {
            H365UnitySDK.url = url;
            H365UnitySDK.paymentId = paymentId;
            H365UnitySDK.serviceToken = serviceToken;
            // This stub opens no page and takes no payment, unlike the real plug-in, which opens
            // the payment page at url; here every call is answered with onFailure and "unpaid".
            callback.Invoke("onFailure", new object[] { "unpaid" });
        }
    }
}
