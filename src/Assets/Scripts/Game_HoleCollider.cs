/*
 * Reports a hole hit when entered, then enables the linked collider and hands it to LevelMain,
 * which disables it again on the next preparation.
 */
using UnityEngine;

public class Game_HoleCollider : MonoBehaviour
{
	public Collider _myRB;
	
	void Start() {
		if(_myRB != null) {
			_myRB.enabled = false;
		}
	}
	
	void OnTriggerEnter(Collider collider) {
		GameManager.Instance.OnEvent(GameManager.Events.HoleHit);
		if(_myRB != null) {
			_myRB.enabled = true;
			LevelMain.Instance.ResetCollider = _myRB;
		}
	}
}
