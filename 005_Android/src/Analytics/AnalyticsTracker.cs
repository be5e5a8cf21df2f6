/*
 * Sends screen views, events and exceptions to Google Analytics through one shared static tracker.
 * InitTracker must run first, because it builds the tracker from a configuration resource and
 * every Track method uses that field. If a Track method runs before InitTracker, it throws a
 * NullReferenceException. The two-argument TrackEvent forwards to the four-argument form with a
 * null label and a zero value.
 */
using System.Collections.Generic;

namespace Zenvodor.Common.Services.Analytics
{
    public class AnalyticsTracker
    {
        /// <summary>
        /// Only InitTracker sets this field. A second InitTracker call replaces the current tracker
        /// with a new one.
        /// </summary>
        public static Android.Gms.Analytics.Tracker tracker;

        public static void InitTracker(Android.Content.Context ctx, int configResId)
        {
            var analytics = Android.Gms.Analytics.GoogleAnalytics.GetInstance(ctx);
            tracker = analytics.NewTracker(configResId);
        }

        public static void TrackView(string viewName)
        {
            // The screen name is set on the shared tracker rather than on the hit, so the
            // screen-view hit built next, which carries no name of its own, is sent under it.
            tracker.SetScreenName(viewName);
            tracker.Send(new Android.Gms.Analytics.HitBuilders.ScreenViewBuilder().Build()); 
        }

        public static void TrackEvent(string category, string action)
        {
            TrackEvent(category, action, null, 0);
        }

        public static void TrackEvent(string category, string action, string label, long value)
        {        
            tracker.Send( // category (required), action (required)
                new Android.Gms.Analytics.HitBuilders.EventBuilder() 
                    .SetCategory(category)
                    .SetAction(action)
                    .SetLabel(label) // label (optional)
                    .SetValue(value) // value (optional)
                    .Build()); // Builds the parameter map
        }

        public static void TrackException(string message, bool isFatal)
        {
            // isFatal is passed through unchanged; LogHelper.LogException always reports false.
            tracker.Send(
                new Android.Gms.Analytics.HitBuilders.ExceptionBuilder()
                    .SetDescription(message)
                    .SetFatal(isFatal)
                    .Build());
        }

        public static void TrackTransaction(string transactionId, long totalCostInMicrons, List<TransactionItem> items)
        {
        }

        public static void TrackSocial(string network, string action, string target)
        {
        }

        public static void TrackTiming(System.TimeSpan time, string category, string variable, string label)
        {
        }

        public class TransactionItem
        {
            public string Sku { get; set; }
            public string Name { get; set; }

            public long CostInMicrons { get; set; }

            public long Quantity { get; set; }
        }
    }
}
