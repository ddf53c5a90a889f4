/*
 * Sets easy difficulty, the right-hand joystick, mute and the analytics opt-out, checks their
 * effect in a level, and then resets the engine on the same save folder to check that difficulty
 * and the opt-out were kept.
 */
using UnityEngine;
using Xunit;

public class OptionsTests : GameTest
{
	[Fact]
	public void OptionsSetBallPhysicsJoystickMuteAndAnalyticsOptOut()
	{
		StartGame();
		Gui.SetDifficulty(0);
		Gui.joyLeftState.value = false;
		Gui.JoyLeft();
		Gui.audioState.value = true;
		Gui.AudioMute();
		Gui._analytics.value = false;
		Gui.toggleAnalytics();
		Gui.TriggerEvent("goSelect");
		OpenLevel(0);
		// Easy difficulty gives the ball a dynamic friction of 0.5.
		Assert.Equal(0.5f, Ball.GetComponent<Collider>().material.dynamicFriction);
		Input.acceleration = new Vector3(0, -0.1f, -0.9f);
		RunLevel();
		RunUntil(() => Ball.velocity.x > 0, 1);
		Assert.Equal(0.4f, Ball.velocity.x, 4);
		Touch("Target");
		EngineHost.Step();
		Assert.Equal(EasyJoystick.JoystickAnchor.LowerRight, Gui._joy1.JoyAnchor);
		Assert.Empty(EngineHost.Sounds);
		Assert.Empty(GoogleUniversalAnalytics.Hits);

		// This reuses the same saves path, so only what the game wrote to disk carries over.
		EngineHost.Reset(saves);
		Scenes.Register();
		StartGame();
		EngineHost.Run(5);
		Assert.True(Gui._difficulty[0].value);
		Assert.Equal(0, GameManager.Instance.Difficulty);
		Assert.Empty(GoogleUniversalAnalytics.Hits);
	}
}
