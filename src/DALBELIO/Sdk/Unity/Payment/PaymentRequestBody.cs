/*
 * Collects everything one payment request carries into public fields, set once by the constructor:
 * the item, the AppsFlyer settings, the merchant and service IDs, tracking source and medium, a
 * callback, a logo flag and the SDK version.
 */
using DALBELIO.Sdk.Unity.DataAnalyst;
using System;

namespace DALBELIO.Sdk.Unity.Payment
{
    /// <summary>
    /// The JSON body of a /payment request; the fields are named like the deep link's queries.
    /// </summary>
    [Serializable]
    public class PaymentRequestBody
    {
        public PaymentData paymentData;
        public AppsFlyerConfig appsFlyerConfig;
        public string merchantId;
        public string serviceId;
        /// <summary>
        /// These two keep snake-case names while the constructor takes utmSource and utmMedium;
        /// renaming a field would break its match with the query name.
        /// </summary>
        public string utm_source;
        public string utm_medium;
        public string callback;
        public bool hideLogo;
        public string sdkVersion;

        public PaymentRequestBody(PaymentData paymentData, AppsFlyerConfig appsFlyerConfig, string merchantId, string serviceId,
            string utmSource, string utmMedium, string callback, bool hideLogo, string sdkVersion)
        {
            this.paymentData = paymentData;
            this.appsFlyerConfig = appsFlyerConfig;
            this.merchantId = merchantId;
            this.serviceId = serviceId;
            this.utm_source = utmSource;
            this.utm_medium = utmMedium;
            this.callback = callback;
            this.hideLogo = hideLogo;
            this.sdkVersion = sdkVersion;
        }
    }
}
