// Stand-in for the analytics SDKs the game reports to: Adjust (com.adjust.sdk) and Localytics
// (LocalyticsUnity). Nothing is sent anywhere: each call logs what it is asked through Debug.Log.
// Localytics calls back OnLocalyticsDidTagEvent on the engine loop for a tagged event once
// RegisterForAnalyticsEvents was called, as the SDK does; its session events are never raised here.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        internal readonly string eventToken;
        internal double? revenue;
        internal string currency;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }
    }

    // The scene component of the SDK; LoadPlugin starts it with the token set in the scene.
    public class Adjust : MonoBehaviour
    {
        public string appToken;

        public void LoadPlugin()
        {
            Debug.Log("Adjust: start, app token " + appToken);
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (adjustEvent == null)
            {
                return;
            }
            string revenue = adjustEvent.revenue.HasValue
                ? ", revenue " + adjustEvent.revenue.Value.ToString(CultureInfo.InvariantCulture) + " " + adjustEvent.currency
                : string.Empty;
            Debug.Log("Adjust: trackEvent " + adjustEvent.eventToken + revenue);
        }
    }
}

namespace LocalyticsUnity
{
    public static class Localytics
    {
        public delegate void LocalyticsDidTagEvent(string eventName, Dictionary<string, string> attributes, long customerValueIncrease);
        public delegate void LocalyticsSessionWillOpen(bool isFirst, bool isUpgrade, bool isResume);
        public delegate void LocalyticsSessionDidOpen(bool isFirst, bool isUpgrade, bool isResume);
        public delegate void LocalyticsSessionWillClose();

        public static event LocalyticsDidTagEvent OnLocalyticsDidTagEvent;
#pragma warning disable 67
        public static event LocalyticsSessionWillOpen OnLocalyticsSessionWillOpen;
        public static event LocalyticsSessionDidOpen OnLocalyticsSessionDidOpen;
        public static event LocalyticsSessionWillClose OnLocalyticsSessionWillClose;
#pragma warning restore 67

        private static bool analyticsEventsRegistered;

        public static bool LoggingEnabled { get; set; }

        public static void RegisterForAnalyticsEvents()
        {
            analyticsEventsRegistered = true;
        }

        public static void SetCustomDimension(int dimension, string value)
        {
            Debug.Log("Localytics: SetCustomDimension " + dimension + " = " + value);
        }

        public static void TagEvent(string eventName, Dictionary<string, string> attributes = null, long customerValueIncrease = 0)
        {
            Dictionary<string, string> copy = Copy(attributes);
            Debug.Log("Localytics: TagEvent " + eventName + " {" + Describe(copy) + "}");
            if (analyticsEventsRegistered)
            {
                Engine.Post(() =>
                {
                    LocalyticsDidTagEvent handler = OnLocalyticsDidTagEvent;
                    if (handler != null)
                    {
                        handler(eventName, copy, customerValueIncrease);
                    }
                });
            }
        }

        public static void TagPurchased(string itemName, string itemId, string itemType, long itemPrice, Dictionary<string, string> attributes)
        {
            Debug.Log("Localytics: TagPurchased " + itemName + ", " + itemId + ", " + itemType + ", " + itemPrice
                + " {" + Describe(Copy(attributes)) + "}");
        }

        public static void Upload()
        {
            Debug.Log("Localytics: Upload");
        }

        // The game reuses one attribute map for every event, so each call keeps its own copy.
        private static Dictionary<string, string> Copy(Dictionary<string, string> attributes)
        {
            return attributes != null ? new Dictionary<string, string>(attributes) : new Dictionary<string, string>();
        }

        private static string Describe(Dictionary<string, string> attributes)
        {
            return string.Join(", ", attributes.Select(pair => pair.Key + ": " + pair.Value));
        }
    }
}
