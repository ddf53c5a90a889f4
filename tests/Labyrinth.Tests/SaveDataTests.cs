/*
 * Tests how the game migrates saves left by earlier versions. Start resets the engine host onto a
 * saves folder named by version plus stars, seeds the GameVersion, ReleaseVersion, Stars and Coins
 * prefs, and then starts the game. Behavior keeps the action and label of each analytics hit in
 * the Behavior category. Win plays level 0 to the win screen after waiting the given seconds.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveDataTests : GameTest
{
	// A start on the saves an earlier version of the game left.
	void Start(int version, bool released, string stars)
	{
		EngineHost.Reset(Path.Combine(saves, version + stars));
		Scenes.Register();
		PlayerPrefs.SetInt("GameVersion", version);
		if (released) {
			PlayerPrefs.SetInt("ReleaseVersion", 1);
		}
		PlayerPrefs.SetString("Stars", stars);
		PlayerPrefs.SetInt("Coins", 40);
		StartGame();
	}

	static string[] Behavior()
	{
		return GoogleUniversalAnalytics.Hits.Where(h => h.category == "Behavior").Select(h => h.action + h.label).ToArray();
	}

	static void Win(float seconds)
	{
		OpenLevel(0);
		RunLevel();
		EngineHost.Run(seconds);
		Touch("Target");
		RunUntil(() => Gui.state == "Level_Win");
	}

	[Fact]
	public void NewVersionWipesReleaseUpdateOpensLevelsPlaysAreRecorded()
	{
		// A released version-0 save is replaced: coins fall back to 5, GameVersion becomes 1, and
		// Stars restarts with a group of zeros.
		Start(0, true, "3x3x3x3x3x3");
		Assert.Equal((5, 1), (ScoreManager.Instance.Coins, PlayerPrefs.GetInt("GameVersion")));
		Assert.StartsWith("0x0x0x0x0x0x-1x", PlayerPrefs.GetString("Stars"));
		// An unreleased version-1 save keeps its 40 coins, and the first 25 level stars read as 2,
		// followed by -1.
		Start(1, false, "3x3x3x3x3x3");
		Assert.Equal(40, ScoreManager.Instance.Coins);
		Assert.Equal(Enumerable.Repeat(2, 25).Append(-1), Data.LevelStars[..26]);
		// At 29 seconds only StartUp has been logged; 32 seconds more (61 in all) add half_Minute
		// and Minute.
		EngineHost.Run(29);
		Assert.Equal(new[] { "StartUp" }, Behavior());
		EngineHost.Run(32);
		Assert.Equal(new[] { "StartUp", "half_Minute", "Minute" }, Behavior());
		Win(3);
		int best = Data.LevelScores[0];
		// A slower second win of level 0 leaves the best score unchanged.
		Win(6);
		Assert.Equal(best, Data.LevelScores[0]);
		Assert.StartsWith("2x0x", PlayerPrefs.GetString("AllPlayedLevel"));
		// After the three timer hits, only one LevelFirstPlay0 is logged across both plays.
		Assert.Equal("LevelFirstPlay0", Behavior()[3..].Single());
	}

	// Saves with fewer levels than the game has: a new group comes first and the old stars move up by a group.
	[Fact]
	public void ShorterStarsStringShiftsByOneGroup()
	{
		string old = "3x3x3x3x3x3x2x2x2x2x2x2x1x1x1x1x1x1";
		Start(1, true, old);
		Assert.Equal("0x0x0x0x0x0x" + old + "x-1x-1x-1x-1x-1x-1", PlayerPrefs.GetString("Stars"));
	}
}
