/*
 * Seeds PlayerPrefs with saves, starts the game and then calls the data and GUI methods directly,
 * checking their results against worked numbers rather than tapping through screens.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the jobs rest on: saves and group opening, star borders, ad and rate counters, restart and continue branches, the no-ads SKU, gem pairs, URL parameters.
public class RuleTests : GameTest
{
	// Saves of an earlier run of this version: the stars string (filled up to 30 levels with -1) and unlimited.
	static string Stars(string head)
	{
		// Pads the string with "x-1" until it has 30 entries: "3x2" has 2 entries, so 28 more
		// follow.
		return head + string.Concat(Enumerable.Repeat("x-1", 30 - head.Split('x').Length));
	}

	static void Saved(string stars, int unlimited = 0)
	{
		PlayerPrefs.SetInt("GameVersion", 1);
		PlayerPrefs.SetInt("ReleaseVersion", 1);
		PlayerPrefs.SetString("Stars", Stars(stars));
		PlayerPrefs.SetInt("Unlimited", unlimited);
	}

	// Level 1 run and won in the given seconds.
	static void Win(int seconds)
	{
		OpenLevel(0);
		RunLevel();
		Touch("Target");
		// The score is set after the target is touched but before the win screen is awaited, so
		// the win is judged on these seconds.
		ScoreManager.Instance.CurrentScore = seconds;
		RunUntil(() => Gui.state == "Level_Win");
	}

	[Fact]
	public void ThirteenStarsInAGroupOpenTheNextGroupBelowFreeLevel()
	{
		// In groups of six, 3+3+3+3+1+0 = 13, then 3+3+3+3+0 and a -1 make 12 (the -1 counts as
		// 0), all -1 gives 0, 3+3+3+3+1+0 = 13, and the padded fifth group gives 0.
		Saved("3x3x3x3x1x0x3x3x3x3x0x-1x-1x-1x-1x-1x-1x-1x3x3x3x3x1x0");
		StartGame();
		Assert.Equal(new[] { 13, 12, 0, 13, 0 }, Data.starsInGroups);
		Assert.Equal(4, Data.topOpenGroup);
		// Only index 11 moves from -1 to 0 after start; the third group and the padded tail stay
		// at -1.
		Assert.Equal(Stars("3x3x3x3x1x0x3x3x3x3x0x0x-1x-1x-1x-1x-1x-1x3x3x3x3x1x0"), string.Join("x", Data.LevelStars));
	}

	[Fact]
	public void OpeningLevelsWritesTheStarsStringAndThePortalGetsItWithoutBonusLevels()
	{
		StartGame();
		Data.OpenNextLevel(5);
		Data.OpenNextLevel(0);
		Data.OpenNextLevel(29);
		GameManager.LevelPreviewed = 20;
		// Indexes 0 to 6 and the previewed 20 end at 0 and the rest at -1, and OpenNextLevel(29),
		// on the last level, leaves the string at 30 entries.
		Data.OpenRequestedLevel();
		int[] stars = Enumerable.Repeat(-1, 30).ToArray();
		for (int i = 0; i < 7; i++) {
			stars[i] = 0;
		}
		stars[20] = 0;
		Assert.Equal(string.Join("x", stars), PlayerPrefs.GetString("Stars"));
		// GetStarsString gives the first 28 entries followed by "x0x", leaving out levels 29 and
		// 30.
		Assert.Equal(string.Join("x", stars.Take(28)) + "x0x", Data.GetStarsString());
	}

	/// <summary>
	/// Rows give seconds, saved stars, unlimited, stars and coins: 38 s earns 3 stars, 68 s earns 2
	/// and 69 s earns 1; coins are 5 unless this win is the first three-star one, which gives 6,
	/// and unlimited shows 999.
	/// </summary>
	[Theory]
	[InlineData(38, 0, 0, 3, 6)]
	[InlineData(38, 3, 0, 3, 5)]
	[InlineData(38, 0, 1, 3, 999)]
	[InlineData(68, 0, 0, 2, 5)]
	[InlineData(69, 2, 0, 1, 5)]
	public void WinTimeAgainstStarBordersGivesStarsAndAFirstThreeStarCoin(int seconds, int saved, int unlimited, int stars, int coins)
	{
		Saved(saved + "x0x0x0x0x0", unlimited);
		StartGame();
		Win(seconds);
		Assert.Equal(stars, ScoreManager.Instance.LevelStatus);
		Assert.Equal(coins, ScoreManager.Instance.Coins);
		// Golds is shown only for a three-star win on a level not saved with three.
		Assert.Equal(stars == 3 && saved != 3, Shown("Level_Win/Golds"));
		// Saved stars never drop: a 1-star win over a saved 2 keeps 2.
		Assert.Equal(System.Math.Max(saved, stars), Data.LevelStars[0]);
		Assert.Equal(seconds, Data.LevelScores[0]);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void InterstitialOnTurnZeroAndEveryThirdNeverWithoutAds()
	{
		StartGame();
		Data.ShowNextAds = 0;
		// Four calls starting from 0 show on the first and fourth and leave ShowNextAds at 4; with
		// ShowAds 0 the fifth call shows nothing and the counter stays at 4.
		Assert.Equal(new[] { true, false, false, true }, Enumerable.Range(0, 4).Select(i => Gui.CheckShowInterStitial()).ToArray());
		Data.ShowAds = 0;
		Assert.False(Gui.CheckShowInterStitial());
		Assert.Equal(4, Data.ShowNextAds);
	}

	[Fact]
	public void RatePopUpOnFirstAndEveryTenthWinUntilRated()
	{
		StartGame();
		Data.RateState = 1;
		Win(50);
		Assert.True(Shown("PopUp"));
		Gui.OpenRate();
		Assert.False(Shown("PopUp"));
		// Rating stores 99 under Rate.
		Assert.Equal(99, PlayerPrefs.GetInt("Rate"));
		Assert.Contains("market://details?id=de.raltenex.labyrinthone", EngineHost.OpenedURLs);
		// Each Level_Win raises RateState by one; the pop-up shows for starting states 10 and 90,
		// but not for 99, 100, 0 or 2.
		int[] states = { 99, 100, 10, 90, 0, 2 };
		bool[] opens = { false, false, true, true, false, false };
		for (int i = 0; i < states.Length; i++) {
			Data.RateState = states[i];
			Gui.TriggerEvent("goSelect");
			Gui.TriggerEvent("Level_Win");
			Assert.Equal(opens[i], Shown("PopUp"));
			Assert.Equal(states[i] + 1, Data.RateState);
		}
	}

	[Theory]
	[InlineData("0x0x0x0x0x0", 0, 6, false)]
	[InlineData("0x-1x0x0x0x0", 0, 1, false)]
	[InlineData("0x0x0x0x0x0", 0, 1, true)]
	[InlineData("0x0x0x0x0x0", 1, 6, true)]
	public void ContinueNextLevelOpensItOnlyIfOpenedOrUnlimited(string stars, int unlimited, int level, bool opens)
	{
		Saved(stars, unlimited);
		StartGame();
		Gui.ContinueNextLevel(level);
		if (opens) {
			RunUntil(() => Gui.state == "ingame");
			Assert.Equal(level, GameManager.CurrentLevel);
		} else {
			Assert.Equal("Level_Select", Gui.state);
			Assert.Equal(level, GameManager.LevelPreviewed);
			// level / 6 + 1 names the level's group: level 6 lies in Btns2 and level 1 in Btns1.
			Assert.True(Shown("Level_Select/Btns" + (level / 6 + 1)));
		}
	}

	// The restart choices shown.
	static string Restart(int coins)
	{
		// Sets the coins, opens the restart menu and lists which of the four choices are shown,
		// always in the same order.
		ScoreManager.Instance.Coins = coins;
		Gui.OpenRestart();
		return string.Join(",", new[] { "Btn_From_CheckPoint", "Btn_From_Start", "MoreCoins", "WatchMovie" }.Where(n => Shown("RestartMethod/" + n)));
	}

	// A checkpoint and coins in one run, none in the next: each menu shows only its own choices.
	[Fact]
	public void RestartOffersTheCheckpointForCoinsElseAVideo()
	{
		StartGame();
		OpenLevel(0);
		RunLevel();
		Touch("CheckPoint");
		Touch("Bottom");
		// With a checkpoint touched, 0 coins offer only the start and the video, 3 coins add the
		// checkpoint and more coins, and 51 coins drop more coins; after a restart there is no
		// checkpoint, so 0 coins offer the start, more coins and the video.
		string seen = Restart(0) + " | " + Restart(3);
		// With 3 coins the checkpoint button is enabled as well as shown.
		Assert.True(GameObject.Find("Btn_From_CheckPoint").GetComponent<UIButton>().isEnabled);
		seen += " | " + Restart(51);
		Gui.TriggerEvent("RestartLevel");
		RunUntil(() => Gui.state == "ingame");
		EngineHost.Run(0.1f);
		RunLevel();
		Touch("Bottom");
		seen += " | " + Restart(0);
		Assert.Equal("Btn_From_Start,WatchMovie | Btn_From_CheckPoint,Btn_From_Start,MoreCoins | Btn_From_CheckPoint,Btn_From_Start"
			+ " | Btn_From_Start,MoreCoins,WatchMovie", seen);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void NoAdsSkuSellsOnlyUnlimitedAndShowsNoBanner(bool noAds)
	{
		if (noAds) {
			// On a platform other than Android, HasAds is false, which makes this the no-ads SKU.
			Application.platform = RuntimePlatform.IPhonePlayer;
		}
		StartGame();
		Assert.Equal(noAds, Shown("Title/Btn_Buy_Now/Txt_free"));
		Gui.TriggerEvent("goSelect");
		Assert.Equal(!noAds, AndroidAdMobController.Instance.Banners.Any(b => b.IsVisible));
		Gui.TriggerEvent("OpenStore");
		// The coin packs and the rewarded video appear only with ads, while the unlimited button
		// shows either way and carries its free text only without ads.
		foreach (string b in new[] { "Btn_Buy_Coins_1", "Btn_Buy_Coins_2", "Btn_Rewarded_Video" }) {
			Assert.Equal(!noAds, Shown("Store/" + b));
		}
		Assert.True(Shown("Store/Btn_Buy_Unlimited"));
		Assert.Equal(noAds, Shown("Store/Btn_Buy_Unlimited/Txt_free"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void GemPairsRevertWrongAndRepeatedHitsAndUnlockWhenAllFound()
	{
		StartGame();
		OpenLevel(0);
		RunLevel();
		DiamondRoot root = GameObject.Find("DiamondRoot").GetComponent<DiamondRoot>();
		// Sorted by colorID, the hits treat g[0] with g[1] and g[2] with g[3] as pairs.
		Diamond[] g = root._diamonds.OrderBy(d => d.colorID).ToArray();
		System.Func<Diamond, bool> lit = d => d.GetComponentInChildren<Renderer>().material.color == d._activeColor;
		System.Action<Diamond> hit = d => root.Hit(d.colorID, d);
		hit(g[0]);
		// A wrong second gem turns the first one off again.
		hit(g[2]);
		Assert.False(lit(g[0]));
		hit(g[3]);
		Assert.True(lit(g[2]) && lit(g[3]));
		Assert.Contains(EngineHost.Sounds, s => s.clip == "harp");
		hit(g[0]);
		// A gem hit twice does not make a pair: it ends unlit, and the root stays locked with no
		// unlock sound.
		hit(g[0]);
		Assert.False(lit(g[0]));
		Assert.True(root._coll.enabled && !root._tweenScale.enabled);
		Assert.DoesNotContain(EngineHost.Sounds, s => s.clip == "unlock");
		hit(g[0]);
		// Once the last pair is found the root opens: its collider goes off, its scale tween goes
		// on and the unlock sound plays.
		hit(g[1]);
		Assert.False(root._coll.enabled);
		Assert.True(root._tweenScale.enabled);
		Assert.Contains(EngineHost.Sounds, s => s.clip == "unlock");
	}

	[Fact]
	public void UrlParametersAreUnescapedAndAKeyAloneHasAnEmptyValue()
	{
		EngineHost.LoadScene("Loading");
		// The query string has a leading '?', a percent-escaped space and a key with no '='.
		GameObject.Find("ExternalInfo").SendMessage("SetRequestParameters", "?a=1&b=x%20y&c");
		Assert.Equal("1", ExternalInfo.GetValue("a"));
		Assert.Equal("x y", ExternalInfo.GetValue("b"));
		Assert.Equal(string.Empty, ExternalInfo.GetValue("c"));
		// The leading '?' is not part of the first key, so "?a" is not found.
		Assert.False(ExternalInfo.HasKey("?a"));
	}
}
