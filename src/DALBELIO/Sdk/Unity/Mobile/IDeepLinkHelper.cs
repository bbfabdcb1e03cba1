/*
 * Lets MobileBridge reach the native side through one set of calls, so any implementation can sit
 * behind it. Every call except OpenURLForPayment hands back a string through an Action parameter
 * named onDeepLinkActivated, whatever the call does.
 */
using System;

namespace DALBELIO.Sdk.Unity.Mobile
{
    /// <summary>
    /// The native calls MobileBridge makes; each answers through its callback.
    /// </summary>
    public interface IDeepLinkHelper
    {
        void InitDeviceInfo(Action<string> onDeepLinkActivated);
        void GetSSAID(Action<string> onDeepLinkActivated);
        void GetAppSetId(Action<string> onDeepLinkActivated);
        void GetChannel(Action<string> onDeepLinkActivated);
        void SetLanguage(string languageCode, Action<string> onDeepLinkActivated);
        void SetVersion(string version, Action<string> onDeepLinkActivated);
        /// <summary>
        /// Seven portal addresses in a fixed order, all strings, so two swapped arguments still
        /// compile.
        /// </summary>
        void SetPortalConfig(string redeemCodePageUrl, string topUpPageUrl, string webSiteUrl, string faqPageUrl,
            string noticePageUrl, string adsPageUrl, string contactUsEmail, Action<string> onDeepLinkActivated);
        /// <summary>
        /// The order here is domain, apiDomain, loginDomain, the reverse of
        /// H365Environment.UpdateDomain's parameters.
        /// </summary>
        void SetEnvironment(string domain, string apiDomain, string loginDomain, Action<string> onDeepLinkActivated);
        void SetUserProfile(string userId, string userSn, Action<string> onDeepLinkActivated);
        void InitFloatBall(Action<string> onDeepLinkActivated);
        void ShowFloatingBall(Action<string> onDeepLinkActivated);
        void ShowAdsOverlay(string serviceId, Action<string> onDeepLinkActivated);
        void OpenURL(string url, Action<string> onDeepLinkActivated);
        /// <summary>
        /// The only call with no callback; it takes the payment ID and service token alongside the
        /// URL.
        /// </summary>
        void OpenURLForPayment(string url, string paymentId, string serviceToken);
        void SetToken(string serviceToken, Action<string> onDeepLinkActivated);
        void GetToken(Action<string> onDeepLinkActivated);
        void CleanToken(Action<string> onDeepLinkActivated);
    }
}
