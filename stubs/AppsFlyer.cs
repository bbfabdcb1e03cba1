// Stand-in of the AppsFlyer Unity SDK (AppsFlyerSDK): it keeps what it is told, so a host can read
// it, and hands the conversion data that the host set to the callback object when it starts.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace AppsFlyerSDK
{
    public interface IAppsFlyerConversionData
    {
        void onConversionDataSuccess(string conversionData);
        void onConversionDataFail(string error);
        void onAppOpenAttribution(string attributionData);
        void onAppOpenAttributionFailure(string error);
    }

    public static class AFInAppEvents
    {
        public const string COMPLETE_REGISTRATION = "af_complete_registration";
        public const string LOGIN = "af_login";
        public const string LEVEL_ACHIEVED = "af_level_achieved";
        public const string LEVEL = "af_level";
        public const string SCORE = "af_score";
        public const string SUCCESS = "af_success";
        public const string STEP_COMPLETION = "af_step_completion";
        public const string STEP_ID = "af_step_id";
        public const string STEP_CONTENT = "af_step_content";
        public const string TUTORIAL_COMPLETION = "af_tutorial_completion";
        public const string TUTORIAL_ID = "af_tutorial_id";
        public const string TUTORIAL_CONTENT = "af_tutorial_content";
        public const string INITIATED_CHECKOUT = "af_initiated_checkout";
        public const string PRICE = "af_price";
        public const string CONTENT_ID = "af_content_id";
        public const string CONTENT_TYPE = "af_content_type";
        public const string CURRENCY = "af_currency";
        public const string QUANTITY = "af_quantity";
        public const string SHOW_ADS = "af_show_ads";
    }

    public static class AppsFlyer
    {
        // The install's AppsFlyer ID, made once as the SDK does.
        public static string appsFlyerId = System.Guid.NewGuid().ToString();
        // Set by the host: what the attribution service reports after start; null reports nothing.
        public static string conversionData;
        public static string devKey, appId, customerUserId;
        public static bool started;
        public static readonly List<KeyValuePair<string, Dictionary<string, string>>> events = new List<KeyValuePair<string, Dictionary<string, string>>>();
        private static IAppsFlyerConversionData s_callbackObject;

        public static void initSDK(string devKey, string appId, MonoBehaviour gameObject)
        {
            AppsFlyer.devKey = devKey;
            AppsFlyer.appId = appId;
            s_callbackObject = gameObject as IAppsFlyerConversionData;
        }

        public static void startSDK()
        {
            started = true;
            if (conversionData != null)
            {
                s_callbackObject?.onConversionDataSuccess(conversionData);
            }
        }

        public static string getAppsFlyerId() => appsFlyerId;

        public static void setCustomerUserId(string id) => customerUserId = id;

        public static void sendEvent(string eventName, Dictionary<string, string> eventValues) =>
            events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));

        public static void AFLog(string methodName, string str) => Debug.Log("AppsFlyer " + methodName + ": " + str);

        /// <summary>
        /// The top-level members of a JSON object: booleans as bool, strings as string, numbers as
        /// double, anything else as its JSON text.
        /// </summary>
        public static Dictionary<string, object> CallbackStringToDictionary(string str)
        {
            var dictionary = new Dictionary<string, object>();
            foreach (var p in JsonDocument.Parse(str).RootElement.EnumerateObject())
            {
                dictionary[p.Name] = p.Value.ValueKind switch
                {
                    JsonValueKind.True => true,
                    JsonValueKind.False => false,
                    JsonValueKind.String => p.Value.GetString(),
                    JsonValueKind.Number => p.Value.GetDouble(),
                    JsonValueKind.Null => null,
                    _ => p.Value.GetRawText()
                };
            }
            return dictionary;
        }
    }
}
