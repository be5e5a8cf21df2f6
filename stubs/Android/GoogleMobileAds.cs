// Stands in for the Google Mobile Ads binding (namespace GoogleMobile): a banner view and an interstitial that load and show nothing.
using System;
using Android.Content;
using Android.Views;

namespace GoogleMobile
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdView : View
	{
		public AdView(Context context) : base(context)
		{
		}

		public string AdUnitId { get; set; }

		public void LoadAd(AdRequest request)
		{
			Console.WriteLine("[Ads] banner " + AdUnitId + " loaded (nothing to show)");
		}
	}

	public class InterstitialAd : Java.Lang.Object
	{
		public InterstitialAd(Context context)
		{
		}

		public string AdUnitId { get; set; }

		public bool IsLoaded { get; private set; }

		public void LoadAd(AdRequest request)
		{
			IsLoaded = true;
		}

		public void Show()
		{
			if (!IsLoaded) return;
			IsLoaded = false;
			Console.WriteLine("[Ads] interstitial " + AdUnitId + " shown (nothing to show)");
		}
	}
}
