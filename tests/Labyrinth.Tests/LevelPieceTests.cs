/*
 * Opens the second level, which has keys, gems and bolts, and plays its pieces in one run: two
 * keys open the lock, four gems open their root, ice holds the ball's velocity under a new tilt,
 * and a teleport places a marker.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelPieceTests : GameTest
{
	[Fact]
	public void KeysGemsIceTeleportAndGlowInDarkLevel()
	{
		StartGame();
		OpenLevel(1);
		RunLevel();
		Touch("Key1");
		Assert.True(GameObject.Find("Lock").GetComponent<Collider>().enabled);
		Touch("Key2");
		Assert.False(GameObject.Find("Lock").GetComponent<Collider>().enabled);
		Assert.Equal("keypick unlock", string.Join(" ", EngineHost.Sounds.Select(s => s.clip)));
		// Sorting by colorID gives a fixed order, so the later check compares gems[1] and gems[2]
		// as neighbours in colour order rather than in child order.
		Diamond[] gems = GameObject.Find("DiamondRoot").GetComponentsInChildren<Diamond>().OrderBy(d => d.colorID).ToArray();
		foreach (Diamond gem in gems) {
			gem.SendMessage("OnCollisionEnter", new Collision { collider = Ball.GetComponent<Collider>() });
		}
		Assert.False(GameObject.Find("DiamondRoot").GetComponent<Collider>().enabled);
		Assert.All(gems, g => Assert.Equal(SettingsManager.Instance.colors[g.colorID], g.GetComponentInChildren<Renderer>().material.color));
		Assert.NotEqual(gems[1].colorID, gems[2].colorID);
		Input.acceleration = new Vector3(0.4f, -0.3f, -0.8f);
		EngineHost.Run(0.3f);
		Touch("Ice");
		EngineHost.Step();
		Vector3 sliding = Ball.velocity;
		// This tilt mirrors the first one in x and y, yet after the touch on Ice the velocity must
		// stay exactly what it was.
		Input.acceleration = new Vector3(-0.4f, 0.3f, -0.8f);
		EngineHost.Run(0.3f);
		Assert.Equal(sliding, Ball.velocity);
		LevelMain.Instance.Teleport(GameObject.Find("Teleport").transform);
		EngineHost.Step();
		// The marker takes the teleport's x and z (6, 2), but y is 1.4 rather than the teleport's
		// 0.5.
		Assert.Equal(new Vector3(6, 1.4f, 2), GameObject.Find("circle(Clone)").transform.position);
		Assert.Empty(EngineHost.Exceptions);
	}
}
