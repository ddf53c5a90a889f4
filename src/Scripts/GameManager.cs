/*
 * Holds global game state and, through OnEvent, turns events from colliders, LevelMain and the GUI
 * into state changes, level loads, timer updates and GUI triggers. The instance survives scene
 * loads, and the static level index, name, test mode and LoadedFromLevel flag carry information
 * between scenes. LevelMain is found after each level load and then receives LevelInit, LevelRun,
 * Fail, Win and the other calls; losses and wins come back here as IngameFail and IngameWin. After
 * a win, Update waits four seconds in WaitToShowResult before the result is shown and the level is
 * unloaded.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour {
		private string myName = "GameManager";
		public enum States { Initialising, LoadingLevelScene, LoadingLevelBackground, Start, ModeSelect, LevelSelect, Briefing, Ingame, IngameMenu, WaitToShowResult, Result, Paused, Privacy, Legal };
		public enum Events { Init, LevelLoaded, LevelRunFromCheckpoint, LevelRunFromCheckpointDirectly, LevelRun, HoleHit, BackgroundLevelLoaded, Pause, UnPause, ResultWin, IngameFail, IngameWin, GoPrivacy, GoLegal, GoSelect, GoModeSelect, ReloadLevel, UnloadLevel, LevelContinue, BoltHit };
		public enum LevelTestModes { StartFullGame, LevelTestNoGui, FullGuiJumpToLevel, None };
		private States _currentState;
		public States CurrentState { get { return _currentState; } }
		/// <summary>
		/// -1 means no level has been chosen yet; LevelCheck also sets -1 when the level name is
		/// not in the level data.
		/// </summary>
		private static int _currentLevel = -1;
		public static int CurrentLevel { get { return _currentLevel; } set { _currentLevel = value; } }
		private static int _levelPreviewed = -1;
		public static int LevelPreviewed { get { return _levelPreviewed; } set { _levelPreviewed = value; } }
		private States _storedState;
		private static string _levelName = "Level_Template";
		public static string LevelName { get { return _levelName; } set { _levelName = value; } }
		public LevelMain _levelMain;
		public string result;
		public bool flashLight;
		public bool keys;
		public bool bolts;
		public bool gems;
		/// <summary>
		/// Set by LevelMain.Awake when a level scene starts without Main; Init then skips the title
		/// screen.
		/// </summary>
		public static bool LoadedFromLevel;
		private float waitTime;
		public static string EnvironmentScene = "LevelEnvironment";
		public static LevelTestModes CurrentLevelTestMode = LevelTestModes.None;

		/// <summary>
		/// Seconds counted while in WaitToShowResult, compared with waitTime.
		/// </summary>
		private float wait;

		// level timer
		private float _gameStartTime;
		/// <summary>
		/// The start time is stored rather than the elapsed time: elapsed time is Time.time minus
		/// _gameStartTime. On a fail, _gameTimeSpent freezes that value so a checkpoint restart can
		/// continue from it.
		/// </summary>
		private float _gameTimeSpent;
		public float GameStartTime { get { return _gameStartTime; } }
		public float GameTimeSpent { get { return _gameTimeSpent; } }

		private static GameManager _instance;

		/// <summary>
		/// Found with FindObjectOfType on first use and cached; Awake marks the object
		/// DontDestroyOnLoad, so it stays the same across scenes.
		/// </summary>
		static public GameManager Instance {
				get {
						if (_instance == null) {
								_instance = FindObjectOfType (typeof(GameManager))as GameManager;
						}
						return _instance;
				}
		}

		public int _difficulty;

		/// <summary>
		/// Changing the difficulty pushes the new tuning into a loaded LevelMain at once.
		/// </summary>
		public int Difficulty {
				get { return _difficulty; }
			set {
				_difficulty = value;
				if(_levelMain != null) {
					_levelMain.UpdateDifficulty();
				}
			}
		}

		/// <summary>
		/// Initialising is set first. A level scene that was opened on its own is then matched in
		/// LevelCheck; otherwise the title GUI is shown.
		/// </summary>
		public void Init ()
		{
				Debug.Log (myName + " Init");
				OnEvent (Events.Init);
				if(LoadedFromLevel) {
					LevelCheck();
				} else {
					GUIRoot.Instance.SetGUIState ("Title");
				}
		}
		
		void Awake()
		{
				Debug.Log (myName + " Awake");
				DontDestroyOnLoad (this);
		}

		void Update ()
		{
				// After a win, adds each frame's time until waitTime is reached, then shows the
				// result once; switching to Result stops the count.
				if (_currentState == States.WaitToShowResult) {
						wait += Time.deltaTime;
						if (wait >= waitTime) {
								_currentState = States.Result;
								GUIRoot.Instance.ShowCoins (false);
								ScoreManager.Instance.LevelWin ();
								ShowResult ();
						}
				}
	
		}

		IEnumerator HideLoader ()
		{
				yield return new WaitForSeconds (0.1f);
		}

	private void LevelCheck()
	{
		// Looks up the level index by name; the result is -1 when the name is missing from the
		// level data.
		_currentLevel = System.Array.FindIndex(SettingsManager.Instance.LevelData, l => l.levelName == _levelName);
		// LevelTestNoGui starts the level at once, FullGuiJumpToLevel hands it to the GUI, and
		// other modes do nothing here.
		if(CurrentLevelTestMode == LevelTestModes.LevelTestNoGui) {
			OnEvent(Events.LevelLoaded);
		} 
		if(CurrentLevelTestMode == LevelTestModes.FullGuiJumpToLevel) {
			GUIRoot.Instance.NewLevel(_currentLevel);
		}
	}

		/// <summary>
		/// tID must be a valid index into the level data, since it is read with no range check.
		/// Time stays paused until LevelLoaded, and the level's flags are copied here for LevelMain
		/// to read in LevelInit.
		/// </summary>
		public void LoadNewLevel (int tID)
		{
				TimeManager.TimePaused (true);
				_levelPreviewed = -1;
				result = string.Empty;
				Debug.Log (myName + " level is " + _currentLevel + " next is " + tID);
				if (_currentLevel != tID) {
						_currentLevel = tID;
				} else {
						Debug.Log (myName + " trying to load the same Level again. This works");
				}
				// Only the reference is cleared here, while UnloadLevel also destroys the object.
				if (_levelMain != null) {
						_levelMain.Kill ();
						_levelMain = null;
				}
				_levelName = SettingsManager.Instance.LevelData [_currentLevel].levelName;
				bolts = SettingsManager.Instance.LevelData [_currentLevel].bolts;
				flashLight = SettingsManager.Instance.LevelData [_currentLevel].flashLight;
				keys = SettingsManager.Instance.LevelData [_currentLevel].keys;
				gems = SettingsManager.Instance.LevelData [_currentLevel].gems;
				SetState (States.LoadingLevelScene);
				SceneManager.Instance.LoadNewLevel (_levelName);
		}

		private void UnloadLevel ()
		{
				if (_levelMain != null) {
						_levelMain.Kill ();
						Destroy (_levelMain.gameObject);
						_levelMain = null;
				}
		}

		private void ReloadLevel ()
		{
				LoadNewLevel (_currentLevel);
		}

		private void OpenNextLevel ()
		{
				GameData.Instance.OpenNextLevel (_currentLevel);
		}

		public void LoadLevelBackground ()
		{
				// Picks up the loaded LevelMain and resets the score before the background scene
				// loads.
				_levelMain = FindObjectOfType (typeof(LevelMain))as LevelMain;
				ScoreManager.Instance.Reset ();
				SceneManager.Instance.LoadLevelBackGround ();
		}

		/// <summary>
		/// Sets Result and unloads the level through the UnloadLevel event, which also resets the
		/// sound state.
		/// </summary>
		private void ShowResult ()
		{
				SetState (States.Result);
				GUIRoot.Instance.TriggerEvent ("Level_Win", -1);
				OnEvent (Events.UnloadLevel);
		}

		IEnumerator KillLevel ()
		{
				yield return new WaitForSeconds (0.7f);
				if (_levelMain != null) {
						_levelMain.Kill ();
						Destroy (_levelMain.gameObject);
						_levelMain = null;
				}
		}

		IEnumerator CameraWait ()
		{
				yield return new WaitForSeconds (0.5f);
		}

		public void OnEvent (Events e)
		{
				switch (e) {
				case 	Events.Init:
						SetState (States.Initialising);
						break;
				// Fired when a level scene is ready: finds its LevelMain, runs LevelInit and
				// unpauses time. The ball does not move until LevelRun.
				case	Events.LevelLoaded:
						Debug.Log("GM levelLoaded");
						_levelMain = FindObjectOfType (typeof(LevelMain))as LevelMain;
						ScoreManager.Instance.Reset ();
						_levelMain.LevelInit ();
						TimeManager.TimePaused (false);
						SetState (States.Ingame);
						GUIRoot.Instance.TriggerEvent ("ingame", -1);
						break;
				case Events.Pause:
						// The current state is stored so UnPause can restore it directly,
						// bypassing SetState.
						_storedState = _currentState;
						SetState (States.Paused);
						TimeManager.TimePaused(true); 
						break;
				case Events.UnPause:
						TimeManager.TimePaused(false);
						_currentState = _storedState;
						break;
				case Events.ReloadLevel:
						ReloadLevel();
						break;
				case Events.GoSelect:
						GUIRoot.Instance.TriggerEvent ("goSelect", -1);
						SetState (States.LevelSelect);
						OnEvent (Events.UnloadLevel);
						break;
				case Events.GoPrivacy:
						GUIRoot.Instance.TriggerEvent ("goPrivacy", -1);
						SetState (States.Privacy);
						break;
				case Events.GoLegal:
						GUIRoot.Instance.TriggerEvent ("goLegal", -1);
						SetState (States.Legal);
						break;
				case Events.GoModeSelect:
						GUIRoot.Instance.TriggerEvent ("goModeSelect", -1);
						SetState (States.ModeSelect);
						break;
				case Events.UnloadLevel:
						UnloadLevel();
						SoundManager.Instance.Reset();
						SoundManager.Instance.ClearPaused();
						break;
				case Events.LevelRun:
						Debug.Log("LevelRun");
						// A fresh run starts the timer at zero elapsed time.
						_gameStartTime = Time.time;
						_gameTimeSpent = 0;
						LevelMain.Instance.LevelRun(false);
						SetState (States.Ingame);
						GUIRoot.Instance.TriggerEvent ("Level_Run", -1);
						break;
				case Events.LevelRunFromCheckpoint:
					// Continuing from a checkpoint costs one coin while Unlimited is 0; the
					// Directly variant below charges nothing.
					if(GameData.Instance.Unlimited == 0) {
						ScoreManager.Instance.Coins--;
						GameData.Instance.WriteCoins ();
						GUIRoot.Instance.AnimateCoin();
					}
					// Shifts the start back by the time already spent, so elapsed time carries on:
					// started at 10 and failed at 25 leaves 15 spent, and a restart at 40 gives a
					// start of 25.
					_gameStartTime = Time.time - _gameTimeSpent;
					LevelMain.Instance.LevelRun(true);
					SetState (States.Ingame);
					GUIRoot.Instance.TriggerEvent ("Level_Run", -1);
					break;
				case Events.LevelRunFromCheckpointDirectly:
					_gameStartTime = Time.time - _gameTimeSpent;
					LevelMain.Instance.LevelRun(true);
					SetState (States.Ingame);
					GUIRoot.Instance.TriggerEvent ("Level_Run", -1);
					break;
				case Events.LevelContinue:
						SetState (States.Ingame);
						TimeManager.TimePaused(false);
						GUIRoot.Instance.TriggerEvent ("Level_Run", -1);
						break;
				case Events.IngameFail:
						// Ignored once a win is pending, so a later fall or bolt cannot turn a win
						// into a fail. Otherwise the elapsed time is frozen for a checkpoint
						// restart.
						if (_currentState != States.WaitToShowResult) {
							_gameTimeSpent = Time.time - _gameStartTime;
							LevelMain.Instance.Fail();
							GUIRoot.Instance.TriggerEvent ("ingameFail", -1);
						}
						break;
				case Events.HoleHit:
						LevelMain.Instance.DeactivateGravity();
						break;
				case Events.BoltHit:
						LevelMain.Instance.BoltHit();
						break;
				case Events.IngameWin:
						// The guard keeps a second target hit from restarting the four-second
						// wait.
						if (_currentState != States.WaitToShowResult) {
								result = "win";
								GUIRoot.Instance.DisableIngameGUI ();
								if (SKUHelper.HasAds ()) {
										StartCoroutine (ShowInterstitial ());
								}
								
								Analytics.Instance.OnCoinsUsed (_currentLevel.ToString (), ScoreManager.Instance.CoinsUsed);
								LevelMain.Instance.Win ();
								SoundManager.Instance.EventCall ("winResult");
								SetState (States.WaitToShowResult);
								waitTime = 4f;
								wait = 0;
						}
						break;
				}
		}

		/// <summary>
		/// Called every frame while the start ring sinks, which holds the elapsed time at the
		/// amount already spent.
		/// </summary>
		public void DelayStartTime() {
			_gameStartTime = Time.time - _gameTimeSpent;
		}
		
		IEnumerator ShowInterstitial ()
		{
				// Waits 1.5 seconds, and only when the GUI agrees to show an interstitial.
				if (GUIRoot.Instance.CheckShowInterStitial ()) {
						yield return new WaitForSeconds (1.5f);
						GUIRoot.Instance.ShowInterstitial (GUIRoot.Instance.state);
				}
		}

		private void SetState (States s)
		{
				// Start, Briefing and IngameMenu have no case, so passing them leaves the state
				// unchanged.
				switch (s) {
				case States.Initialising:
						_currentState = s;
						break;
				case States.Paused:
						_currentState = s;
						break;
				case States.Ingame:
						_currentState = s;
						break;
				case States.LoadingLevelScene:
						_currentState = s;
						break;
				case States.LoadingLevelBackground:
						_currentState = s;
						break;
				case States.WaitToShowResult:
						_currentState = s;
						break;
		       case States.LevelSelect:
				     	_currentState = s;
				        break;
				case States.Result:
				case States.ModeSelect:
				case States.Privacy:
				case States.Legal:
						_currentState = s;
						break;
				}
		}
}
