/*
 * Turns the first trigger contact into one BoltHit event for GameManager, and stays silent until
 * Reset re-arms it.
 */
using UnityEngine;

public class BoltRoot : MonoBehaviour
{
	private bool _hit = false;

	void OnTriggerEnter(Collider collider) {
		if(!_hit) {
			_hit = true;
			GameManager.Instance.OnEvent(GameManager.Events.BoltHit);
		}
	}

	public void Reset() {
		_hit = false;
	}
}
