// Stand-in for the Google Mobile Ads SDK (banner, interstitial): loads when online and prints what it would show; not the vendor's code.
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);
		public readonly int width, height;

		AdSize(int width, int height) { this.width = width; this.height = height; }
	}

	public class AdRequest
	{
		AdRequest() {}

		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class BannerView
	{
		/// <summary>The banner made last, for tests (the game keeps its own privately).</summary>
		public static BannerView last { get; private set; }

		public readonly string adUnitId;
		public readonly AdSize size;
		public readonly AdPosition position;
		public bool isLoaded { get; private set; }
		public bool isShown { get; private set; }
		public bool isDestroyed { get; private set; }

		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
			this.adUnitId = adUnitId;
			this.size = size;
			this.position = position;
			last = this;
		}

		public void LoadAd(AdRequest request)
		{
			if (isDestroyed) return;
			isLoaded = Application.internetReachability != NetworkReachability.NotReachable;
			Debug.Log(isLoaded ? "[ads] banner loaded" : "[ads] banner failed to load: offline");
		}

		public void Show()
		{
			if (isDestroyed) return;
			isShown = true;
			Debug.Log(isLoaded ? "[ads] banner shown" : "[ads] banner shown, empty: no ad loaded");
		}

		public void Hide()
		{
			if (isDestroyed) return;
			isShown = false;
			Debug.Log("[ads] banner hidden");
		}

		public void Destroy()
		{
			isShown = false;
			isDestroyed = true;
			Debug.Log("[ads] banner destroyed");
		}
	}

	public class InterstitialAd
	{
		/// <summary>The interstitial made last, for tests (the game keeps its own privately).</summary>
		public static InterstitialAd last { get; private set; }
		/// <summary>How many interstitials have been shown in this run, over all instances.</summary>
		public static int shownTotal { get; private set; }

		public readonly string adUnitId;
		public bool isLoaded { get; private set; }
		public bool isShown { get; private set; }
		public bool isDestroyed { get; private set; }

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
			last = this;
		}

		public void LoadAd(AdRequest request)
		{
			if (isDestroyed) return;
			isLoaded = Application.internetReachability != NetworkReachability.NotReachable;
			Debug.Log(isLoaded ? "[ads] interstitial loaded" : "[ads] interstitial failed to load: offline");
		}

		public bool IsLoaded() { return isLoaded && !isDestroyed; }

		public void Show()
		{
			if (!IsLoaded())
			{
				Debug.Log("[ads] interstitial not shown: not loaded");
				return;
			}
			// An interstitial plays once; a new one must be loaded for the next.
			isLoaded = false;
			isShown = true;
			shownTotal++;
			Debug.Log("[ads] interstitial shown");
		}

		public void Destroy()
		{
			isLoaded = false;
			isDestroyed = true;
			Debug.Log("[ads] interstitial destroyed");
		}
	}
}
