/*
 * With the mouse at the right edge, halfway up, the board stays level and gravity points straight
 * down until a click. After the click, the board turns -15 degrees about x and gravity turns with
 * it.
 */
using UnityEngine;
using Xunit;

public class TiltBoardTests : GameTest
{
	[Fact]
	public void ClickStartsMouseTiltOfBoardAndGravity()
	{
		EngineHost.LoadScene("TiltBoard");
		Transform board = GameObject.Find("Board").transform;
		Input.mousePosition = new Vector3(Screen.width, Screen.height / 2, 0);
		EngineHost.Run(0.1f);
		Assert.Equal(Vector3.zero, board.eulerAngles);
		Assert.Equal(new Vector3(0, -19.62f, 0), Physics.gravity);
		EngineHost.ClickedButton = "Click";
		EngineHost.Run(0.1f);
		Assert.Equal(new Vector3(-15, 0, 0), board.eulerAngles);
		// Gravity of 19.62 rotated 15 degrees gives 19.62·cos 15° ≈ 18.95 down and 19.62·sin 15° ≈
		// 5.08 along z.
		Assert.True((Physics.gravity - new Vector3(0, -18.95f, 5.08f)).magnitude < 0.01f);
		Assert.Empty(EngineHost.Exceptions);
	}
}
