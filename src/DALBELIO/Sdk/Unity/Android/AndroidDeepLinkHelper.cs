using DALBELIO.Sdk.Unity.Mobile;
using System;
using UnityEngine;

namespace DALBELIO.Sdk.Unity.Android
{
    /// <summary>
    /// Wraps the static methods of the native SDK class. Each call hands its own handler to its
    /// proxy, so each native answer reaches the handler of the call it answers.
    /// </summary>
    public class AndroidDeepLinkHelper : IDeepLinkHelper
    {
        private AndroidJavaObject unityActivity;
        private AndroidJavaObject native;

        public AndroidDeepLinkHelper()
        {
            // The using block only releases the UnityPlayer class reference. The activity object
            // itself is kept for every later native call.
            using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
            }
            native = new AndroidJavaObject("games.dalbelio.sdk.H365UnitySDK");
        }

        /// <summary>
        /// Initialize the device information.
        /// </summary>
        /// <param name="onDeepLinkActivated">
        /// Result string as below:
        /// Email,phoneNumber,ssaid,gaid,appSetId,model,os
        /// </param>
        public void InitDeviceInfo(Action<string> onDeepLinkActivated)
        {
            native.CallStatic("initDeviceInfo", unityActivity, new AndroidDeepLinkCallback(onDeepLinkActivated));
        }

        /// <summary>
        /// Get the Android ID.
        /// </summary>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void GetSSAID(Action<string> onDeepLinkActivated)
        {
            // InitDeviceInfo in MobileBridge calls this and GetAppSetId back to back; each answer
            // reaches its own call's handler.
            native.CallStatic("getSSAID", unityActivity, new AndroidDeepLinkCallback(onDeepLinkActivated));
        }

        /// <summary>
        /// Get the Google Advertising ID.
        /// </summary>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void GetGAID(Action<string> onDeepLinkActivated)
        {
            // Unlike most calls, no activity is passed here.
            native.CallStatic("getGAID", new AndroidDeepLinkCallback(onDeepLinkActivated));
        }

        /// <summary>
        /// Get the App Set ID.
        /// </summary>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void GetAppSetId(Action<string> onDeepLinkActivated)
        {
            native.CallStatic("getAppSetId", new AndroidDeepLinkCallback(onDeepLinkActivated));
        }

        /// <summary>
        /// Set language
        /// </summary>
        /// <param name="languageCode">ISO 639-1 langauge code</param>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void SetLanguage(string languageCode, Action<string> onDeepLinkActivated)
        {
            native.CallStatic("setLanguage", unityActivity, languageCode, new AndroidDeepLinkCallback(onDeepLinkActivated));
        }

        /// <summary>
        /// Set portal config
        /// </summary>
        /// <param name="redeemCodePageUrl">url</param>
        /// <param name="topUpPageUrl">url</param>
        /// <param name="webSiteUrl">url</param>
        /// <param name="faqPageUrl">url</param>
        /// <param name="noticePageUrl">url</param>
        /// <param name="adsPageUrl">url</param>
        /// <param name="contactUsEmail">text</param>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void SetPortalConfig(
            string redeemCodePageUrl,
            string topUpPageUrl,
            string webSiteUrl,
            string faqPageUrl,
            string noticePageUrl,
            string adsPageUrl,
            string contactUsEmail,
            Action<string> onDeepLinkActivated
        )
        {
            // Native code takes the arguments in this exact order, and no activity is passed.
            native.CallStatic("setPortalConfig",
                redeemCodePageUrl, topUpPageUrl, webSiteUrl, faqPageUrl, noticePageUrl, adsPageUrl, contactUsEmail, new AndroidDeepLinkCallback(onDeepLinkActivated)
            );
        }

        /// <summary>
        /// Set the environment
        /// </summary>
        /// <param name="domain">Domain of the payment</param>
        /// <param name="apiDomain">Domain of the API</param>
        /// <param name="loginDomain">Domain of the login</param>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void SetEnvironment(string domain, string apiDomain, string loginDomain, Action<string> onDeepLinkActivated)
        {
            native.CallStatic("setEnvironment", domain, apiDomain, loginDomain, new AndroidDeepLinkCallback(onDeepLinkActivated));
        }

        /// <summary>
        /// Set the user profile
        /// </summary>
        /// <param name="userId">User ID</param>
        /// <param name="userSn">User SN</param>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void SetUserProfile(string userId, string userSn, Action<string> onDeepLinkActivated)
        {
            native.CallStatic("setUserProfile", userId, userSn, new AndroidDeepLinkCallback(onDeepLinkActivated));
        }

        /// <summary>
        /// Initialize float ball
        /// </summary>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void InitFloatBall(Action<string> onDeepLinkActivated)
        {
            // The false flag is passed to native code as is.
            native.CallStatic("initFloatBall", unityActivity, false, new AndroidDeepLinkCallback(onDeepLinkActivated));
        }

        /// <summary>
        /// Show float ball
        /// </summary>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void ShowFloatingBall(Action<string> onDeepLinkActivated)
        {
            native.CallStatic("showFloatingBall", unityActivity, new AndroidDeepLinkCallback(onDeepLinkActivated));
        }

        /// <summary>
        /// Hide float ball
        /// </summary>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void HideFloatingBall(Action<string> onDeepLinkActivated)
        {
            native.CallStatic("hideFloatingBall", new AndroidDeepLinkCallback(onDeepLinkActivated));
        }

        /// <summary>
        /// Open Url water fall
        /// </summary>
        /// <param name="url">The target URL</param>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void OpenURL(string url, Action<string> onDeepLinkActivated)
        {
            native.CallStatic("openURL", unityActivity, url, new AndroidDeepLinkCallback(onDeepLinkActivated));
        }

        /// <summary>
        /// Special OpenURL for Payment because after Payment successfully finish,
        /// Webview will close and open the new deep link and pass back to game.
        /// So we don't need waiting the callback to restore the old token in payment
        /// scenario.
        /// </summary>
        /// <param name="url">URL</param>
        public void OpenURLForPayment(string url, string paymentId, string serviceToken)
        {
            // No handler is given, so any native result of the payment open is dropped. The
            // payment result returns to the game through a new deep link instead.
            native.CallStatic("openURLForPayment", unityActivity, url, paymentId, serviceToken, new AndroidDeepLinkCallback(null));
        }

        /// <summary>
        /// Set the token
        /// </summary>
        /// <param name="serviceToken">DALBELIO service token</param> 
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void SetToken(string serviceToken, Action<string> onDeepLinkActivated)
        {
            // The new token is stored in native preferences. MobileBridge updates its cache only
            // in this callback.
            native.CallStatic("setTokenToPreference", unityActivity, serviceToken, new AndroidDeepLinkCallback(onDeepLinkActivated));
        }

        /// <summary>
        /// Get the token
        /// </summary>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void GetToken(Action<string> onDeepLinkActivated)
        {
            native.CallStatic("getTokenFromPreference", unityActivity, new AndroidDeepLinkCallback(onDeepLinkActivated));
        }

        /// <summary>
        /// Clean the token
        /// </summary>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void CleanToken(Action<string> onDeepLinkActivated)
        {
            // MobileBridge passes null here, so the answer is dropped.
            native.CallStatic("cleanTokenFromPreference", unityActivity, new AndroidDeepLinkCallback(onDeepLinkActivated));
        }

        /// <summary>
        /// Show ads overlay
        /// </summary>
        /// <param name="serviceId">Service ID</param>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void ShowAdsOverlay(string serviceId, Action<string> onDeepLinkActivated)
        {
            native.CallStatic("showAdsOverlay", unityActivity, serviceId, new AndroidDeepLinkCallback(onDeepLinkActivated));
        }

        /// <summary>
        /// Set version to SDK
        /// </summary>
        /// <param name="version">SDK version</param>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void SetVersion(string version, Action<string> onDeepLinkActivated)
        {
            native.CallStatic("setVersion",
                unityActivity, version, new AndroidDeepLinkCallback(onDeepLinkActivated)
            );
        }

        /// <summary>
        /// Get the cached channel value
        /// </summary>
        /// <param name="onDeepLinkActivated">Result parameter in string</param>
        public void GetChannel(Action<string> onDeepLinkActivated)
        {
            native.CallStatic("getChannel",
                unityActivity, new AndroidDeepLinkCallback(onDeepLinkActivated)
            );
        }
    }
}
