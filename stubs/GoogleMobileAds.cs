// Stand-in for Google Mobile Ads (GoogleMobileAds.Api), an ad service: ads load at once and
// showing one prints a line and uses it up. Called members only.
using System;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Bottom }

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public Builder AddTestDevice(string deviceId) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public static class MobileAds
	{
		public static void Initialize(string appId) { }
	}

	public class BannerView
	{
		string mAdUnitId;
		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { mAdUnitId = adUnitId; }
		public void LoadAd(AdRequest request) { Console.WriteLine("[ad] banner " + mAdUnitId + " loaded"); }
	}

	public class InterstitialAd
	{
		string mAdUnitId;
		bool mLoaded;
		public InterstitialAd(string adUnitId) { mAdUnitId = adUnitId; }
		public bool IsLoaded() { return mLoaded; }

		public void LoadAd(AdRequest request)
		{
			mLoaded = true;
			Console.WriteLine("[ad] interstitial " + mAdUnitId + " loaded");
		}

		public void Show()
		{
			mLoaded = false;
			Console.WriteLine("[ad] interstitial " + mAdUnitId + " shown");
		}
	}
}
