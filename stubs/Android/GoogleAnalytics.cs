// Stands in for Google Analytics for Android (Xamarin.GooglePlayServices.Analytics): a tracker that writes each hit to the console.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.Gms.Analytics
{
	public class GoogleAnalytics : Java.Lang.Object
	{
		private static readonly GoogleAnalytics instance = new GoogleAnalytics();

		public static GoogleAnalytics GetInstance(Context context)
		{
			return instance;
		}

		public Tracker NewTracker(int configResId)
		{
			// The configuration resource id is ignored, so no tracking id or settings come from
			// it, unlike the library, which reads them from that XML resource.
			return new Tracker();
		}
	}

	public class Tracker : Java.Lang.Object
	{
		private string screenName;

		public void SetScreenName(string screenName)
		{
			this.screenName = screenName;
		}

		public void Send(IDictionary<string, string> hit)
		{
			Dictionary<string, string> all = new Dictionary<string, string>(hit);
			if (screenName != null) all["&cd"] = screenName;
			Console.WriteLine("[Analytics] " + string.Join(" ", all.Select(p => p.Key + "=" + p.Value)));
		}
	}

	public static class HitBuilders
	{
		public class ScreenViewBuilder
		{
			public IDictionary<string, string> Build()
			{
				return new Dictionary<string, string> { { "&t", "screenview" } };
			}
		}

		public class EventBuilder
		{
			private readonly Dictionary<string, string> hit = new Dictionary<string, string> { { "&t", "event" } };

			public EventBuilder SetCategory(string category) { hit["&ec"] = category; return this; }
			public EventBuilder SetAction(string action) { hit["&ea"] = action; return this; }
			public EventBuilder SetLabel(string label) { if (label != null) hit["&el"] = label; return this; }
			public EventBuilder SetValue(long value) { hit["&ev"] = value.ToString(); return this; }
			public IDictionary<string, string> Build() { return new Dictionary<string, string>(hit); }
		}

		public class ExceptionBuilder
		{
			private readonly Dictionary<string, string> hit = new Dictionary<string, string> { { "&t", "exception" } };

			public ExceptionBuilder SetDescription(string description) { hit["&exd"] = description; return this; }
			public ExceptionBuilder SetFatal(bool fatal) { hit["&exf"] = fatal ? "1" : "0"; return this; }
			public IDictionary<string, string> Build() { return new Dictionary<string, string>(hit); }
		}
	}
}
