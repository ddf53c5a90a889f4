/*
 * Turns LevelMain's ice mode on when something enters this trigger and off when it leaves.
 */
using UnityEngine;

public class IceCollision : MonoBehaviour {
	private Collider _coll;
	public Transform mount;
	public bool couldTrigger = true;
	
	// Use this for initialization
	void Start () {
		_coll = GetComponentInChildren<Collider>();
	}
	
	private void OnTriggerEnter(Collider col) {
		// couldTrigger blocks repeated enters until an exit rearms it.
		if(couldTrigger) {
			couldTrigger = false;
			LevelMain.Instance.OnIce(true);
		}
	}
	
	private void OnTriggerExit(Collider col) {
		couldTrigger = true;
		LevelMain.Instance.OnIce(false);
	}
	
	private void FixedUpdate () {
	}
}
