/*
 * Walks the menus from the title: mode select, the privacy and legal texts, and a level; then
 * Escape three times climbs from the level to select, then to title, and then quits.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void MenusShowTheirScreensAndBackKeyGoesUp()
	{
		StartGame();
		GameManager.Instance.OnEvent(GameManager.Events.GoModeSelect);
		Assert.True(Shown("Level_ModeSelect/Checkboxes/Toggle_Hard"));
		GameManager.Instance.OnEvent(GameManager.Events.GoPrivacy);
		EngineHost.Step();
		Assert.Equal(SettingsManager.Instance.PolicyText, GameObject.Find("PolicyText").GetComponent<UITextList>().lines.Single());
		GameManager.Instance.OnEvent(GameManager.Events.GoLegal);
		EngineHost.Step();
		Assert.False(Shown("Privacy_Window"));
		Assert.Equal(SettingsManager.Instance.LegalText, GameObject.Find("LegalText").GetComponent<UITextList>().lines.Single());
		Gui.TriggerEvent("goSelect");
		OpenLevel(0);
		// The third Escape comes on the title, so the state stays Title, the app quits once, and a
		// last analytics hit reports the count of watched rewards.
		foreach (string screen in new[] { "Level_Select", "Title", "Title" }) {
			Input.PressKey(KeyCode.Escape);
			EngineHost.Step();
			Assert.Equal(screen, Gui.state);
		}
		Assert.Equal(1, EngineHost.Quits);
		Assert.Equal("Behavior/Quit/RewardsWatched/0", GoogleUniversalAnalytics.Hits.Last().ToString());
		Assert.Empty(EngineHost.Exceptions);
	}
}
