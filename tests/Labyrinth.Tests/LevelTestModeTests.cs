/*
 * Loads a level scene with no Main before it, once for each test mode, and checks the screen, the
 * current level and whether a ball exists.
 */
using UnityEngine;
using Xunit;

public class LevelTestModeTests : GameTest
{
	[Theory]
	[InlineData(GameManager.LevelTestModes.LevelTestNoGui, "ingame", 2)]
	[InlineData(GameManager.LevelTestModes.StartFullGame, "Title", -1)]
	[InlineData(GameManager.LevelTestModes.FullGuiJumpToLevel, "ingame", 2)]
	public void LevelSceneStartedAloneBringsMainIn(GameManager.LevelTestModes mode, string state, int level)
	{
		// BuildLevel reads this value when the scene is built, so it must be set before LoadScene.
		Scenes.LevelTestMode = mode;
		EngineHost.LoadScene("level3");
		EngineHost.Run(1.5f);
		Assert.Empty(EngineHost.Exceptions);
		Assert.Equal(state, Gui.state);
		Assert.Equal(level, GameManager.CurrentLevel);
		Assert.Equal(state == "ingame", (bool)GameObject.Find("kugel")?.GetComponent<Rigidbody>());
		Assert.Equal(state == "Title", Shown("Title/Btn_Play"));
	}
}
