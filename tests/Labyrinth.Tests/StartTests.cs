using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void LoadingWaitsThenMainShowsTitleWithFirstRunSaves()
	{
		EngineHost.LoadScene("Loading");
		// After 2.5 s the game must still be on Loading; Main must follow within 2 s more.
		EngineHost.Run(2.5f);
		Assert.Equal("Loading", Application.loadedLevelName);
		RunUntil(() => Gui && Gui.state == "Title", 2);
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.Equal(5, ScoreManager.Instance.Coins);
		Assert.Equal("0x0x0x0x0x0x-1", PlayerPrefs.GetString("Stars").Substring(0, 14));
		Assert.Equal(1, PlayerPrefs.GetInt("PlayCounter"));
		Assert.True(Shown("Title/Btn_Play"));
		Assert.Empty(EngineHost.Exceptions);
		// The back key on the title quits, which writes the saves; the next start counts one more play.
		for (int start = 2; start <= 3; start++) {
			Input.PressKey(KeyCode.Escape);
			// One frame lets the quit write the saves before the host is reset.
			EngineHost.Step();
			// The same saves folder is reused, so PlayCounter carries over between starts.
			EngineHost.Reset(saves);
			Scenes.Register();
			StartGame();
			Assert.Equal(start, PlayerPrefs.GetInt("PlayCounter"));
		}
	}
}
