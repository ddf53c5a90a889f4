/*
 * Scene-persistent loader that is created on first access. It records the level name and test mode
 * in GameManager, then loads Main either fully or additively. It also loads the environment scene
 * additively in the background and reports BackgroundLevelLoaded. When the loaded scene matches
 * the recorded level name, it reports LevelLoaded.
 */
using UnityEngine;
using System.Collections;

public class SceneManager : MonoBehaviour
{
	private static SceneManager _instance;
	private string myName = "SceneManager";
	private string guiName = "Gui";
	
	public static SceneManager Instance
	{
		get {
			if (_instance == null) {
				// Creates a new GameObject when none exists, and Awake then keeps it across scene
				// loads.
				_instance = new GameObject("SceneManager").AddComponent<SceneManager>();
			}
			return _instance;
		}
	}
	
	void Awake(){
		DontDestroyOnLoad(this.gameObject);
	}

	public void Init(){
		
	}
	
	public void LoadFromLevel(GameManager.LevelTestModes currentTestMode){
		
		// Recorded so OnLevelWasLoaded can tell the level scene apart from others.
		GameManager.LevelName = Application.loadedLevelName;
		
		GameManager.CurrentLevelTestMode = currentTestMode;
		
		switch(currentTestMode)
		{
			case GameManager.LevelTestModes.LevelTestNoGui:
				// Additive loading keeps the current level scene and adds Main alongside it.
				Application.LoadLevelAdditive ("Main");
			break;
			
			case GameManager.LevelTestModes.StartFullGame:
				// Only this mode clears LoadedFromLevel. FullGuiJumpToLevel leaves it unchanged.
				GameManager.LoadedFromLevel = false;
				Application.LoadLevel ("Main");
			break;
			
			case GameManager.LevelTestModes.FullGuiJumpToLevel:
				Application.LoadLevel ("Main");
			break;
		}
	}
	
	public void LoadFromGui(){
		GameManager.LoadedFromLevel = false;
		Application.LoadLevel ("Main");
	}
	
	public void LoadNewLevel(string tLevelScene){
		Debug.Log(""+myName+" loading "+tLevelScene);
		Application.LoadLevel (tLevelScene);
	}

	public void LoadLevelBackGround(){

		StartCoroutine(LoadASyncLevelBackground());
		
	}
	
	IEnumerator LoadASyncLevelBackground(){
			
		AsyncOperation async = Application.LoadLevelAdditiveAsync(GameManager.EnvironmentScene);
		yield return async;
		
        GameManager.Instance.OnEvent(GameManager.Events.BackgroundLevelLoaded);
	}
	
	private void OnLevelWasLoaded(){
		if(Application.loadedLevelName == GameManager.LevelName){
			GameManager.Instance.OnEvent(GameManager.Events.LevelLoaded);
		}
	}	
		
	void Start () {		
	}
	
	void Update () {
	}
	
	void FixedUpdate () {
	}	
}
