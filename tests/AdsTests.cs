/*
 * Drives the planet scene through host commands and checks the ad objects' recorded state: whether
 * the banner is shown on each page, how many interstitials have been shown, and whether new ad
 * objects were created. The counters on InterstitialAd and BannerView are static and build up
 * across tests, so each test takes a baseline first and compares against it. The second test sets
 * a purchase receipt and resets the store on both sides, so the ad-removal state does not carry
 * into other tests.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The banner follows the pages, an interstitial on every third return to page 0, none with ad removal.</summary>
public class AdsTests
{
	/// <summary>
	/// Saving an ID gives a started game, as opposed to the bare Scene.start() that the second test
	/// uses for its first run.
	/// </summary>
	static Host started() { return Scene.start(Scene.savedFolder(() => PlayerPrefs.SetInt("ID", 1))); }
	/// <summary>
	/// The 1.5 s wait lets the page change, and any interstitial it triggers, finish before the
	/// next command.
	/// </summary>
	static void toPage(Host host, int page) { host.Run("call planet transit " + page); host.Run("wait 1.5"); }

	[Fact]
	public void bannerFollowsThePagesAndEveryThirdReturnShowsAnInterstitial()
	{
		// Captured before pressing start, so the NotSame check can prove that a new interstitial
		// was created.
		InterstitialAd before = InterstitialAd.last;
		Host host = started();
		host.Run("call planet startButton");
		host.Run("wait 1");
		BannerView banner = BannerView.last;
		InterstitialAd first = InterstitialAd.last;
		Assert.True(banner.isLoaded && banner.isShown);
		Assert.NotSame(before, first);
		Assert.True(first.IsLoaded());
		int shown = InterstitialAd.shownTotal;
		host.Run("call planet transit 1");
		host.Run("wait 1");
		Assert.False(banner.isShown);
		host.Run("call planet transit 0");
		// The banner comes back as soon as page 0 is called, with no wait; the interstitial only
		// counts after the 2 s that follow.
		Assert.True(banner.isShown);
		host.Run("wait 2");
		Assert.Equal(shown + 1, InterstitialAd.shownTotal);
		// The shown interstitial is destroyed and a freshly loaded one takes its place.
		Assert.True(first.isDestroyed && InterstitialAd.last.IsLoaded());
		// The first return already showed one. Of the next three returns, only the third adds one,
		// so the count reads +1, +1, +1 and then +2.
		foreach (int page in new[] { 2, 3, 1 })
		{
			Assert.Equal(shown + 1, InterstitialAd.shownTotal);
			toPage(host, page);
			toPage(host, 0);
		}
		Assert.Equal(shown + 2, InterstitialAd.shownTotal);
		host.Run("call planet voiceTransit");
		Assert.False(banner.isShown);
		host.Run("wait 1");
		host.Run("call planet voiceBack");
		host.Run("wait 1");
		Assert.True(banner.isShown);
		// Going back from the voice page reuses the same banner rather than creating a new one.
		Assert.Same(banner, BannerView.last);
	}

	[Fact]
	public void noInterstitialInTheFirstRunGuideAndNoAdsAfterARestoredAdRemoval()
	{
		Host host = Scene.start();
		host.Run("call planet startButton");
		host.Run("wait 1");
		int shown = InterstitialAd.shownTotal;
		toPage(host, 1);
		toPage(host, 0);
		// In the first-run guide, a round trip to page 0 shows nothing.
		Assert.Equal(shown, InterstitialAd.shownTotal);

		ShopTests.freshStore();
		TestStore.SetReceipt("adsless");
		try
		{
			BannerView banner = BannerView.last;
			InterstitialAd interstitial = InterstitialAd.last;
			host = started();
			host.Run("wait 1");
			Assert.True(host.planet.GetComponent<planetScript>().adsless);
			Assert.Equal(1, PlayerPrefs.GetInt("ADSLESS"));
			// With the receipt restored at startup, the money label sits at y 1140.
			Assert.Equal(1140f, GameObject.Find("moneyLabel").transform.localPosition.y);
			host.Run("call planet startButton");
			host.Run("wait 1");
			toPage(host, 1);
			toPage(host, 0);
			// Same objects as before the restart: no banner or interstitial is created at all.
			Assert.Same(banner, BannerView.last);
			Assert.Same(interstitial, InterstitialAd.last);
			Assert.Equal(shown, InterstitialAd.shownTotal);
		}
		finally { ShopTests.freshStore(); }
	}
}
