/*
 * Plays level 0 with mute switched on around the BoltRoot touch and off before the target, and
 * expects exactly three clips, each at its own volume.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests : GameTest
{
	static string Played()
	{
		return string.Join(" ", EngineHost.Sounds.Select(s => s.clip + "@" + s.volume));
	}

	[Fact]
	public void EffectsPlayAtTheirVolumeUnlessMuted()
	{
		StartGame();
		OpenLevel(0);
		RunLevel();
		Touch("Key1");
		Touch("Key2");
		Gui.audioState.value = true;
		Gui.AudioMute();
		Touch("BoltRoot");
		Gui.audioState.value = false;
		Gui.AudioMute();
		Touch("Target");
		Assert.Equal("keypick@0.5 unlock@0.8 winResult@1", Played());
	}
}
