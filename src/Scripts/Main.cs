/*
 * Scene-persistent bootstrap component. On Awake it picks the save-key suffix, stops the screen
 * from sleeping, sets frame and physics rates, starts the managers in a fixed order and applies an
 * external stars override. Coroutines download store links and a promoted-game link and image,
 * which are then exposed through read-only properties. Other public methods open web links or call
 * an Android class. Pause handling freezes game time while the app is in the background.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Main : MonoBehaviour
{
	private int _bonusCount = 2;
	/// <summary>
	/// Appended to the GameVersion PlayerPrefs key, so the underground build keeps its own saved
	/// version.
	/// </summary>
	public static string PrefSuffix = string.Empty;
	
	
	public bool Outside = false;	
	private string _debugParam = "wait";	
	
	private string _newGamesPath = "none";
	private string _newGamesImagePath = "none";
	
	public SoundManager _soundManager;
			
	[HideInInspector]public GameData gameData;
	[HideInInspector]public GameManager gameManager;
	[HideInInspector]public GUIRoot guiRoot;
	[HideInInspector]public ScoreManager scoreManager;
	[HideInInspector]public SettingsManager settingsManager;
	[HideInInspector]public SceneManager sceneManager;
	
	private bool timePausedStore;
	
	private Dictionary<string, string> _storeLinks;
	private Texture2D _newGamesTexture;
	
	public bool slowDevice;
	
	public int BonusCount {
		get {
			return _bonusCount;
		}
	}
	
	[HideInInspector]
	public Dictionary<string, string> StoreLinks
	{
		get {
			return _storeLinks;
		}
	}

	[HideInInspector]
	public string NewGamesPath 
	{
		get {
			return _newGamesPath;
		}
	}		
	
	[HideInInspector]
	public string NewGamesImagePath 
	{
		get {
			return _newGamesImagePath;
		}
	}

	public Texture2D NewGamesTexture{
	
		get {
			return _newGamesTexture;
		}
	}	
	
	
	private static Main _instance;
	/// <summary>
	/// Found with FindObjectOfType on first use and cached. It stays null if no Main is loaded.
	/// </summary>
	public static Main Instance
	{
		get {
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(Main)) as Main;
			}
			return _instance;
		}
	}
	
	private void Awake(){
		Debug.Log("Main Awake ");
			
		if(SKUHelper.IsUnderground()){
			PrefSuffix = "_underground";
		}
		
		DontDestroyOnLoad(this);
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	
		guiRoot = GUIRoot.Instance;
			
		Framerates();		
		Time.fixedDeltaTime = 0.02f;
		
		StartPersistenObjects();
		
		if(!ExternalInfo.HomeSite()){
			Outside = true;
		}

		if(ExternalInfo.HasKey("stars")){
			_debugParam = ExternalInfo.GetValue("stars");
			GameData.Instance.OverrideStars(_debugParam);
		}
	}
	
	private bool SetQualitySettings(){
		return false;
	}
	
	private void Framerates(){
		Application.targetFrameRate = 60;
	}
	
	void Update () {
	}
	
	/// <summary>
	/// Order matters. settingsManager.Init runs before CompareVersions, which reads
	/// settingsManager.version. A version change deletes saved keys before gameData.Init runs.
	/// guiRoot.Init comes before gameManager.Init. The downloads are only started here, so their
	/// values keep their defaults until the requests finish.
	/// </summary>
	private void StartPersistenObjects(){
	 	StartCoroutine(LoadNewGamesLink());
		StartCoroutine(LoadStorePaths());
		
		settingsManager = SettingsManager.Instance;
		
		if(SKUHelper.HasAds()){
			GameBillingManager.init();
		}
		
		settingsManager.Init();
				
		bool _overRideSave = CompareVersions();
		
		gameData = GameData.Instance;
		if(_overRideSave){
			gameData.DeleteKeys();	
		}
		gameData.Init();
				
		_soundManager.Init();
		
		sceneManager = SceneManager.Instance;			
		sceneManager.Init();
		
		scoreManager = ScoreManager.Instance;
		scoreManager.Init();
		
		gameManager = GameManager.Instance;
				
		guiRoot.Init();
		
		gameManager.Init();
	}
	
	/// <summary>
	/// Returns true on first run or when the stored version differs, and writes the current version
	/// in both cases. For example, stored 3 with current 4 writes 4 and returns true, which deletes
	/// the save keys.
	/// </summary>
	private bool CompareVersions(){
		if( !PlayerPrefs.HasKey("GameVersion"+PrefSuffix)){
			PlayerPrefs.SetInt("GameVersion"+PrefSuffix, settingsManager.version);
			return true;
		}else{
			int t_version = PlayerPrefs.GetInt("GameVersion"+PrefSuffix);
			
			if(t_version != settingsManager.version){
				PlayerPrefs.SetInt("GameVersion"+PrefSuffix, settingsManager.version);
				return true;
			}	
		}
		
		return false;	
	}
	
	IEnumerator LoadStorePaths()
	{
		Debug.Log("LoadStorePaths ");
		
		string url = "http://www.gamestudio.example/storepaths/labyrinth.txt";
		
		WWW Request = new WWW(url);
		yield return Request;
		
        //  request finished
		string pathes = Request.text;

		if (Request.error != null)
		{
			Debug.Log("Request "+ Request.error);				
		}
		else
		{
			_storeLinks = new Dictionary<string, string>();
			
			// Entries are read as key|url, separated by commas. A url of none is skipped, so
			// "apple|x,google|none" stores only apple.
			string [] allStores = pathes.Split(new char[] {','});
			foreach(string snglPath in allStores)
			{
				string [] t_path = snglPath.Split(new char[] {'|'});
				
				if(t_path[1] != "none"){
					_storeLinks.Add(t_path[0], t_path[1]);
				}
				
				Debug.Log(t_path[0]+" "+t_path[1]);
			}
		}	
	}	

	IEnumerator LoadNewGamesLink()
	{
		Debug.Log("LoadNewGamesLink");
	

		string url = "http://www.gamestudio.example/newgames/newgames_lone.txt";

		if(SKUHelper.IsUnderground()){
			url = "http://www.gamestudio.example/newgames/newgames_lone_underground.txt";
		}				
		
		WWW Request = new WWW(url);
		yield return Request; // Wait until the download is done
												
        // Request finished
		string pathes = Request.text;

		
		if (Request.error != null)
		{
			Debug.Log("Request "+ Request.error);	
			_newGamesPath = "none";	
		}
		else
		{	
			 // The reply is read as pageUrl,imageUrl. A first field of none skips the image
			 // download below.
			 string [] links = pathes.Split(new char[] {','});
			 _newGamesPath = links[0];
			 Debug.Log(_newGamesPath);
			 _newGamesImagePath = links[1];			
			 Debug.Log(_newGamesImagePath);
		}
		
		if(_newGamesPath != "none")
		{
			Debug.Log("loading new image");			
			StartCoroutine(LoadNewGamesImage());
		}		
	}	
	
	IEnumerator LoadNewGamesImage()
	{
		Debug.Log("load new games image");
			
		string url = _newGamesImagePath;
		
		WWW Request = new WWW(url);
		yield return Request; // Wait until the download is done
													
        // Request finished
		if (Request.error != null)
		{
			Debug.Log(" no new image loaded");
			// After a failed image download, NewGamesPath reads none just as it does when no link
			// was found.
			_newGamesPath = "none";	
		}
		else
		{	
			Debug.Log("Result. "+Request.texture);
			_newGamesTexture = Request.texture; 
		}
	}		
	
	public void MoreGames(){
				
		try {
			AndroidJavaClass jc = new AndroidJavaClass("com.pmads.BaseActivity");
			jc.CallStatic("show");
		} catch (Exception) {
		}
	}
	
	public void MoreLevels(){		
		string _stars = GameData.Instance.GetStarsString();
		
		string _path = "http://www.gameportal.example/classic-labyrinth/?stars=" + _stars + "&referrer=labyrinth";
		
		// Navigates the top browser frame. The URL is escaped so it stays inside the single-quoted
		// JavaScript string.
		Application.ExternalEval("top.location.href='" + EscapeJsString(_path) + "'");
	}
	
	public void MobileGames(string t_Name){
		string _store = string.Empty;
		
		// Maps the pressed button's name to a StoreLinks key as filled by LoadStorePaths.
		switch(t_Name)
		{
			case "Btn_Appstore":
				_store = "apple";
			break;			
			case "Btn_Playstore":
				_store = "google";
			break;
			case "Btn_Win":
				_store = "win";
			break;
		}
		
		string _link = Main.Instance.StoreLinks[_store];			
		Application.ExternalEval("top.location.href='" + EscapeJsString(_link) + "'");
	}
	
	private static string EscapeJsString(string value){
		if(value == null){
			return string.Empty;
		}
		// Backslashes are doubled first, so the ones added for quotes and newlines are not doubled
		// again. For example, it's becomes it\'s.
		return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\n", "\\n").Replace("\r", "\\r");
	}
		
	public void NewGames(){
		try {
			AndroidJavaClass jc = new AndroidJavaClass("com.pmads.BaseActivity");
			jc.CallStatic("show");
		} catch (Exception) {
		}
	}
		
	void OnApplicationPause (bool paused) {
		if(paused){
			Debug.Log("AppPause");
			
			// Pauses only if time was running, and records that so resuming undoes only this
			// pause.
			if(!TimeManager.TimeIsPaused){
				TimeManager.TimePaused(true);
				timePausedStore = true;
			}
		}else{
			Debug.Log("App Un Pause");
			
			if(timePausedStore == true){
				
				// Time stays frozen if the GUI is in its in-game pause state.
				if(GUIRoot.Instance.state != "ingamepause") {
					TimeManager.TimePaused(false);
				}
				timePausedStore = false;
			}
		}
	}
	
	/// <summary>
	/// Joystick callbacks are passed on unchanged to the current level.
	/// </summary>
	private void On_JoystickMove( MovingJoystick move){
		LevelMain.Instance.JoystickMove(move);
	}
	
	private void On_JoystickMoveEnd(){
		LevelMain.Instance.JoystickMoveEnd();
	}
}
