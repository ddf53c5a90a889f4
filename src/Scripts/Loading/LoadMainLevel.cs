/*
 * Loading-screen script that downloads a remote text naming the interstitial network and stores it
 * in the settings manager if the request succeeds. It then waits three seconds and loads the Main
 * scene.
 */
using UnityEngine;
using System.Collections;

public class LoadMainLevel : MonoBehaviour
{

	bool _locked = false;
	private SettingsManager _settingsManager;
	
	void Start(){
		_settingsManager = SettingsManager.Instance;
		StartCoroutine(GetInterstitialNetwork());
	}
	
	IEnumerator GetInterstitialNetwork()
	{
		string url = "http://www.gamestudio.example/services/mobile/labyrinthone_interstitials.txt";

		WWW Request = new WWW(url);
		yield return Request;

		string t_provider = Request.text;

		if (Request.error != null)
		{
			Debug.Log("Request "+ Request.error);				
		}
		else
		{
			_settingsManager.InterstitialNetwork = t_provider;
			Debug.Log("GetInterstitialNetwork "+t_provider);
		}
		
		// Started after both branches, so a failed request still moves on to the Main scene.
		StartCoroutine(go());
	}

	IEnumerator go()
	{
		yield return new WaitForSeconds(3f);
		
		Continue();
	}
	
	private void Continue(){
		Application.LoadLevel("Main");
	}		
}
