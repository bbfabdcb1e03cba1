/*
 * Reports analytics events to Singular through the static SingularSDK calls, keeping no state
 * between them. Apart from InitAndStart and SetCustomerUserId, each method builds a new dictionary
 * of attribute names to values, turns every value into a string first, and passes it with a fixed
 * event name. Each method has its own try block, so one failing call leaves the others usable.
 * Only the exception's message is logged, not its stack trace.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace DALBELIO.Sdk.Unity.DataAnalyst
{
    /// <summary>
    /// Singular's twin of AppsFlyerCustomObjectScript: the same events with the same values. Any
    /// exception is logged and swallowed, so a failing SDK does not stop the game.
    /// </summary>
    public class SingularCustomObjectScript : MonoBehaviour
    {
        public void InitAndStart()
        {
            try
            {
                // Nothing here records whether initialisation worked. A failure is only logged,
                // and the event methods below call the SDK without checking.
                SingularSDK.InitializeSingularSDK();
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception in init Singular : " + ex.Message);
            }
        }

        public void SetCustomerUserId(string userId)
        {
            try
            {
                SingularSDK.SetCustomUserId(userId);
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception in Singular SetCustomerUserId : " + ex.Message);
            }
        }

        public void CompletedRegistrationEvent()
        {
            try
            {
                var eventMap = new Dictionary<string, object>();
                // The registration method is fixed text rather than a parameter, so every
                // registration is reported the same way.
                eventMap.Add("sng_attr_registration_method", "DALBELIO");
                SingularSDK.Event(eventMap, "sng_complete_registration");
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception in Singular CompletedRegistrationEvent : " + ex.Message);
            }
        }

        public void LoginEvent()
        {
            try
            {
                // No attribute map is built for a login; null is passed in its place.
                SingularSDK.Event(null, "sng_login");
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception in Singular LoginEvent : " + ex.Message);
            }
        }

        public void LevelAchievedEvent(int level, int score)
        {
            try
            {
                var eventValues = new Dictionary<string, object>();
                // Level and score are sent as their decimal text, so 12 and 3400 become "12" and
                // "3400".
                eventValues.Add("sng_attr_level", level.ToString());
                eventValues.Add("sng_attr_score", score.ToString());
                SingularSDK.Event(eventValues, "sng_level_achieved");
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception in Singular LevelAchievedEvent : " + ex.Message);
            }
        }

        public void StepCompletionEvent(string stepId, string stepName, bool isSuccess)
        {
            try
            {
                var eventValues = new Dictionary<string, object>();
                // Written out by hand because bool.ToString would give "True" or "False" with a
                // capital letter.
                eventValues.Add("sng_attr_success", isSuccess ? "true" : "false");
                eventValues.Add("sng_attr_step_id", stepId);
                eventValues.Add("sng_attr_step_content", stepName);
                SingularSDK.Event(eventValues, "sng_step_completion");
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception in Singular StepCompletionEvent : " + ex.Message);
            }
        }

        public void TutorialCompletionEvent(string tutorialId, string tutorialName)
        {
            try
            {
                var eventValues = new Dictionary<string, object>();
                // Success is always reported as "true"; this event has no failure case.
                eventValues.Add("sng_attr_success", "true");
                eventValues.Add("sng_attr_tutorial_id", tutorialId);
                eventValues.Add("sng_attr_tutorial_content", tutorialName);
                SingularSDK.Event(eventValues, "sng_tutorial_completion");
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception in Singular TutorialCompletionEvent : " + ex.Message);
            }
        }

        public void InitiatedCheckoutEvent(string itemId, string itemName, double price, string currency, int quantity)
        {
            try
            {
                var eventValues = new Dictionary<string, object>();
                // Invariant culture keeps a dot as the decimal mark, so 4.99 is sent as "4.99"
                // even on a device whose locale writes "4,99".
                eventValues.Add("sng_attr_price", price.ToString(CultureInfo.InvariantCulture));
                eventValues.Add("sng_attr_content_id", itemId);
                // The item name goes under the content type attribute, not a name attribute.
                eventValues.Add("sng_attr_content_type", itemName);
                eventValues.Add("sng_attr_currency", currency);
                eventValues.Add("sng_attr_quantity", quantity.ToString());
                SingularSDK.Event(eventValues, "sng_initiated_checkout");
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception in Singular InitiatedCheckoutEvent : " + ex.Message);
            }
        }

        public void ShowAdsEvent()
        {
            try
            {
                var eventValues = new Dictionary<string, object>();
                // Success is fixed to "true" here as well; this method cannot report a failed ad.
                eventValues.Add("sng_attr_success", "true");
                SingularSDK.Event(eventValues, "sng_show_ads");
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception in Singular ShowAdsEvent : " + ex.Message);
            }
        }
    }
}
