/*
 * Sends game analytics events to AppsFlyer and to a second component. DataAnalystManager is built
 * with a GameObject and attaches an AppsFlyerCustomObjectScript and a SingularCustomObjectScript
 * to it. It reads a dev key from the "appsflyer_key" text resource and starts the AppsFlyer SDK
 * only when that key is non-empty. Each public event method forwards to both components, gated by
 * two flags that start true. AppsFlyerCustomObjectScript turns each event into a string
 * dictionary, sends it through AppsFlyerSDK.AppsFlyer.sendEvent, and logs any exception instead of
 * rethrowing it. It is also the listener that receives the SDK's conversion callbacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace DALBELIO.Sdk.Unity.DataAnalyst {
	/// <summary>
	/// Keeps settings in private serialized fields behind read/write properties, so Unity can
	/// serialize them. DataAnalystManager fills DevKey, AppsflyerId, AppId and AppVersionName once
	/// a dev key loads.
	/// </summary>
	[Serializable]
	public class AppsFlyerConfig {
		[SerializeField] private string appsflyerDevKey;
		[SerializeField] private string appsflyerId;
		[SerializeField] private string advertisingId;
		[SerializeField] private string appId;
		[SerializeField] private string appVersionName;

		public string DevKey {
			get => appsflyerDevKey;
			set => appsflyerDevKey = value;
		}
		
		public string AppsflyerId {
			get => appsflyerId;
			set => appsflyerId = value;
		}
		
		public string AdvertisingId {
			get => advertisingId;
			set => advertisingId = value;
		}
		
		public string AppId {
			get => appId;
			set => appId = value;
		}
		
		public string AppVersionName {
			get => appVersionName;
			set => appVersionName = value;
		}
	}
	
	/// <summary>
	/// Target of JsonUtility.FromJson in ReadAppsFlyerKey. JsonUtility fills the private devKey
	/// field because it carries [SerializeField], so the resource's JSON must use the key name
	/// devKey.
	/// </summary>
	public class AppsFlyerKey {
		[SerializeField] private string devKey;

		public string DevKey => devKey;

		/// <summary>
		/// Returns false for a missing key and for an empty one, e.g. JSON with no devKey or with
		/// an empty devKey string. The manager then skips starting the SDK.
		/// </summary>
		public bool IsDevKeyAvailable() {
			return !string.IsNullOrEmpty(devKey);
		}
	}

	/// <summary>
	/// The manager adds this component to its GameObject. It is passed to initSDK as the
	/// conversion-data listener, so the SDK calls the on* methods below on this instance.
	/// </summary>
	public class AppsFlyerCustomObjectScript : MonoBehaviour, AppsFlyerSDK.IAppsFlyerConversionData {
		/// <summary>
		/// Stays false until a conversion payload carries is_first_launch, then keeps the last
		/// value received.
		/// </summary>
		private bool m_isFirstLaunch;
		
		public bool IsFirstLaunch => m_isFirstLaunch; 
		
		/// <summary>
		/// Queries the SDK on every read; nothing is cached here.
		/// </summary>
		public string AppsFlyerUID {
			get => AppsFlyerSDK.AppsFlyer.getAppsFlyerId();
		}

		/// <summary>
		/// initSDK must run before startSDK. If initSDK throws, startSDK is skipped and the error
		/// is only logged, so callers never see an exception.
		/// </summary>
		public void InitAndStart(string devKey, string appId)
		{
			try
			{
				AppsFlyerSDK.AppsFlyer.initSDK(devKey, appId, this);
				AppsFlyerSDK.AppsFlyer.startSDK();
			}
			catch (Exception ex)
			{
				Debug.LogError("Exception in init Appsflyer : " + ex.Message);
			}
		}
		
		// Mark AppsFlyer CallBacks
		public void onConversionDataSuccess(string conversionData)
		{
			AppsFlyerSDK.AppsFlyer.AFLog("onConversionDataSuccess", conversionData);
			// The SDK delivers the payload as a JSON string. It is turned into a dictionary of
			// objects, so each value needs a cast.
			var conversionDataDictionary = AppsFlyerSDK.AppsFlyer.CallbackStringToDictionary(conversionData);
			var campaign = "";
			if (conversionDataDictionary.ContainsKey("is_first_launch"))
			{
				// The key is checked first, so a payload without it leaves the flag unchanged; the
				// value is unboxed as bool.
				m_isFirstLaunch = (bool)conversionDataDictionary["is_first_launch"];
			}

			if (conversionDataDictionary.ContainsKey("campaign"))
			{
				campaign = (string) conversionDataDictionary["campaign"];
			}
		}
		
		public void onConversionDataFail(string error)
		{
			AppsFlyerSDK.AppsFlyer.AFLog("onConversionDataFail", error);
		}
		
		/// <summary>
		/// Logs the attribution payload; no field of this component changes.
		/// </summary>
		public void onAppOpenAttribution(string attributionData)
		{
			AppsFlyerSDK.AppsFlyer.AFLog("onAppOpenAttribution", attributionData);
			var attributionDataDictionary = AppsFlyerSDK.AppsFlyer.CallbackStringToDictionary(attributionData);
		}

		public void onAppOpenAttributionFailure(string error)
		{
			AppsFlyerSDK.AppsFlyer.AFLog("onAppOpenAttributionFailure", error);
		}


		/// <summary>
		/// As in every sender below, SDK exceptions are logged and not rethrown.
		/// </summary>
		public void SetCustomerUserId(string userId)
		{
			try
			{
				AppsFlyerSDK.AppsFlyer.setCustomerUserId(userId);
			}
			catch (Exception ex)
			{
				Debug.LogError("Exception in Appsflyer SetCustomerUserId : " + ex.Message);
			}
		}
		
		public void CompletedRegistrationEvent()
		{
			try
			{
				//Mark: 'af_registration_method' should be one of 'DALBELIO', 'facebook', 'twitter', 'google', etc.
				var eventMap = new Dictionary<string, string> ();
				eventMap.Add ("af_registration_method", "DALBELIO");
				AppsFlyerSDK.AppsFlyer.sendEvent(AppsFlyerSDK.AFInAppEvents.COMPLETE_REGISTRATION, eventMap);
			}
			catch (Exception ex)
			{
				Debug.LogError("Exception in Appsflyer CompletedRegistrationEvent : " + ex.Message);
			}
		}

		// custom in-app events  
		public void LoginEvent() {
			try
			{
				// Sent with no value dictionary at all.
				AppsFlyerSDK.AppsFlyer.sendEvent(AppsFlyerSDK.AFInAppEvents.LOGIN, null);
			}
			catch (Exception ex)
			{
				Debug.LogError("Exception in Appsflyer LoginEvent : " + ex.Message);
			}
		}
		
		/// <summary>
		/// Both ints become strings under the SDK's LEVEL and SCORE keys. For example, level 12 and
		/// score 3400 give "12" and "3400".
		/// </summary>
		public void LevelAchievedEvent(int level, int score) {
			try
			{
				var eventValues = new Dictionary<string, string> ();
				var levelString = level.ToString();
				var scoreString = score.ToString();
				eventValues.Add(AppsFlyerSDK.AFInAppEvents.LEVEL, levelString);
				eventValues.Add(AppsFlyerSDK.AFInAppEvents.SCORE, scoreString);
				
				AppsFlyerSDK.AppsFlyer.sendEvent (AppsFlyerSDK.AFInAppEvents.LEVEL_ACHIEVED, eventValues);
			}
			catch (Exception ex)
			{
				Debug.LogError("Exception in Appsflyer LevelAchievedEvent : " + ex.Message);
			}
		}
		
		public void StepCompletionEvent(string stepId, string stepName, bool isSuccess) {
			try
			{
				var eventValues = new Dictionary<string, string> ();
				// Written as lowercase "true" or "false"; bool.ToString would give "True" or
				// "False".
				eventValues.Add(AppsFlyerSDK.AFInAppEvents.SUCCESS, isSuccess ? "true" : "false");
				eventValues.Add(AppsFlyerSDK.AFInAppEvents.STEP_ID, stepId);
				eventValues.Add(AppsFlyerSDK.AFInAppEvents.STEP_CONTENT, stepName);
				
				AppsFlyerSDK.AppsFlyer.sendEvent (AppsFlyerSDK.AFInAppEvents.STEP_COMPLETION, eventValues);
			}
			catch (Exception ex)
			{
				Debug.LogError("Exception in Appsflyer StepCompletionEvent : " + ex.Message);
			}
		}
		
		public void TutorialCompletionEvent(string tutorialId, string tutorialName) {
			try
			{
				var eventValues = new Dictionary<string, string> ();
				// Tutorials always report success as "true", unlike StepCompletionEvent, which
				// takes a flag.
				eventValues.Add(AppsFlyerSDK.AFInAppEvents.SUCCESS, "true");
				eventValues.Add(AppsFlyerSDK.AFInAppEvents.TUTORIAL_ID, tutorialId);
				eventValues.Add(AppsFlyerSDK.AFInAppEvents.TUTORIAL_CONTENT, tutorialName);
				
				AppsFlyerSDK.AppsFlyer.sendEvent (AppsFlyerSDK.AFInAppEvents.TUTORIAL_COMPLETION, eventValues);
			}
			catch (Exception ex)
			{
				Debug.LogError("Exception in Appsflyer TutorialCompletionEvent : " + ex.Message);
			}
		}
		
		/// <summary>
		/// The item name goes under CONTENT_TYPE and the id under CONTENT_ID. A price of 1.5 with
		/// quantity 2 is sent as "1.5" and "2".
		/// </summary>
		public void InitiatedCheckoutEvent(string itemId, string itemName, double price, string currency, int quantity) {
			try
			{
				var eventValues = new Dictionary<string, string> ();
				// The invariant culture gives "1.5" on every device, never "1,5".
				var priceString = price.ToString(CultureInfo.InvariantCulture);
				var quantityString = quantity.ToString();
				eventValues.Add(AppsFlyerSDK.AFInAppEvents.PRICE, priceString);
				eventValues.Add(AppsFlyerSDK.AFInAppEvents.CONTENT_ID, itemId);
				eventValues.Add(AppsFlyerSDK.AFInAppEvents.CONTENT_TYPE, itemName);
				eventValues.Add(AppsFlyerSDK.AFInAppEvents.CURRENCY, currency);
				eventValues.Add (AppsFlyerSDK.AFInAppEvents.QUANTITY, quantityString);
				
				AppsFlyerSDK.AppsFlyer.sendEvent (AppsFlyerSDK.AFInAppEvents.INITIATED_CHECKOUT, eventValues);
			}
			catch (Exception ex)
			{
				Debug.LogError("Exception in Appsflyer InitiatedCheckoutEvent : " + ex.Message);
			}
		}
		
		public void ShowAdsEvent() {
			try
			{
				var eventValues = new Dictionary<string, string> ();
				// Success is always "true" for this event.
				eventValues.Add(AppsFlyerSDK.AFInAppEvents.SUCCESS, "true");
				
				AppsFlyerSDK.AppsFlyer.sendEvent (AppsFlyerSDK.AFInAppEvents.SHOW_ADS, eventValues);
			}
			catch (Exception ex)
			{
				Debug.LogError("Exception in Appsflyer ShowAdsEvent : " + ex.Message);
			}
		}
		
		
		/// <summary>
		/// Sends an arbitrary event only when its name differs from the six standard names that the
		/// dedicated methods above send. SHOW_ADS is not among them, so that name passes. A
		/// rejected name is only logged through AFLog; nothing is thrown and the caller gets no
		/// signal.
		/// </summary>
		public void CustomEvent(string eventName, Dictionary<string, string> eventValues)
		{
			if (eventName != AppsFlyerSDK.AFInAppEvents.COMPLETE_REGISTRATION
			    && eventName != AppsFlyerSDK.AFInAppEvents.LOGIN
			    && eventName != AppsFlyerSDK.AFInAppEvents.LEVEL_ACHIEVED
			    && eventName != AppsFlyerSDK.AFInAppEvents.STEP_COMPLETION
			    && eventName != AppsFlyerSDK.AFInAppEvents.TUTORIAL_COMPLETION
			    && eventName != AppsFlyerSDK.AFInAppEvents.INITIATED_CHECKOUT
			) {
				try
				{
					AppsFlyerSDK.AppsFlyer.sendEvent(eventName, eventValues);
				}
				catch (Exception ex)
				{
					Debug.LogError("Exception in Appsflyer CustomEvent : " + ex.Message);
				}
			}
			else
			{
				AppsFlyerSDK.AppsFlyer.AFLog ("CustomEvent", "Event name is duplicated");
			}
		}
	}
	
	/// <summary>
	/// The game calls this class. Each event method forwards first to the AppsFlyer component and
	/// then to the Singular component, each gated by its own flag.
	/// </summary>
	public class DataAnalystManager {

		private AppsFlyerCustomObjectScript m_appsFlyerCustomObjectScript;
		private AppsFlyerKey m_appsflerKey;
		private AppsFlyerConfig m_config;
		
		/// <summary>
		/// Both flags start true and change only through SetAppsflyerOn and SetSingularOn.
		/// </summary>
		private bool m_isAppsflyerOn = true;
		private bool m_isSingularOn = true;

		private SingularCustomObjectScript m_singularCustomObjectScript;
		
		/// <summary>
		/// Null when the key resource is missing or its devKey is empty, because m_config is
		/// created only on the success path.
		/// </summary>
		public AppsFlyerConfig Config => m_config;
		
		/// <summary>
		/// Adds both components to the given GameObject. The Singular component is added and
		/// started whatever happens with the AppsFlyer key.
		/// </summary>
		public DataAnalystManager(GameObject go) {
			m_appsFlyerCustomObjectScript = go.AddComponent<AppsFlyerCustomObjectScript>();
			m_appsflerKey = ReadAppsFlyerKey();
			if (m_appsflerKey != null)
			{
				if (m_appsflerKey.IsDevKeyAvailable())
				{
					//Initial Config
					m_config = new AppsFlyerConfig();
					m_config.DevKey = m_appsflerKey.DevKey;
					// Read from the SDK before InitAndStart runs, so it holds whatever the SDK
					// returns before initialization.
					m_config.AppsflyerId = m_appsFlyerCustomObjectScript.AppsFlyerUID;
					m_config.AppId = Application.identifier;
					m_config.AppVersionName = Application.version;
					
					m_appsFlyerCustomObjectScript.InitAndStart(m_config.DevKey, m_config.AppId);
				}
				else 
				{
					Debug.LogError("DataAnalyst's DevKey is empty");
				}
			}
			else
			{
				Debug.LogError("DataAnalyst's config is empty");
			}

			m_singularCustomObjectScript = go.AddComponent<SingularCustomObjectScript>();
			m_singularCustomObjectScript.InitAndStart();
		}

		private AppsFlyerKey ReadAppsFlyerKey()
		{
			// Without the text asset config is null and so is the key, which the constructor reports.
			string config = (Resources.Load("appsflyer_key") as TextAsset)?.text;
			return JsonUtility.FromJson<AppsFlyerKey> (config);
		}
		

		#region EventLogCall


		public void SetUserId(string userId) {
			if (m_isAppsflyerOn)
			{
				m_appsFlyerCustomObjectScript.SetCustomerUserId(userId);
			}

			if (m_isSingularOn)
			{
				m_singularCustomObjectScript.SetCustomerUserId(userId);
			}
		}
		
		public void Registration() {
			if (m_isAppsflyerOn)
			{
				m_appsFlyerCustomObjectScript.CompletedRegistrationEvent();
			}
			
			if (m_isSingularOn)
			{
				m_singularCustomObjectScript.CompletedRegistrationEvent();
			}
		}
		
		public void Login() {
			if (m_isAppsflyerOn)
			{
				m_appsFlyerCustomObjectScript.LoginEvent();
			}

			if (m_isSingularOn)
			{
				m_singularCustomObjectScript.LoginEvent();
			}
		}

		public void LevelAchieved(int level, int score) {
			if (m_isAppsflyerOn)
			{
				m_appsFlyerCustomObjectScript.LevelAchievedEvent(level, score);
			}

			if (m_isSingularOn)
			{
				m_singularCustomObjectScript.LevelAchievedEvent(level, score);
			}
		}
		
		public void StepCompletion(string stepId, string stepName, bool isSuccess) {
			if (m_isAppsflyerOn)
			{
				m_appsFlyerCustomObjectScript.StepCompletionEvent(stepId, stepName, isSuccess);
			}

			if (m_isSingularOn)
			{
				m_singularCustomObjectScript.StepCompletionEvent(stepId, stepName, isSuccess);
			}
		}
		
		public void TutorialCompletion(string tutorialId, string tutorialName) {
			if (m_isAppsflyerOn)
			{
				m_appsFlyerCustomObjectScript.TutorialCompletionEvent(tutorialId, tutorialName);
			}

			if (m_isSingularOn)
			{
				m_singularCustomObjectScript.TutorialCompletionEvent(tutorialId, tutorialName);
			}
		}
		
		public void InitiatedCheckout(string itemId, string itemName, double price, string currency, int quantity) {
			if (m_isAppsflyerOn)
			{
				m_appsFlyerCustomObjectScript.InitiatedCheckoutEvent(itemId, itemName, price, currency, quantity);
			}

			if (m_isSingularOn)
			{
				m_singularCustomObjectScript.InitiatedCheckoutEvent(itemId, itemName, price, currency, quantity);
			}
			
		}
		
		public void ShowAds() {
			if (m_isAppsflyerOn)
			{
				m_appsFlyerCustomObjectScript.ShowAdsEvent();
			}

			if (m_isSingularOn)
			{
				m_singularCustomObjectScript.ShowAdsEvent();
			}
		}
		
		/// <summary>
		/// Custom events go only to AppsFlyer; the Singular flag plays no part here.
		/// </summary>
		public void SendCustomEvent(string eventName, Dictionary<string, string> eventValues) {
			if (m_isAppsflyerOn)
			{
				m_appsFlyerCustomObjectScript.CustomEvent(eventName, eventValues);
			}
		}
		
		#endregion
		
		/// <summary>
		/// Changes only whether later calls are forwarded; it does not call into the SDK to stop or
		/// start it.
		/// </summary>
		public void SetAppsflyerOn(bool isOn)
		{
			m_isAppsflyerOn = isOn;
			Debug.Log("setAppsflyerOn : " + m_isAppsflyerOn);
		}
		
		public void SetSingularOn(bool isOn)
		{
			m_isSingularOn = isOn;
			Debug.Log("setSingularOn : " + m_isSingularOn);
		}
	}
}
