/*
 * Exercises the shop through the scene host. Buttons 0 and 1 spend saved money on the next robot
 * tier and radio level. Buttons 2 and 3 go through the Purchaser to a TestStore. started seeds
 * PlayerPrefs before the scene loads. freshStore uses reflection to reset the statics that outlive
 * a scene: the TestStore's paying flag and receipts, and the Purchaser's controller. The store
 * test captures console output to read the Purchaser's logged failures. It restores both the
 * console and the store in a finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Robot and radio levels bought with money; points and ad removal through the store.</summary>
public class ShopTests
{
	static string text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
	static float alpha(string name) { return GameObject.Find(name).GetComponent<CanvasGroup>().alpha; }
	/// <summary>
	/// ID 1 marks the save as existing; money and both levels come from the arguments.
	/// </summary>
	static Host started(int money, int robotLevel = 0, int radioLevel = 0)
	{
		return Scene.start(Scene.savedFolder(() => { PlayerPrefs.SetInt("ID", 1); PlayerPrefs.SetInt("MONEY", money); PlayerPrefs.SetInt("ENEMY_LEVEL", robotLevel); PlayerPrefs.SetInt("RADIOWAVE_LEVEL", radioLevel); }));
	}

	/// <summary>A store that pays nothing and knows no receipt; Purchaser's static controller is dropped so the next scene initialises its own.</summary>
	internal static void freshStore()
	{
		TestStore.paying = false;
		((HashSet<string>)typeof(TestStore).GetField("receipts", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
		// Nulling both static fields makes the next scene's Purchaser initialise a new controller
		// and extension provider.
		foreach (string f in new[] { "m_StoreController", "m_StoreExtensionProvider" })
			typeof(Purchaser).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	[Fact]
	public void itemButtonsBuyTheNextRobotTierAndRadioLevel()
	{
		// Starting from 400, robot tier 1 costs 50 (400 → 350) and radio level 1 costs 30 (350 →
		// 320). Robot tier 2 costs 290 (320 → 30).
		Host host = started(400);
		host.Run("call planet itemButton 0");
		Assert.Equal("350", text("moneyLabel"));
		Assert.Equal("290", text("itemPriceText0"));
		Assert.Equal(1, PlayerPrefs.GetInt("ENEMY_LEVEL"));
		Assert.NotEmpty(GameObject.FindGameObjectsWithTag("robot2"));
		host.Run("call planet itemButton 1");
		Assert.Equal("320", text("moneyLabel"));
		Assert.Equal("280", text("itemPriceText1"));
		host.Run("call planet itemButton 0");
		Assert.Equal("1200", text("itemPriceText0"));
		// Radio level 2 costs 280, more than the 30 left, so money stays 30 and the radio level
		// stays 1.
		host.Run("call planet itemButton 1");
		Assert.Equal("30", text("moneyLabel"));
		Assert.Equal(30, PlayerPrefs.GetInt("MONEY"));
		Assert.Equal(1, PlayerPrefs.GetInt("RADIOWAVE_LEVEL"));
		host.Run("wait 1");
		// Both buttons dim to 0.7: the next prices, 1200 and 280, are above the 30 in hand.
		Assert.Equal(0.7f, alpha("itemButtonObject0"));
		Assert.Equal(0.7f, alpha("itemButtonObject1"));
	}

	[Fact]
	public void priceTableEndsAtMaxWhichBuysNothingAndDims()
	{
		// From levels 4 and 7, one purchase of each costs 13100 in total (20000 → 6900). That
		// leaves levels 5 and 8, whose price text is MAX.
		Host host = started(20000, 4, 7);
		host.Run("call planet itemButton 0");
		host.Run("call planet itemButton 1");
		Assert.Equal("6900", text("moneyLabel"));
		Assert.Equal("MAX", text("itemPriceText0"));
		Assert.Equal("MAX", text("itemPriceText1"));
		// The robot tag runs one above the level: level 1 shows robot2, level 5 shows robot6.
		Assert.NotEmpty(GameObject.FindGameObjectsWithTag("robot6"));
		// At MAX further presses change neither money nor levels, and the buttons dim as when
		// unaffordable.
		host.Run("call planet itemButton 0");
		host.Run("call planet itemButton 1");
		host.Run("wait 1");
		Assert.Equal(6900, PlayerPrefs.GetInt("MONEY"));
		Assert.Equal(5, PlayerPrefs.GetInt("ENEMY_LEVEL"));
		Assert.Equal(8, PlayerPrefs.GetInt("RADIOWAVE_LEVEL"));
		Assert.Equal(0.7f, alpha("itemButtonObject0"));
		Assert.Equal(0.7f, alpha("itemButtonObject1"));
	}

	[Fact]
	public void storeGrantsNothingUnpaidAndOnlyATestsPaymentGrants()
	{
		// In the first phase the store declines payment. Points (button 3) and ad removal (button
		// 2) fail, restore is unsupported on Android, and the subscription call fails. Money stays
		// 10 and ads stay on.
		freshStore();
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		// The Purchaser's failure messages are checked in the console output captured here.
		Console.SetOut(log);
		try
		{
			Host host = started(10);
			planetScript planet = host.planet.GetComponent<planetScript>();
			host.Run("call planet startButton");
			host.Run("wait 1");
			host.Run("call planet itemButton 3");
			host.Run("call planet itemButton 2");
			host.Run("call purchaser RestorePurchases");
			host.Run("call purchaser BuySubscription");
			host.Run("wait 1");
			Assert.Equal("10", text("moneyLabel"));
			Assert.False(planet.adsless);
			Assert.Equal(0, PlayerPrefs.GetInt("ADSLESS", 0));
			Assert.Contains("'com.tokoronyori.hitori.point', PurchaseFailureReason: PaymentDeclined", log.ToString());
			Assert.Contains("'com.tokoronyori.hitori.adsless', PurchaseFailureReason: PaymentDeclined", log.ToString());
			Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", log.ToString());
			Assert.Contains("BuyProductID: FAIL. Not purchasing product", log.ToString());

			// From here the TestStore pays. Button 3 adds 100000 points (10 → 100010) and leaves
			// the banner shown. Button 2 sets adsless, hides the banner, shows MAX and saves
			// ADSLESS as 1.
			TestStore.paying = true;
			host.Run("call planet itemButton 3");
			host.Run("wait 1");
			Assert.Equal("100010", text("moneyLabel"));
			Assert.Equal(100010, PlayerPrefs.GetInt("MONEY"));
			Assert.True(GoogleMobileAds.Api.BannerView.last.isShown);
			host.Run("call planet itemButton 2");
			host.Run("wait 1");
			Assert.True(planet.adsless);
			Assert.False(GoogleMobileAds.Api.BannerView.last.isShown);
			Assert.Equal("MAX", text("itemPriceText2"));
			Assert.Equal(1, PlayerPrefs.GetInt("ADSLESS"));
		}
		finally
		{
			Console.SetOut(console);
			// freshStore runs again so later tests start with an unpaying store and no receipts.
			freshStore();
		}
	}
}
