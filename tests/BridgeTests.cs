using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using com.unity3d.player;
using jalriNor.Achievements;
using jalriNor.Unity;
using standin;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game fresh, as after install, and drives it as the game does.
/// </summary>
public class BridgeTests
{
	AdVedioCallBack Video { get { return AdVedioCallBack.Instance; } }

	public BridgeTests()
	{
		Engine.Reset();
		Adunion4Unity.Instance.Load();
		Engine.Frame();
	}

	static int Item(string id) { return PlayerPrefs.GetInt(id, 0); }

	/// <summary>
	/// Matches whole entries only, so counting "showFullAd 1" ignores an entry such as "showFullAd
	/// 11".
	/// </summary>
	static int Count(string shown) { return AdNative.shown.Count(s => s == shown); }

	static void Touch(float x, float y)
	{
		// The touch lasts this one frame only, because Frame empties Input.touches at its end.
		Engine.Frame(0.02f, new Touch { phase = TouchPhase.Began, position = new Vector2(x, y) });
	}

	// Touches the icon, which plays video "14", and lets its result arrive.
	static void WatchIconVideo()
	{
		// (100, 150) falls inside the icon rectangle the tests expect. The video's "1" answer is
		// queued, so the extra Frame is what delivers it and grants the reward.
		Touch(100, 150);
		Engine.Frame();
	}

	static string Logged(Action action)
	{
		// Debug.Log in the stub writes to Console.Out, so swapping the writer captures the log.
		// The finally block restores the console even when the action throws.
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try { action(); } finally { Console.SetOut(console); }
		return output.ToString();
	}

	[Fact]
	public void Start_SetsUpBothNativeClassesOnce()
	{
		Assert.Same(UnityPlayer.currentActivity, AdNative.activity);
		Assert.Same(UnityPlayer.currentActivity, PayNative.activity);
		Assert.Equal("AdVedioCallBack", AdNative.handleName);
		Assert.Equal("PayCallback", PayNative.handleName);
		Assert.NotNull(AdVedioCallBack.Instance);
		Assert.NotNull(AdPayCallback.Instance);

		// A second Load plus a second of frames must not call init on the ad class again, so its
		// count stays at 1.
		Adunion4Unity.Instance.Load();
		Engine.Run(1f);
		Assert.Equal(1, Count("init android.app.Activity"));
	}

	[Fact]
	public void FullScreenAd_ReachesAdClassUnlessNoAds()
	{
		Adunion4Unity.Instance.ShowFullScreenAd("3");
		Assert.Equal(1, Count("showFullAd 3"));

		// Setting NoAds without Save is enough, since PlayerPrefs are read from memory.
		PlayerPrefs.SetInt("NoAds", 1);
		Adunion4Unity.Instance.ShowFullScreenAd("3");
		Assert.Equal(1, Count("showFullAd 3"));
	}

	[Fact]
	public void DelayedFullScreen_WaitsFiveSecondsForElevenElseAFewTenthsAndCanBeCancelled()
	{
		Video.ShowDelayFullScreen("11");
		// 4.9 s then 0.2 s brackets the five-second delay for "11". Likewise, 0.25 s then 0.1 s
		// brackets the shorter delay for "2" between 0.25 and 0.35 s.
		Engine.Run(4.9f);
		Assert.Equal(0, Count("showFullAd 11"));
		Engine.Run(0.2f);
		Assert.Equal(1, Count("showFullAd 11"));

		Video.ShowDelayFullScreen("2");
		Engine.Run(0.25f);
		Assert.Equal(0, Count("showFullAd 2"));
		Engine.Run(0.1f);
		Assert.Equal(1, Count("showFullAd 2"));

		Video.ShowDelayFullScreen("11");
		Engine.Run(1f);
		// Cancelling one second in must keep the count at the single ad from the first case, even
		// after five more seconds.
		Video.CancelPauseAd();
		Engine.Run(5f);
		Assert.Equal(1, Count("showFullAd 11"));
	}

	[Fact]
	public void BannerAndMoreGames_LogAndNoAdsHidesTheBanner()
	{
		Assert.Contains("+++ ShowBanner: top", Logged(() => Adunion4Unity.Instance.ShowBanner("top")));
		Assert.Contains("+++ CloseBanner: ", Logged(Adunion4Unity.Instance.CloseBanner));
		Assert.Contains("+++ MoreGame: ", Logged(Adunion4Unity.Instance.MoreGame));

		PlayerPrefs.SetInt("NoAds", 1);
		Assert.DoesNotContain("ShowBanner", Logged(() => Adunion4Unity.Instance.ShowBanner("top")));
	}

	[Fact]
	public void VideoAd_FinishedVideoRunsTheLastCallbackSet()
	{
		List<string> calls = new List<string>();
		Video.SetCallback(id => calls.Add("first"));
		Video.SetCallback(id => calls.Add("last"));
		Adunion4Unity.Instance.ShowVideoAd("5");
		Engine.Frame();
		Assert.Equal(1, Count("showVideo 5"));
		Assert.Equal(new[] { "last" }, calls);

		// A "0" result, delivered directly rather than through a frame, must not run the callback,
		// so calls still holds one entry.
		Video.handleResult("0");
		Assert.Single(calls);
	}

	[Theory]
	[InlineData(Adunion4Unity.IconType.infinite_icon, 0f, "item05", 2, "Infinite x2")]
	[InlineData(Adunion4Unity.IconType.explode_icon, 0f, "item04", 2, "Explode x2")]
	[InlineData(Adunion4Unity.IconType.thermal_icon, 0f, "item06", 2, "Thermal x2")]
	[InlineData(Adunion4Unity.IconType.silver_icon, 1f, "item01", 1000, "Buck x1000")]
	[InlineData(Adunion4Unity.IconType.gold_icon, 1f, "item02", 10, "Gold x10")]
	public void VideoIcon_ShowsAfterItsDelayAndATouchInsideGivesItsReward(Adunion4Unity.IconType type, float delay, string item, int reward, string toast)
	{
		Adunion4Unity.Instance.ShowVideoIcon(type);
		// With a delay, the icon is checked 0.1 s before the delay ends and again 0.1 s after it.
		// With no delay, 0.2 s of frames is enough for it to show.
		if (delay > 0)
		{
			Engine.Run(delay - 0.1f);
			Assert.Null(AdNative.icon);
		}
		Engine.Run(0.2f);
		Assert.Equal(type.ToString(), AdNative.icon);

		// (500, 500) lies outside the icon, so no video may start.
		Touch(500, 500);
		Assert.Equal(0, Count("showVideo 14"));
		WatchIconVideo();
		Assert.Equal(1, Count("showVideo 14"));
		Assert.Equal(reward, Item(item));
		Assert.Contains(AdNative.shown, s => s.StartsWith("showAlertDialog") && s.Contains(toast));
	}

	[Fact]
	public void VideoIcon_RandomItemShowsAfterFiveSecondsAndHidingCancelsAPendingIcon()
	{
		Adunion4Unity.Instance.ShowVideoIcon(Adunion4Unity.IconType.randomItem_icon);
		Engine.Run(4.9f);
		Assert.Null(AdNative.icon);
		Engine.Run(0.2f);
		Assert.Equal("randomItem_icon", AdNative.icon);
		// The random reward adds 2 to one of item04–item06, so only their sum is checked.
		int before = Item("item04") + Item("item05") + Item("item06");
		WatchIconVideo();
		Assert.Equal(before + 2, Item("item04") + Item("item05") + Item("item06"));

		Adunion4Unity.Instance.ShowVideoIcon(Adunion4Unity.IconType.gold_icon);
		// Hiding 0.5 s into the gold icon's one-second delay must stop the icon from ever showing.
		Engine.Run(0.5f);
		Adunion4Unity.Instance.HiddenVideoIcon();
		Engine.Run(2f);
		Assert.Null(AdNative.icon);
	}

	[Fact]
	public void GunIcon_PistolAfterOneVideoThenHidden()
	{
		Adunion4Unity.Instance.ShowGunIcon(3, 1);
		// The gun icon shows at once, with no frames run.
		Assert.Equal("getGun_icon", AdNative.icon);
		WatchIconVideo();
		Assert.Equal(1, Item("WeaponInfo_19"));
		Assert.True(Adunion4Unity.Instance.hasPistol);
		Assert.Null(AdNative.icon);

		// Once the pistol is owned, asking again shows no icon.
		Adunion4Unity.Instance.ShowGunIcon(3, 1);
		Assert.Null(AdNative.icon);
	}

	[Theory]
	[InlineData(1, "sniper1Process_icon", "WeaponInfo_02", 3)]
	[InlineData(2, "sniper2Process_icon", "WeaponInfo_20", 5)]
	public void GunIcon_SniperNeedsItsCountOfVideosAndProgressSurvivesARestart(int select, string icon, string gun, int videos)
	{
		Adunion4Unity.Instance.ShowGunIcon(1, select);
		// The icon name ends with the number of videos watched, e.g. "sniper1Process_icon2" after
		// two.
		Assert.Equal(icon + "0", AdNative.icon);
		WatchIconVideo();
		WatchIconVideo();
		Assert.Equal(icon + "2", AdNative.icon);

		// Restart keeps only what was saved to the prefs file, so the "…2" icon after it shows the
		// progress was saved.
		Engine.Restart();
		Adunion4Unity.Instance.Load();
		Engine.Frame();
		Adunion4Unity.Instance.ShowGunIcon(1, select);
		Assert.Equal(icon + "2", AdNative.icon);
		// For 3 videos the loop runs none and the next video is the third. For 5 it runs two, so
		// the final video is the fifth; the gun must still be 0 just before it.
		for (int i = 2; i < videos - 1; i++)
			WatchIconVideo();
		Assert.Equal(0, Item(gun));
		WatchIconVideo();
		Assert.Equal(1, Item(gun));
		Assert.Null(AdNative.icon);

		Engine.Restart();
		Adunion4Unity.Instance.Load();
		Engine.Frame();
		Adunion4Unity.Instance.ShowGunIcon(1, select);
		Assert.Null(AdNative.icon);
	}

	[Fact]
	public void MoneyIcon_SilverForItem01GoldForItem02ElseHidden()
	{
		Adunion4Unity.Instance.ShowMoneyIcon("item01");
		Engine.Run(1.1f);
		Assert.Equal("silver_icon2", AdNative.icon);
		WatchIconVideo();
		Assert.Equal(1000, Item("item01"));

		Adunion4Unity.Instance.ShowMoneyIcon("item02");
		Engine.Run(1.1f);
		Assert.Equal("gold_icon", AdNative.icon);

		Adunion4Unity.Instance.ShowMoneyIcon("item03");
		Engine.Run(1.1f);
		Assert.Null(AdNative.icon);
	}

	[Fact]
	public void TripleReward_VideoGivesNineTimesAndATouchOutsideClosesThePopUp()
	{
		WinState win = NGUIManager.Instance.GetState<WinState>();
		// With a reward of 50, the test expects 450 added to item01 and a toast reading Buck x500.
		win.totalReward = 50;
		win.isShowDoubleReward = true;
		Adunion4Unity.Instance.ShowVideoIcon(Adunion4Unity.IconType.tribleReward_icon);
		Assert.Equal("tribleReward_icon", AdNative.icon);
		WatchIconVideo();
		Assert.False(win.isShowDoubleReward);
		Assert.Equal(450, Item("item01"));
		Assert.Contains("showAlertDialog Congratulations! Get Buck x500!!!", AdNative.shown);

		Adunion4Unity.Instance.ShowVideoIcon(Adunion4Unity.IconType.tribleReward_icon);
		// (900, 700) is outside the icon: the pop-up closes, and the video count stays at the
		// single one already watched.
		Touch(900, 700);
		Assert.Null(AdNative.icon);
		Assert.False(Video.isShowingPop);
		Assert.Equal(1, Count("showVideo 14"));
	}

	[Fact]
	public void MainScreenPopUp_PistolFirstThenBigGoldOrSilverOncePerTwoMinutes()
	{
		Adunion4Unity.Instance.ShowVideoIcon(Adunion4Unity.IconType.bigMainScreen_icon);
		Assert.Equal("bigDesertEagle_icon", AdNative.icon);
		WatchIconVideo();
		Assert.Equal(1, Item("WeaponInfo_19"));

		Adunion4Unity.Instance.ShowVideoIcon(Adunion4Unity.IconType.bigMainScreen_icon);
		Assert.Null(AdNative.icon);
		// 120 s of game time passes the two-minute gap before the next big icon.
		Engine.Run(120f);
		Adunion4Unity.Instance.ShowVideoIcon(Adunion4Unity.IconType.bigMainScreen_icon);
		Assert.Contains(AdNative.icon, new[] { "bigGold_icon", "bigSilver_icon" });
		bool gold = AdNative.icon == "bigGold_icon";
		Engine.Run(0.6f);
		WatchIconVideo();
		// Gold must give 30 of item02; silver must give 5000 of item01.
		Assert.Equal(gold ? 30 : 5000, Item(gold ? "item02" : "item01"));
	}

	[Fact]
	public void Purchase_PaidAnswerRunsTheCallbackOnceAndRemoveAdsStopsAds()
	{
		List<string> bought = new List<string>();
		AdPayCallback.Instance.SetCallback(bought.Add);
		// With answerPaid false the native answer starts with "0,", so nothing is bought.
		Adunion4Unity.Instance.Pay(3, "coins");
		Engine.Frame();
		Assert.Empty(bought);

		PayNative.answerPaid = true;
		Adunion4Unity.Instance.Pay(3, "coins");
		Engine.Frame();
		// A second paid charge for the same id must not run the callback again.
		Adunion4Unity.Instance.Pay(3, "coins");
		Engine.Frame();
		Assert.Equal(new[] { "coins" }, bought);
		Adunion4Unity.Instance.ShowFullScreenAd("1");
		Assert.Equal(1, Count("showFullAd 1"));

		// After a charge with NoAdsPayID, full-screen ads stop, so the count stays at 1.
		Adunion4Unity.Instance.Pay(AdPayCallback.NoAdsPayID, "noads");
		Engine.Frame();
		Adunion4Unity.Instance.ShowFullScreenAd("1");
		Assert.Equal(1, Count("showFullAd 1"));
	}

	[Fact]
	public void ExitAndToast_ReachTheirDialogs()
	{
		Adunion4Unity.Instance.ExitGame();
		Adunion4Unity.Instance.Toast("hello");
		Assert.Contains("showExitDialog Are you sure exit game?", AdNative.shown);
		Assert.Contains("showAlertDialog hello", AdNative.shown);
	}

	[Fact]
	public void DailyBonus_OneClaimACalendarDaySevenInAll()
	{
		List<AbsDaily.DailyState> states = Enumerable.Repeat(AbsDaily.DailyState.CanNotReceive, 7).ToList();
		Assert.True(Video.IsCanShowDailyBonus());
		Video.SetDailyReward(states);
		Assert.Equal(AbsDaily.DailyState.CanReceive, states[0]);

		Video.SetDailyBonusDayAndTime();
		Assert.Equal(1, Video.GetDailyBonusDay());
		Assert.False(Video.IsCanShowDailyBonus());
		Video.SetDailyReward(states);
		Assert.Equal(AbsDaily.DailyState.CanNotReceive, states[1]);

		// The stored time is written in the invariant culture under "datetime". A claim a day ago,
		// or a year ago, allows a new one.
		PlayerPrefs.SetString("datetime", DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
		Assert.True(Video.IsCanShowDailyBonus());
		Video.SetDailyReward(states);
		Assert.Equal(AbsDaily.DailyState.CanReceive, states[1]);
		PlayerPrefs.SetString("datetime", DateTime.Now.AddYears(-1).ToString(CultureInfo.InvariantCulture));
		Assert.True(Video.IsCanShowDailyBonus());

		// A claim made in one language still counts after the device switches to another.
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// th-TH defaults to the Thai Buddhist calendar, so a date written under it must still
			// read as today under en-US.
			CultureInfo.CurrentCulture = new CultureInfo("th-TH");
			Video.SetDailyBonusDayAndTime();
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			Assert.False(Video.IsCanShowDailyBonus());
		}
		finally { CultureInfo.CurrentCulture = culture; }

		// Seven days claimed means the bonus never shows again.
		PlayerPrefs.SetInt("Bonusday", 7);
		Assert.False(Video.IsCanShowDailyBonus());
	}

	[Fact]
	public void FirstRun_ItemsDropByFourFiveSecondsAfterTheFirstStartOnly()
	{
		// At 4.8 s after the constructor's frame nothing has dropped. By 5.1 s each of
		// item04–item06 is at -4.
		Engine.Run(4.8f);
		Assert.Equal(0, Item("item05"));
		Engine.Run(0.3f);
		Assert.Equal(new[] { -4, -4, -4 }, new[] { Item("item04"), Item("item05"), Item("item06") });

		// After a restart, another Load and 6 s leave item05 at -4, so the drop happens only on
		// the first start and its result was saved.
		Engine.Restart();
		Adunion4Unity.Instance.Load();
		Engine.Run(6f);
		Assert.Equal(-4, Item("item05"));
	}
}
