/*
 * Waits seven seconds after start, then loads the Main scene.
 */
using UnityEngine;
using System.Collections;

public class LoadMainLevelAndroid : MonoBehaviour
{

bool _locked = false;
	
	void Start(){
		StartCoroutine(go());
	}
	
	IEnumerator go()
	{
		yield return new WaitForSeconds(7f);
		
		Application.LoadLevel("Main");
	}	
}
