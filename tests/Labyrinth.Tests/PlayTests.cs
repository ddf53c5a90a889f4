/*
 * Plays a level by tilt and by joystick, checking the timer label, the ring's position, pausing by
 * a screen tap or by the pause button, and the state after continue.
 */
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	[Fact]
	public void LevelRunsWithTimerBallFollowsTiltPauseAndContinue()
	{
		StartGame();
		Gui.TriggerEvent("goSelect");
		Tap("Level_Select/Btns1/Btn_Level_1");
		RunUntil(() => Gui.state == "ingame" && Application.loadedLevelName == "level1");
		EngineHost.Run(0.1f);
		Assert.True(Shown("Level_Start/Btn_Start"));
		RunLevel();
		Transform ring = GameObject.Find("Ring").transform.parent;
		Input.acceleration = new Vector3(0.2f, -0.2f, -0.9f);
		EngineHost.Run(2.5f);
		Assert.Equal(-2, ring.position.y);
		// After 2.5 s the label shows whole seconds.
		Assert.Equal("00:02", Label("LevelTime"));
		Assert.True(Ball.velocity.x > 0 && Ball.velocity.z > 0);
		Input.PressMouseButton(0);
		EngineHost.Step();
		Assert.Equal("ingamepause", Gui.state);
		Assert.Equal(0, Time.timeScale);
		EngineHost.Run(2);
		Gui.ContinueLevel();
		EngineHost.Run(1);
		Assert.Equal(1, Time.timeScale);
		// The 2 s run while paused at time scale 0 do not add to the score, which would otherwise
		// pass 5.
		Assert.Equal(3, ScoreManager.Instance.CurrentScore);
	}

	// With the joystick a tap on the screen does not pause, the pause button does; after continue the HUD and the joystick are back.
	[Fact]
	public void JoystickSteersAndComesBackAfterContinue()
	{
		StartGame();
		Gui.joyState.value = true;
		Gui.JoyEnabled();
		Gui.TriggerEvent("goSelect");
		OpenLevel(0);
		RunLevel();
		// Move returns true only while the stick is visible, enabled and has a receiver, so the
		// second Move, after continue, shows that the joystick is back.
		Assert.True(Gui._joy1.Move(new Vector2(1, 0)));
		Input.PressMouseButton(0);
		EngineHost.Run(0.5f);
		// A stick axis of x = 1 moves the ball along z, not x.
		Assert.True(Ball.velocity.z > 0 && Ball.velocity.x == 0);
		Tap("Level_Run/Btn_Pause");
		EngineHost.Step();
		Assert.Equal(("ingamepause", 0f), (Gui.state, Time.timeScale));
		Gui.ContinueLevel();
		EngineHost.Step();
		Assert.True(Shown("Level_Run/LevelTime"));
		Assert.True(Gui._joy1.Move(new Vector2(-1, 0)));
	}
}
