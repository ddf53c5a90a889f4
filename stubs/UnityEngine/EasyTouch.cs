// Stand-in for EasyTouch's EasyJoystick (Hedgehog Team): only the members the game's scripts call.
using UnityEngine;

public class MovingJoystick {
	public Vector2 joystickAxis;
}

public class EasyJoystick : MonoBehaviour {
	public enum JoystickAnchor { LowerLeft, LowerRight }
	public bool visible = true;
	public GameObject receiverGameObject;
	public JoystickAnchor JoyAnchor;

	// Host side: the player drags the stick (axis -1..1); a hidden stick can't be touched. True if sent.
	public bool Move (Vector2 axis) {
		if (!visible || !enabled || receiverGameObject == null) return false;
		MovingJoystick move = new MovingJoystick();
		move.joystickAxis = axis;
		receiverGameObject.SendMessage("On_JoystickMove", move, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	// Host side: the player lets go of the stick.
	public bool Release () {
		if (receiverGameObject == null) return false;
		receiverGameObject.SendMessage("On_JoystickMoveEnd", SendMessageOptions.DontRequireReceiver);
		return true;
	}
}
