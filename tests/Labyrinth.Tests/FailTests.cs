using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class FailTests : GameTest
{
	[Fact]
	public void FallsFailRestartAndCheckpointCostsCoinThenVideo()
	{
		StartGame();
		OpenLevel(0);
		RunLevel();
		Touch("CheckPoint");
		Touch("Hole");
		Assert.False(GameObject.Find("Ground").GetComponent<Collider>().enabled);
		Assert.True(GameObject.Find("HoleReset").GetComponent<Collider>().enabled);
		Assert.Equal(-18, Physics.gravity.y);
		Touch("Bottom");
		Assert.Equal("ingameFail", Gui.state);
		Gui.RestartLevel();
		RunUntil(() => Gui.state == "ingame");
		EngineHost.Step();
		Assert.Equal(Vector3.zero, LevelMain.Instance.LastGoodPosition);
		RunLevel();
		Touch("CheckPoint");
		Touch("BoltRoot");
		// The bolt fails the level between 1.75 s and 1.85 s after the touch: still Level_Run
		// after 1.75 s, ingameFail 0.1 s later.
		EngineHost.Run(1.75f);
		Assert.Equal("Level_Run", Gui.state);
		EngineHost.Run(0.1f);
		Assert.Equal("ingameFail", Gui.state);
		Assert.Contains(EngineHost.Sounds, s => s.clip == "boltBrizzle" && s.volume == 1.5f);
		// Play starts with 5 coins and each restart from the checkpoint costs one: 4, 3, 2, 1, 0.
		// With none left only the video restarts from the checkpoint.
		for (int coins = 4; coins >= 0; coins--) {
			Gui.OpenRestart();
			Assert.True(Shown("RestartMethod/Btn_From_CheckPoint"));
			GameManager.Instance.OnEvent(GameManager.Events.LevelRunFromCheckpoint);
			Assert.Equal(new Vector3(4, 0.5f, 4), Ball.position);
			Assert.Equal(coins, PlayerPrefs.GetInt("Coins"));
			Touch("Bottom");
		}
		Gui.OpenRestart();
		Assert.False(Shown("RestartMethod/Btn_From_CheckPoint"));
		// A skipped video keeps the fail screen. Only a finished one resumes the run at the
		// checkpoint.
		Video("RestartMethod/WatchMovie", ShowResult.Skipped);
		Assert.Equal("ingameFail", Gui.state);
		Video("RestartMethod/WatchMovie");
		Assert.Equal("Level_Run", Gui.state);
		Assert.Equal(new Vector3(4, 0.5f, 4), Ball.position);
		Assert.Equal(0, ScoreManager.Instance.Coins);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The fail and pause screens share Level_Restart: each hides the other's buttons, whichever came first.
	[Fact]
	public void FailAndPauseScreensHideEachOthersButtons()
	{
		StartGame();
		OpenLevel(0);
		RunLevel();
		// Without the joystick a press on the screen pauses.
		Input.PressMouseButton(0);
		EngineHost.Step();
		Gui.ContinueLevel();
		Touch("Bottom");
		// First the fail screen right after a pause must hide the pause button, then the pause
		// screen right after a fail must hide continue and restart.
		string shown = Shown("Level_Restart/Btn_Pause") + " ";
		Gui.RestartLevel();
		RunUntil(() => Gui.state == "ingame");
		EngineHost.Step();
		RunLevel();
		Input.PressMouseButton(0);
		EngineHost.Step();
		shown += Shown("Level_Restart/Btn_Continue") || Shown("Level_Restart/Btn_Restart");
		Assert.Equal("False False", shown);
	}
}
