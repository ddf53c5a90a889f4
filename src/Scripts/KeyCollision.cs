/*
 * A key pickup: its first trigger enter plays the scale tween and adds a key to the registered
 * lock, and Reset rearms it.
 */
using UnityEngine;

public class KeyCollision : MonoBehaviour {
	private Lock _myLock;
	private TweenScale _tween;
	private bool active = true;
	void Awake() {
		_tween = GetComponent<TweenScale>();
	}
	
	void OnTriggerEnter(Collider collider) {
		if(active) {
			active = false;
			_tween.enabled = true;
			// RegisterLock must have been called before this point, or _myLock is null.
			_myLock.IncreaseKeys();
		}
	}
	
	public void Reset() {
		active = true;
		_tween.ResetToBeginning();
		_tween.enabled = false;
	}
	
	public void RegisterLock(Lock aLock) {
		_myLock = aLock;
	}
}
