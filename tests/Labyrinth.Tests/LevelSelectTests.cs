/*
 * Checks the level select screen against saved star strings: the star sprites on each button, the
 * stars-needed label, which group of buttons is shown, and the preview of a locked level with its
 * rewarded video.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class LevelSelectTests : GameTest
{
	/// <summary>
	/// Gives one character for each star sprite under a level button, '*' if enabled and '-' if
	/// not; a button built by Scenes has three, so two stars read "**-".
	/// </summary>
	static string Stars(int level)
	{
		return string.Concat(GameObject.Find("Btn_Level_" + level).GetComponentsInChildren<UISprite>().Select(s => s.enabled ? "*" : "-"));
	}

	[Fact]
	public void LevelSelectShowsStarsGoalGroupsAndPreview()
	{
		StartGame();
		Data.OverrideStars("3x2x1x0x3x3");
		Gui.TriggerEvent("goSelect");
		// "3x2x1x0x3x3" gives levels 1 to 4 three, two, one and no stars; the first group holds 12
		// stars in all, one short of the 13 the label asks for.
		Assert.Equal("*** **- *-- ---", string.Join(" ", new[] { 1, 2, 3, 4 }.Select(Stars)));
		Assert.Equal("Collect 1 more star to open the next levels", Label("Txt_Stars_Needed"));
		Assert.Equal(UIButtonColor.State.Normal, ButtonState("Level_Select/Btns1/Btn_Level_6"));
		Gui.GroupChange(1);
		Assert.True(Shown("Level_Select/Btns2") && !Shown("Level_Select/Btns1"));
		// The second group has no stars, so its first level is disabled and 13 more stars are
		// needed.
		Assert.Equal(UIButtonColor.State.Disabled, ButtonState("Level_Select/Btns2/Btn_Level_7"));
		Assert.Equal("Collect 13 more stars to open the next levels", Label("Txt_Stars_Needed"));
		// -2 from the second group wraps round to Btns5.
		Gui.GroupChange(-2);
		Assert.True(Shown("Level_Select/Btns5"));
		Assert.Equal("", Label("Txt_Stars_Needed"));
		Tap("Level_Select/Btns5/Btn_Level_25");
		// A tap on a locked level (-1 stars) opens its preview instead of loading it, and the
		// level stays locked.
		Assert.Equal(("Level_Preview", -1), (Gui.state, Data.LevelStars[24]));
		// With only 12 stars saved, the video is hidden and the text about other stages is shown
		// in its place.
		Assert.False(Shown("Level_Preview/Btn_Rewarded_Video"));
		Assert.True(Shown("Level_Preview/Txt_OpenOtherStages"));
		Assert.Null(GameObject.Find("Level_Preview").GetComponentInChildren<UITexture>().mainTexture);
	}

	// A locked level of an open group: its preview offers the video, which opens that level when watched to the end.
	[Fact]
	public void PreviewVideoOpensThePreviewedLevel()
	{
		StartGame();
		// 24 threes give 18 stars in each of the first four groups, while level 25, the first of
		// the fifth group, stays at -1.
		Data.OverrideStars(string.Join("x", Enumerable.Repeat(3, 24)));
		Gui.TriggerEvent("goSelect");
		// -1 from the first group wraps round to the fifth.
		Gui.GroupChange(-1);
		Tap("Level_Select/Btns5/Btn_Level_25");
		Assert.True(Shown("Level_Preview/Btn_Rewarded_Video") && !Shown("Level_Preview/Txt_OpenOtherStages"));
		// A skipped video returns to the select screen and opens nothing.
		Video("Level_Preview/Btn_Rewarded_Video", ShowResult.Skipped);
		Assert.Equal(("Level_Select", -1), (Gui.state, Data.LevelStars[24]));
		Tap("Level_Select/Btns5/Btn_Level_25");
		Video("Level_Preview/Btn_Rewarded_Video");
		Assert.Empty(EngineHost.Exceptions);
		// A video watched to the end sets the level to 0 stars, which opens it.
		Assert.Equal(("Level_Select", 0), (Gui.state, Data.LevelStars[24]));
		Assert.Equal(UIButtonColor.State.Normal, ButtonState("Level_Select/Btns5/Btn_Level_25"));
		Tap("Level_Select/Btns5/Btn_Level_25");
		Assert.Equal("loading", Gui.state);
	}
}
