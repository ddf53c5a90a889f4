/*
 * Tests the win flow. The first test seeds saves for level 5 and checks the timing, text, stars,
 * coins and saved scores of the win screen, then continues to the next level. The second test wins
 * levels 0 and 29 with the admob network set and checks that only the second win shows an
 * interstitial.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WinTests : GameTest
{
	[Fact]
	public void TargetShowsWinAfterFourSecondsSavesAndOpensNextGroup()
	{
		PlayerPrefs.SetInt("GameVersion", 1);
		PlayerPrefs.SetInt("ReleaseVersion", 1);
		PlayerPrefs.SetInt("Rate", 1);
		// Levels 0 to 3 have 3 stars, levels 4 and 5 have 0, and the remaining 24 levels are
		// locked (-1).
		PlayerPrefs.SetString("Stars", "3x3x3x3x0x0" + string.Concat(Enumerable.Repeat("x-1", 24)));
		StartGame();
		OpenLevel(5);
		RunLevel();
		EngineHost.Run(10);
		Touch("Target");
		// The win screen comes 4 seconds after the target: at 3.9 seconds the level is still
		// running.
		EngineHost.Run(3.9f);
		Assert.Equal("Level_Run", Gui.state);
		RunUntil(() => Gui.state == "Level_Win", 0.2f);
		Assert.Equal("Well done! Your time: 00:09", Label("Txt_Win"));
		Assert.Equal(3, Gui.transform.Find("Level_Win").Find("Starholder").GetComponentsInChildren<UISprite>().Count(s => s.enabled));
		Assert.True(Shown("Level_Win/Golds") && Shown("PopUp"));
		// The first-run 5 coins grow by one.
		Assert.Equal(6, PlayerPrefs.GetInt("Coins"));
		Assert.StartsWith("0x0x0x0x0x9x", PlayerPrefs.GetString("Scores"));
		// Level 5 now has 3 stars, and the next group of six opens at 0.
		Assert.StartsWith("3x3x3x3x0x3x0x0x0x0x0x0x-1", PlayerPrefs.GetString("Stars"));
		Tap("Level_Win/Btn_Continue");
		RunUntil(() => Application.loadedLevelName == "level7");
		Assert.Empty(EngineHost.Exceptions);
	}

	// A second win shows an interstitial (admob, as the web names it); the last level offers no next level.
	[Fact]
	public void SecondWinShowsInterstitialAndLastLevelHasNoContinue()
	{
		EngineHost.LoadScene("Loading");
		SettingsManager.Instance.InterstitialNetwork = "admob";
		RunUntil(() => Gui && Gui.state == "Title");
		string shown = "";
		foreach (int level in new[] { 0, 29 }) {
			OpenLevel(level);
			RunLevel();
			Touch("Target");
			RunUntil(() => Gui.state == "Level_Win");
			// Appends the interstitial count after each win: 0 after the first and 1 after the
			// second.
			shown += AndroidAdMobController.Instance.InterstitialsShown;
		}
		Assert.Equal("01", shown);
		// After level 29 there is no Continue button.
		Assert.False(Shown("Level_Win/Btn_Continue"));
	}
}
