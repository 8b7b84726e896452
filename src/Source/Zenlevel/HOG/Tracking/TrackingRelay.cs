/*
 * Fans each gameplay and purchase event out to up to three analytics sinks: the FacebookManager
 * singleton, AppsFlyer rich events keyed by af_ names with string values, and the internal
 * EventStream as typed event objects. Every Log method builds a separate payload for each sink in
 * turn, and no state is kept between calls. Initialize reports a launch to EventStream and
 * AppsFlyer but not to Facebook. Cancelled purchases go to Facebook and EventStream but produce no
 * AppsFlyer event.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Tracking;
using Net.Zenlevel;

namespace Source.Zenlevel.HOG.Tracking
{
	/// <summary>
	/// Stateless, so the methods may be called in any order, but each one reaches the
	/// FacebookManager and EventStream instances.
	/// </summary>
	public static class TrackingRelay 
	{
        /// <summary>
        /// Sends an AppsFlyer event with an empty parameter dictionary, because the launch carries
        /// no values.
        /// </summary>
        public static void Initialize()
        {
            EventStream.Instance.Track(new HOGEventStreamLaunchedApp());
            AppsFlyer.trackRichEvent("LaunchedApp", new Dictionary<string, string>());
        }

        /// <summary>
        /// Facebook gets the raw arguments, while AppsFlyer gets the same data converted to
        /// strings.
        /// </summary>
        public static void LogCompletedTutorialEvent(string contentId, bool success)
        {
            global::Zenlevel.HOG.ASingleton<global::Zenlevel.HOG.Facebook.FacebookManager>.Instance.LogCompletedTutorialEvent(contentId, success);
            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            eventValues["af_content_id"] = contentId;
            // AppsFlyer values are strings, so the bool is sent as "1" or "0".
            eventValues["af_success"] = success ? "1" : "0";

            AppsFlyer.trackRichEvent("af_tutorial_completion", eventValues);

            HOGEventStreamCompletedTutorial customEvent = new HOGEventStreamCompletedTutorial();
            customEvent.content_id = contentId;
            customEvent.success = success;
            EventStream.Instance.Track(customEvent);

        }

        /// <summary>
        /// The level is passed on as the given string to all three sinks, with no parsing.
        /// </summary>
        public static void LogAchievedLevelEvent(string level)
        {
            global::Zenlevel.HOG.ASingleton<global::Zenlevel.HOG.Facebook.FacebookManager>.Instance.LogAchievedLevelEvent(level);
            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            eventValues["af_level"] = level;
            AppsFlyer.trackRichEvent("af_level_achieved", eventValues);

            HOGEventStreamAchievedLevel customEvent = new HOGEventStreamAchievedLevel();
            customEvent.level = level;
            EventStream.Instance.Track(customEvent);
        }

        /// <summary>
        /// Forwards the full checkout details to every sink, each in its own field format.
        /// </summary>
        public static void LogInitiatedCheckoutEvent(string contentId, int numItems, bool paymentInfoAvailable, string currency, double totalPrice)
        {
            global::Zenlevel.HOG.ASingleton<global::Zenlevel.HOG.Facebook.FacebookManager>.Instance.LogInitiatedCheckoutEvent(contentId, numItems, paymentInfoAvailable, currency, totalPrice);
            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            // Invariant culture keeps the decimal point fixed, so 4.99 stays "4.99" even under a
            // comma-decimal locale.
            eventValues["af_price"] = totalPrice.ToString(CultureInfo.InvariantCulture);
            eventValues["af_content_id"] = contentId;
            eventValues["af_quantity"] = numItems.ToString();
            eventValues["af_payment_info_available"] = paymentInfoAvailable ? "1" : "0";
            eventValues["af_currency"] = currency;
            AppsFlyer.trackRichEvent("af_initiated_checkout", eventValues);

            HOGEventStreamInitiatedCheckout customEvent = new HOGEventStreamInitiatedCheckout();
            customEvent.content_id = contentId;
            customEvent.num_items = numItems;
            customEvent.payment_info_available = paymentInfoAvailable;
            customEvent.currency = currency;
            // EventStream stores the price as a float, so a value such as 19.99 becomes the
            // nearest float.
            customEvent.total_price = (float)totalPrice;
            EventStream.Instance.Track(customEvent);
        }
        /// <summary>
        /// af_price and af_revenue both hold the unmultiplied price: 3 items at 0.99 send "0.99"
        /// for each.
        /// </summary>
        public static void LogPurchasedEvent(int numItems, string contentType, string contentId, string currency, double price)
        {
            global::Zenlevel.HOG.ASingleton<global::Zenlevel.HOG.Facebook.FacebookManager>.Instance.LogPurchasedEvent(numItems, contentType, contentId, currency, price);

            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            // Revenue string uses the invariant culture, so the decimal separator is always a dot.
            eventValues["af_revenue"] = price.ToString(CultureInfo.InvariantCulture);
            eventValues["af_content_type"] = contentType;
            eventValues["af_content_id"] = contentId;
            eventValues["af_price"] = price.ToString(CultureInfo.InvariantCulture);
            eventValues["af_quantity"] = numItems.ToString();
            eventValues["af_currency"] = currency;
            AppsFlyer.trackRichEvent("af_purchase", eventValues);

            // The EventStream purchase event carries only the content id, item count and currency,
            // with no price or content type.
            HOGEventStreamPurchased customEvent = new HOGEventStreamPurchased();
            customEvent.content_id = contentId;
            customEvent.num_items = numItems;
            customEvent.currency = currency;
            EventStream.Instance.Track(customEvent);
        }

        /// <summary>
        /// contentType and price reach only Facebook; the EventStream event records the description
        /// instead.
        /// </summary>
        public static void LogPurchasedCancelledEvent(int numItems, string contentType, string contentId, string currency, double price, string description)
        {
            global::Zenlevel.HOG.ASingleton<global::Zenlevel.HOG.Facebook.FacebookManager>.Instance.LogPurchasedCancelledEvent(numItems, contentType, contentId, currency, price, description);

            HOGEventStreamPurchasedCancelled customEvent = new HOGEventStreamPurchasedCancelled();
            customEvent.content_id = contentId;
            customEvent.num_items = numItems;
            customEvent.currency = currency;
            customEvent.description = description;
            EventStream.Instance.Track(customEvent);
        }

    }
}
