/*
 * Invisible checkpoint marker that stores its position as LevelMain's checkpoint on any trigger
 * enter.
 */
using UnityEngine;

public class LastGoodPosition : MonoBehaviour {

	void Start () {
		gameObject.GetComponent<MeshRenderer>().enabled = false;
	}

	void OnTriggerEnter() {
		LevelMain.Instance.LastGoodPosition = transform.position;
	}
}
