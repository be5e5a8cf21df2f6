/*
 * Forwards exceptions and events to AnalyticsTracker. Every call is wrapped so that any exception
 * from the tracker is swallowed, including the one raised when InitTracker has not run, and a
 * logging failure never reaches the caller.
 */
using Zenvodor.Common.Services.Analytics;
using System;

namespace Zenvodor.Common.Services.Logging
{
    public class LogHelper
    {
        public static void LogException(Exception ex)
        {
            try
            {
                // ex.ToString() sends the exception type, message and stack trace as the
                // description.
                AnalyticsTracker.TrackException(ex.ToString(), false);
            }
            catch (Exception)
            {
            }
        }

        public static void LogEvent(string category, string action)
        {
            try
            {
                AnalyticsTracker.TrackEvent(category, action);
            }
            catch (Exception)
            {
            }
        }

        public static void LogEvent(string category, string action, string label, long value)
        {
            try
            {
                AnalyticsTracker.TrackEvent(category, action, label, value);
            }
            catch (Exception)
            {
            }
        }    
    }
}
