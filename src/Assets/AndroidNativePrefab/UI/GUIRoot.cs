/*
 * Runs the game's menus and in-level overlay from one MonoBehaviour that persists across scene
 * loads. Init stores the scene's named UI panels in a dictionary. SetGUIState then switches
 * between string-named states: it hides every stored panel, turns on and configures the requested
 * one, and records the previous state so the store and the level preview can return to it.
 * TriggerEvent turns button and event strings into state changes or level loads. Update and
 * FixedUpdate handle the Android back key, pause taps, the level timer, delayed level loads and
 * frame countdowns. Ad banners, interstitials and rewarded videos are driven through callbacks and
 * flags, and Init must run before any state change because every panel lookup goes through the
 * dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Advertisements;
public class GUIRoot : MonoBehaviour {
	string myName = "GUIRoot";

	#region serialized
	/// <summary>
	/// Tween replayed from its start each time the Title state is entered.
	/// </summary>
	public TweenPosition cta_title;
	/// <summary>
	/// Tween replayed on Level_Win, only when the SKU shows ads and the buy button is shown.
	/// </summary>
	public TweenPosition cta_levelwin;
	/// <summary>
	/// Tween replayed each time the Level_Preview state is entered.
	/// </summary>
	public TweenPosition cta_levelpreview;

	/// <summary>
	/// Set by Init after the first full setup so that later Init calls skip panel lookup and
	/// listener registration.
	/// </summary>
	public bool initialised = false;
	#endregion

	#region private
	/// <summary>
	/// Cached singleton reference, filled lazily by Instance.
	/// </summary>
	private static GUIRoot _instance;
	private bool _nguiPressed;
	private Vector3 _bgscale = new Vector3(1f,1f,1f);
	/// <summary>
	/// Number of FixedUpdate steps the "Level N" label stays visible after a fresh level starts.
	/// </summary>
	private int _levelNumCntDwnStart = 90;
	/// <summary>
	/// Live countdown for the level-number label; -1 means idle, and reaching -1 hides the label.
	/// </summary>
	private int _levelNumCntDwn;
	/// <summary>
	/// FixedUpdate steps to wait after the Interstitial state before switching to Title.
	/// </summary>
	private int _timerForTitleStart = 40;
	/// <summary>
	/// Live countdown to Title; values of 0 or below mean idle, and ResetGuiState sets it to -1,
	/// which cancels a pending return.
	/// </summary>
	private int _timerForTitle;
	/// <summary>
	/// State that was active before the current one; DoCloseStore and DoClosePreview go back to it.
	/// </summary>
	private string _lastState = string.Empty;
	private string _lastAdState = string.Empty;
	#endregion

	#region serialized public
	/// <summary>
	/// Background transform rescaled by ChangeBackGroundScale.
	/// </summary>
	public Transform _levelBackgroundTransform;
	/// <summary>
	/// Difficulty toggles; the difficulty value is derived from the indices of the toggles that are
	/// on.
	/// </summary>
	public UIToggle[] _difficulty;
	public UIToggle _analytics;
	private UILabel _ingameTime;
	private UILabel _levelNum;
	private UILabel _coins;

	private string storedTime;

    public GameObject info;

    private string _state;
	private Dictionary<string, GameObject> guiStates;
	/// <summary>
	/// One object per level group; LevelCount divided by this length (integer division) gives the
	/// number of levels per group.
	/// </summary>
	public GameObject[] levelBtnGroups;
	/// <summary>
	/// Index of the level group shown on the select screen; GroupChange wraps it around.
	/// </summary>
	private int _currentBtnGroup;

	/// <summary>
	/// Realtime deadline for a pending level load set by NewLevel; -1 means nothing is pending.
	/// </summary>
	private float loadLevelTime = -1;
	/// <summary>
	/// Level index opened when the deadline passes; Update resets it to -1 afterwards.
	/// </summary>
	public int nextLevel = -1;

	private bool oncePlayed;

	#endregion
	/// <summary>
	/// Set by UI handlers when a widget took the input this frame. Update reads it to keep a button
	/// tap from also pausing, then clears it at the end of the frame.
	/// </summary>
	public bool NGUIPressed{	
		get { return _nguiPressed; }
		set { _nguiPressed = value;}}

	public string state {get{ return _state;}}

	#region Singleton
	/// <summary>
	/// While true, the Android back key is ignored; the Level_Select GetFull path sets it and
	/// EndShowGetFull clears it.
	/// </summary>
	private bool _locked;

	/// <summary>
	/// Local y used for the checkboxes panel in the ingame, ingameFail and ingamepause states; it
	/// is non-zero, so their BG child stays visible.
	/// </summary>
	private float _checkBoxIngamePos = 120f;

	public bool Locked {
		get {
			return _locked;
		}
		set {
			_locked = value;
		}
	}

	public EasyJoystick _joy1;
	public bool joyEnabled;
	public bool joyLeft;
	public UIToggle joyState;
	public UIToggle joyLeftState;
	private float _joyToggleY;

	public UIToggle audioState;
	public bool audioMute;

	private BallMagazin _ballMagazin;
	public BallMagazin BallMagazin
	{
		get { return _ballMagazin; }
	}


	/// <summary>
	/// On first access this finds the first GUIRoot in the scene with FindObjectOfType and caches
	/// it. Later calls return the cache, and the result is null if no GUIRoot exists.
	/// </summary>
	public static GUIRoot Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType(typeof(GUIRoot)) as GUIRoot;
            }
            return _instance;
        }
    }
	#endregion
    /// <summary>
    /// DontDestroyOnLoad keeps this object, its panel cache and its banner alive across level
    /// loads. Unity Ads is set up only when the platform supports it and the SKU has ads.
    /// </summary>
    public void Awake()
    {
		DontDestroyOnLoad(this);

		Debug.Log (myName+" Awake");
			if(UnityEngine.Advertisements.Advertisement.isSupported && SKUHelper.HasAds()){
				Advertisement.allowPrecache = true;
				Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID");
			}else{
				Debug.Log("Platform not supported");
			}
    }

    // Use this for initialization
    public void Init()
    {
		// The guard makes the panel cache and ad listeners a one-time setup; the background scale
		// below still runs on every call.
		if (!this.initialised) {

			Debug.Log (myName + " Init");


			// Keys are the state names SetGUIState uses. GameObject.Find only returns active
			// objects, so each panel must be active when Init runs; a missing one is stored as
			// null, and the loops check for it.
			guiStates = new Dictionary<string, GameObject> ();
			guiStates ["Checkboxes"] = GameObject.Find ("Checkboxes");
			guiStates ["Level_Select"] = GameObject.Find ("Level_Select");
			guiStates ["Level_Start"] = GameObject.Find ("Level_Start");
			guiStates ["Level_ModeSelect"] = GameObject.Find ("Level_ModeSelect");
			guiStates ["Level_Restart"] = GameObject.Find ("Level_Restart");
			guiStates ["Level_Run"] = GameObject.Find ("Level_Run");
			guiStates ["Level_Win"] = GameObject.Find ("Level_Win");
			guiStates ["PopUp"] = GameObject.Find ("PopUp");
			guiStates ["RestartMethod"] = GameObject.Find ("RestartMethod");
			guiStates ["Title"] = GameObject.Find ("Title");
			guiStates ["Interstitial"] = GameObject.Find ("Interstitial");
			guiStates ["Store"] = GameObject.Find ("Store");
			guiStates ["Level_Preview"] = GameObject.Find ("Level_Preview");
			guiStates ["Privacy"] = GameObject.Find ("Privacy_Window");
			guiStates ["Legal"] = GameObject.Find ("Legal_Window");

			_ingameTime = GameObject.Find ("LevelTime").GetComponent<UILabel> ();
			_levelNum = GameObject.Find ("LevelNum").GetComponent<UILabel> ();

			_joy1.visible = false;
			_joyToggleY = joyState.transform.localPosition.y;

			// Centres every found panel horizontally by zeroing its local x. Coins is added after
			// this loop, so it keeps its own x before being shifted.
			foreach (var item in guiStates) {
				if (item.Value) {
					Vector3 temp = item.Value.transform.localPosition;
					temp.x = 0;
					item.Value.transform.localPosition = temp;
				}
			}

			guiStates ["Coins"] = GameObject.Find ("Coins");
			_coins = GameObject.Find ("Coins").GetComponent<UILabel> ();

			guiStates ["Coins"].transform.MoveLocalx (-150f);
			guiStates ["Level_Run"].transform.MoveLocalx (110f);

			GameData.Instance.ReadDifficulty ();

			// The ad controller gets both unit ids before any banner or interstitial is requested
			// in SetGUIState.
			AndroidAdMobController.Instance.Init (
				SettingsManager.Instance.MY_BANNERS_AD_UNIT_ID,
				SettingsManager.Instance.MY_INTERSTISIALS_AD_UNIT_ID);

			// Interstitial load and close listeners are registered only for the "admob" network
			// setting. Because of the initialised guard they are added once, which keeps them from
			// firing twice per ad.
			if (SettingsManager.Instance.InterstitialNetwork == "admob") {
				this._interstitialLoaded = false;
				AndroidAdMobController.Instance.SetInterstisialsUnitID (SettingsManager.Instance.MY_INTERSTISIALS_AD_UNIT_ID);
				AndroidAdMobController.Instance.OnInterstitialLoaded += () => {
					OnInterstitialLoaded ();
				};
				AndroidAdMobController.Instance.OnInterstitialClosed += () => {OnInterstitialClosed();};
				AndroidAdMobController.Instance.LoadInterstitialAd ();
			}
			initialised = true;

		}
		// ChangeBackGroundScale stretches x by 1.6, so 0.7 gives a local scale of (1.12, 0.7,
		// 0.7).
		ChangeBackGroundScale (0.7f);
    }
	public void ChangeBackGroundScale(float scale){
		Debug.Log ("scale "+scale);
		_levelBackgroundTransform.SetLocalScale (new Vector3 (scale*1.6f, scale, scale));
	}

		
    /// <summary>
    /// The order of steps matters. The back key is checked first. While a rewarded video is
    /// pending, the frame only polls WaitForAd and returns, which skips the pause check, the timer,
    /// pending loads and the clearing of _nguiPressed.
    /// </summary>
    void Update()
	{
		//added for android backkey
		if(Application.platform == RuntimePlatform.Android){
			if(_locked == false){
				if (Input.GetKeyDown(KeyCode.Escape)) {
				// Title reports the finished-reward count and quits; Level_Select goes to Title;
				// the in-level states go to Level_Select. In Level_Run, escape is handled by the
				// pause check below.
				switch(_state){
				case "Title":
					Analytics.Instance.OnQuit(this.rewardFinished);
					Application.Quit();
					break;
				case "Level_Select":
					TriggerEvent ("goTitle", -1);
					break;
				case "ingame":
				case "ingamepause":
				case "ingameFail":
				case "Level_Win":
					TriggerEvent ("goSelect", -1);
					break;
				}
				}
			}

		}
		if (_waitingForVideo) {
			this.WaitForAd();
			return;
		}
		// A pause needs Level_Run, a game state other than WaitToShowResult, and no widget press
		// this frame. Because && binds tighter than ||, a left click pauses only when the joystick
		// is off, while escape or a right click always pause.
		if (!_nguiPressed && _state == "Level_Run" && GameManager.Instance.CurrentState != GameManager.States.WaitToShowResult) {
			if (Input.GetKeyDown("escape") || Input.GetMouseButtonDown(0) && !joyEnabled || Input.GetMouseButtonDown(1)) {
				GameManager.Instance.OnEvent (GameManager.Events.Pause);
				TriggerEvent ("ingamepause", -1);
			}
		}

		if (_state == "Level_Run" && GameManager.Instance.CurrentState == GameManager.States.Ingame) {
			// Elapsed seconds are rounded up, so 125.2 s becomes 126, which is "02:06". The label
			// and score are written only when the text changes, which is about once per second.
			int timeSec = Mathf.CeilToInt (Time.time - GameManager.Instance.GameStartTime );

			int secs = timeSec % 60;
			int mins = timeSec / 60;

			string timer = string.Format("{0:00}:{1:00}",mins,secs);
			if(storedTime != timer){
				_ingameTime.text = timer;
				storedTime = timer;
				ScoreManager.Instance.CurrentScore = timeSec;
			}
		}

		// Completes NewLevel's two-step load. It uses realtimeSinceStartup, so the 0.5 s delay
		// holds even when timeScale is zero.
		if (loadLevelTime > -1) {
			if(Time.realtimeSinceStartup  > loadLevelTime){
				TriggerEvent ("openLevel", nextLevel);
				nextLevel = -1;
				loadLevelTime = -1;
			}
		}
		_nguiPressed = false;
    }

	/// <summary>
	/// Runs two countdowns per fixed step. One hides the level-number label when it reaches -1. The
	/// other switches to Title when it reaches 0 and then parks at -1.
	/// </summary>
	void FixedUpdate(){
		if (_levelNumCntDwn > -1) {
			_levelNumCntDwn--;
			if (_levelNumCntDwn == -1) {
				_levelNum.transform.gameObject.SetActive (false);
			}
		}

		if(_timerForTitle > 0){
			_timerForTitle--;
			if(_timerForTitle == 0){
				this.SetGUIState("Title");
				_timerForTitle = -1;
			}
		}
	}
		
	/// <summary>
	/// Adds up the indices of the toggles that are on. With only the third of three toggles on, the
	/// sum is 2. Index 0 adds nothing, so it gives the same sum as no toggle on. The value is
	/// stored only when the sum differs from the toggle count.
	/// </summary>
	public void Difficulty(){
		int tmpData = 0;
		int tmpLength = _difficulty.Length;
		for(int i =0;i<tmpLength;i++){
			tmpData = tmpData + (_difficulty [i].value ? i : 0);
		}
		if (tmpData != tmpLength) {
			Debug.Log ("Reading Difficulty and writing " + tmpData.ToString ());
			GameManager.Instance.Difficulty = tmpData;
			GameData.Instance.WriteDifficulty ();
		}

	}

	/// <summary>
	/// t_val must be a valid index into _difficulty. The method turns that toggle on without
	/// turning off the others, then recomputes.
	/// </summary>
	public void SetDifficulty(int t_val){
		_difficulty [t_val].value = true;
		Difficulty ();
	}

	public void JoyEnabled(){
		joyEnabled = joyState.value;
	}
	/// <summary>
	/// Moves the joystick to the lower-left or lower-right corner to match the toggle.
	/// </summary>
	public void JoyLeft(){
		joyLeft = joyLeftState.value;
		if (joyLeft) {
			_joy1.JoyAnchor = EasyJoystick.JoystickAnchor.LowerLeft;
		} else {
			_joy1.JoyAnchor = EasyJoystick.JoystickAnchor.LowerRight;
		}
	}

	/// <summary>
	/// Copies the toggle into audioMute and the sound manager's mute flag.
	/// </summary>
	public void AudioMute(){
		audioMute = audioState.value;
		SoundManager.Instance.Mute = audioMute;
	}

    /// <summary>
    /// Central dispatcher for UI event strings; unknown strings are ignored. tLevel is used only by
    /// openLevel. PlayRewardedVideo only raises a flag, and Update then polls WaitForAd every frame
    /// until the ad is ready.
    /// </summary>
    public void TriggerEvent(string evt , int tLevel=-1)
    {
		switch (evt) {
			case "goTitle":
				SetGUIState ("Title");
				break;
			case "goTitleDirect":
				SetGUIState ("Title");
				break;
			case "goSelect":
				SetGUIState ("Level_Select");
				break;
			case "goModeSelect":
				SetGUIState ("Level_ModeSelect");
				break;
			// Writing "none" to the time label marks a fresh level start; Level_Run reads the
			// marker to show the level number.
			case "openLevel":
				Debug.Log (myName + " openLevel " + tLevel);
				_ingameTime.text = "none";
				GameManager.Instance.LoadNewLevel (tLevel);
				GameData.Instance.CheckPlayedLevel (tLevel);
				break;
			case "ingame":
                SetGUIState("ingame");
				break;
			case "ingameFail":
                SetGUIState("ingameFail");
				break;
			case "ingamepause":
                SetGUIState("ingamepause");
				break;
			case "Level_Win":
                SetGUIState("Level_Win");
				break;
			case "Level_Run":
                SetGUIState("Level_Run");
				break;
			case "OpenRate":
                OpenRate();
				break;
			case "OpenStore":
                SetGUIState("OpenStore");
				break;
			case "CloseStore":
                this.DoCloseStore();
				break;
			case "ClosePreview":
				this.DoClosePreview ();
				break;
			case "RestartLevel":
				this.RestartLevel ();
				break;
			case "PlayRewardedVideo":
				_waitingForVideo = true;
				break;
			case "goPrivacy":
					SetGUIState ("Privacy");
				break;
			case "goLegal":
				SetGUIState ("Legal");
				break;
		}
    }
	#region state
	/// <summary>
	/// Does nothing when the requested state is already current, so its setup never runs twice in a
	/// row. Almost every branch first hides all panels with ResetGuiState. After the switch, any
	/// string, even an unknown one, becomes the current state, the old one goes to _lastState, and
	/// UpdateGUI is broadcast to child objects.
	/// </summary>
	public void SetGUIState(string state){
        Debug.Log("GUI STATE " + state + " currentstate "+ this._state);
        if (this._state == state){
            return;
        }

		switch (state) {

		// Only hides everything while NewLevel's delayed load is pending.
		case "loading":
			this.ResetGuiState();
			break;
		// Shows the interstitial panel's children except Btn_Abort and tries an interstitial. It
		// then starts the Title countdown, which must come after ResetGuiState because that call
		// resets the timer.
		case "Interstitial":
			this.ResetGuiState();

			guiStates ["Interstitial"].SetActive (true);

			foreach (Transform child in guiStates ["Interstitial"].transform) {
				child.gameObject.SetActive (true);
				if (child.gameObject.name == "Btn_Abort") {
					child.gameObject.SetActive (false);
				}
				}

			ShowInterstitial(state);
			_timerForTitle = _timerForTitleStart;
			break;
		// Title hides Btn_Buy_Now when Unlimited is 1 by leaving it inactive after the reset.
		// Otherwise the button's Txt_free child is visible only when the SKU has no ads.
		case "Title":
			this.ResetGuiState();
			guiStates ["Title"].SetActive (true);
			this.cta_title.enabled = true;
			this.cta_title.ResetToBeginning ();
			this.cta_title.PlayForward ();
			_showGetFull = false;
			foreach (Transform child in guiStates ["Title"].transform) {
				if(GameData.Instance.Unlimited == 1 && child.gameObject.name == "Btn_Buy_Now"){
					continue;
				}
				child.gameObject.SetActive (true);
				if (child.gameObject.name == "Btn_Buy_Now") {
					if (!SKUHelper.HasAds ()) {
						child.FindChild ("Txt_free").gameObject.SetActive (true);
					} else {
						child.FindChild ("Txt_free").gameObject.SetActive (false);
					}
				}
			}
				
		
			break;
		// The banner is created on the first state that needs it and only reshown after that. The
		// local Locked copies _locked when the GetFull panel is due.
		case "Level_Select":
			this.ResetGuiState();
			bool Locked = false;
			if (GameData.Instance.ShowAds == 1) {
				if (this._banner1 == null) {
					this._banner1 = AndroidAdMobController.Instance.CreateAdBanner (TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER);
				} else {
					this._banner1.Show ();
				}
			}
			if (this._showGetFull) {
				this._showGetFull = false;
				this._locked = Locked = true;

			}

			guiStates ["Level_Select"].SetActive (true);
			int tmpCnt = -1;
			// "More_Level" children stay hidden, and GetFull_Panel is shown only when locked, with
			// its fade replayed. Btn_Shop is hidden for Unlimited, and buttons are re-enabled when
			// Unlimited is above 0.
			foreach(Transform child in guiStates["Level_Select"].transform){
					if(child.gameObject.name.IndexOf("More_Level") != -1){
						continue;
					}
                    if (child.gameObject.name == "GetFull_Panel" && !Locked)
                    {
                        continue;
                    }
                    if (child.gameObject.name == "GetFull_Panel" && Locked)
                    {
                        TweenAlpha ta = child.GetComponent<TweenAlpha>();
                        if (ta != null)
                        {
                            ta.enabled = true;
                            ta.ResetToBeginning();
                            ta.PlayForward();
                        }
                    }
                    if (GameData.Instance.Unlimited == 1 && child.gameObject.name == "Btn_Shop") {
                        continue;
                    }
					if (child.gameObject.name == "Btn_Shop") {
						if (!SKUHelper.HasAds ()) {
							child.FindChild ("Txt_free").gameObject.SetActive (true);
						} else {
							child.FindChild ("Txt_free").gameObject.SetActive (false);
						}
					}
                    child.gameObject.SetActive(true);
                    if (GameData.Instance.Unlimited > 0 && child.gameObject.GetComponent<UIButton>()) {
                        child.gameObject.GetComponent<UIButton>().isEnabled = true;
                    }
				// tmpCnt rises once for each "Select"-tagged button across all "Btns" groups in
				// hierarchy order, so that order must match LevelStars. Star n is shown when n is
				// at most the level's stars: with 2 stars, sprites 1 and 2 are on and 3 is off,
				// and 0 or -1 turns all off.
				if (child.gameObject.name.IndexOf ("Btns") != -1) {
					foreach (Transform child2 in child.transform) {
						if (child2.gameObject.CompareTag ("Select")) {
							tmpCnt++;
							foreach (Transform child3 in child2) {
								int levelStar = GameData.Instance.LevelStars [tmpCnt];
								UISprite[] stars = child3.gameObject.GetComponentsInChildren<UISprite> ();
								int cntStar = 1;
								foreach(UISprite star in stars){
									star.gameObject.SetActive (true);
									if (levelStar > 0 && cntStar <= levelStar) {
										star.gameObject.GetComponent<UISprite>().enabled = true;
									}else{
										star.gameObject.GetComponent<UISprite>().enabled = false;
									}
									cntStar++;
								}
							}
						}
					}
				}
				// Caches the stars-needed label used below and by GroupChange.
				if (child.gameObject.name == "Txt_Stars_Needed") {
					_starT = child;
                    _starsLabel = _starT.gameObject.GetComponent<UILabel>();

				}
					
                    
			}
               

			#region level select group
			// Opens the group of the previewed level if there is one, otherwise the current
			// level's group. With 60 levels in 4 groups there are 15 per group, so level 31 falls
			// in group 2.
			int selectedLevel;
            if (GameManager.LevelPreviewed == -1)
                selectedLevel = GameManager.CurrentLevel;
            else
                selectedLevel = GameManager.LevelPreviewed;

			int counter = -1;
			_currentBtnGroup = selectedLevel /  (SettingsManager.Instance.LevelCount / levelBtnGroups.Length);
			foreach(GameObject levelBtnGroup in levelBtnGroups ){
				counter++;
				if( counter != _currentBtnGroup){
					levelBtnGroup.SetActive (false);
				}else{
					// Stars still missing equals groupStarsNeeded minus the stars earned in the
					// group. The "goal" text fills #count and #star, with the singular form for
					// exactly 1, and shows only when stars are missing and this is not the last
					// group. Unlimited clears it.
					int starsNeeded = SettingsManager.Instance.groupStarsNeeded - GameData.Instance.starsInGroups[counter];
					string starInfo = string.Empty;
					if (starsNeeded > 0 && _currentBtnGroup < levelBtnGroups.Length - 1) {
						starInfo = Localization.Get ("goal");
						starInfo = starInfo.Replace ("#count", starsNeeded.ToString ());
						if (starsNeeded == 1) {
							starInfo = starInfo.Replace ("#star", Localization.Get ("star"));
						} else {
							starInfo = starInfo.Replace ("#star", Localization.Get ("stars"));
						}
					}
					_starsLabel.text = starInfo;
					if (GameData.Instance.Unlimited == 1) {
						_starsLabel.text = string.Empty;
					}
				}
			}
			#endregion level select group

            Screen.showCursor = true;
			break;
		// Activates the mode panel, its children, and the children of its "Checkboxes" child.
		case "Level_ModeSelect":
			this.ResetGuiState();
			guiStates ["Level_ModeSelect"].SetActive (true);
			foreach(Transform child in guiStates["Level_ModeSelect"].transform){
                    child.gameObject.SetActive(true);
					if (child.gameObject.name == "Checkboxes") {
							foreach(Transform child2 in child.gameObject.transform){
								child2.gameObject.SetActive(true);
							}
					}
			}
			if (GameData.Instance.ShowAds == 1) {
				if (this._banner1 == null) {
					this._banner1 = AndroidAdMobController.Instance.CreateAdBanner (TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER);
				} else {
					this._banner1.Show ();
				}
			}
			break;

		// CheckOpenPopUp runs first; it advances the rating counter and may open the rating popup
		// on top of the win screen.
		case "Level_Win":
			this.ResetGuiState();
			bool popUp = this.CheckOpenPopUp ();
            guiStates["Level_Win"].SetActive(true);
			foreach(Transform child in guiStates["Level_Win"].transform){
					if(child.gameObject.name == "Btn_Continue") {
					Debug.Log(" Level Win Status length " +GameData.Instance.LevelStars.Length
						+" curr + 1 "+(GameManager.CurrentLevel + 1));
					// Btn_Continue stays hidden after the last level. With 60 LevelStars entries
					// and CurrentLevel 59, the count equals 59 + 1.
					if(GameData.Instance.LevelStars.Length == (GameManager.CurrentLevel + 1)){
							Debug.Log("level number overflow");
							continue;
						}
					Debug.Log("#### 4");
				}	
                if (GameData.Instance.Unlimited == 1 && child.gameObject.name == "Btn_Buy_Now")
                {
                    continue;
                }
				
					if (child.gameObject.name == "Btn_Buy_Now") {
						if (!SKUHelper.HasAds ()) {
							child.FindChild ("Txt_free").gameObject.SetActive (true);
						} else {
							child.FindChild ("Txt_free").gameObject.SetActive (false);
							this.cta_levelwin.enabled = true;
							this.cta_levelwin.ResetToBeginning ();
							this.cta_levelwin.PlayForward ();
						}
					}
                    child.gameObject.SetActive(true);
					int levelStar = ScoreManager.Instance.LevelStatus;
					if( child.gameObject.name == "Starholder"){
						
						UISprite[] stars = child.gameObject.GetComponentsInChildren<UISprite>();
						int cntStar = 1;
						foreach(UISprite star in stars){
							star.gameObject.SetActive (true);
							if (levelStar > 0 && cntStar <= levelStar) {
								star.gameObject.GetComponent<UISprite>().enabled = true;
							}else{
								star.gameObject.GetComponent<UISprite>().enabled = false;
							}
							cntStar++;
						}
					}
				// Golds is shown only for a 3-star result when ShowCoin is set.
				if(!(levelStar == 3 && ScoreManager.Instance.ShowCoin == true)){
					if(child.gameObject.name == "Golds"){
						child.gameObject.SetActive(false);
					}
				}
					
			}
               
                DisplayRandomPreview();
			// CurrentScore holds whole seconds from Update, formatted as mm:ss into the "wintext"
			// #minutes placeholder. The result goes into the first UILabel found under the panel.
			int times = Mathf.CeilToInt(ScoreManager.Instance.CurrentScore);
				
			int winSecs = times % 60;
			int winMins = times / 60;
			
			string wintimer = string.Format("{0:00}:{1:00}",winMins,winSecs);
			string displayWinmessage = Localization.Get("wintext");
			displayWinmessage = displayWinmessage.Replace("#minutes",wintimer);
			guiStates["Level_Win"].transform.gameObject.GetComponentInChildren<UILabel>().text = displayWinmessage;
            Screen.showCursor = true;
            break;

		// Level_Start shows with the shop button hidden for Unlimited, plus its "free" hint when
		// the SKU has ads. The checkboxes sit at the ingame height and the coins are refreshed.
		case "ingame":
			ResetGuiState(true);
			if (GameData.Instance.ShowAds == 1) {
				if (this._banner1 == null) {
					this._banner1 = AndroidAdMobController.Instance.CreateAdBanner (TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER);
				} else {
					this._banner1.Show ();
				}
			}
			guiStates ["Level_Start"].SetAllActive( true);
			if (GameData.Instance.Unlimited == 1) {
				guiStates ["Level_Start"].transform.Find ("Btn_Shop").gameObject.SetActive (false);
			}
			if (SKUHelper.HasAds ()) {
				guiStates ["Level_Start"].transform.FindChild ("Btn_Shop").FindChild ("Txt_free").gameObject.SetActive (false);
			}
			Screen.showCursor = true;
			this.OpenCheckboxes (this._checkBoxIngamePos);
			this.ShowCoins (true);
			break;

		// Failure screen: the Level_Restart panel without Btn_Pause, plus the banner, checkboxes
		// and coins.
		case "ingameFail":
			SoundManager.Instance.PlayerMove (0);
			ResetGuiState(true);
			if (GameData.Instance.ShowAds == 1) {
				if (this._banner1 == null) {
					this._banner1 = AndroidAdMobController.Instance.CreateAdBanner (TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER);
				} else {
					this._banner1.Show ();
				}
			}
			guiStates ["Level_Restart"].SetActive (true);
			foreach (Transform child in guiStates ["Level_Restart"].transform) {
				if (child.gameObject.name == "Btn_Pause") {
					continue;
					}
				child.gameObject.SetActive (true);
				}
			if (GameData.Instance.Unlimited == 1) {
				guiStates ["Level_Restart"].transform.Find ("Btn_Shop").gameObject.SetActive (false);
			}
			Screen.showCursor = true;
			this.OpenCheckboxes (this._checkBoxIngamePos);
			this.ShowCoins (true);
			break;

            // Pause screen: the same panel as failure, but without Btn_Continue and Btn_Restart.
            case "ingamepause":
			SoundManager.Instance.PlayerMove (0);
			ResetGuiState(true);
			if (GameData.Instance.ShowAds == 1) {
				if (this._banner1 == null) {
					this._banner1 = AndroidAdMobController.Instance.CreateAdBanner (TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER);
				} else {
					this._banner1.Show ();
				}
			}
			guiStates ["Level_Restart"].SetActive (true);
			foreach(Transform child in guiStates["Level_Restart"].transform){
                    if (child.gameObject.name == "Btn_Continue" || child.gameObject.name == "Btn_Restart")
                    {
                        continue;
                    }
                    child.gameObject.SetActive(true);
                }
                Screen.showCursor = true;
			if (GameData.Instance.Unlimited == 1) {
				guiStates ["Level_Restart"].transform.Find ("Btn_Shop").gameObject.SetActive (false);
			}
			Screen.showCursor = true;
			this.OpenCheckboxes (this._checkBoxIngamePos);
			this.ShowCoins (true);
                break;

		case "Level_Run":
				this.ResetGuiState();

				guiStates ["Level_Run"].SetAllActive(true);
				// The "none" marker means a fresh level, so the 1-based "Level N" label shows for
				// the countdown. Otherwise, for example when resuming from pause, the label is
				// hidden.
				if(_ingameTime.text == "none"){
					_levelNum.text = "Level "+(GameManager.CurrentLevel +1);
					_levelNumCntDwn = _levelNumCntDwnStart;
				}else{
					_levelNum.transform.gameObject.SetActive(false);
				}

		// Clearing the label lets Update write the running time. The cursor is hidden, the
		// joystick appears only if enabled, and LevelComplete stays hidden until DisableIngameGUI.
		_ingameTime.text = string.Empty;
				Screen.showCursor = false;
				_joy1.visible = joyEnabled;
				this.ShowCoins (true);
				foreach(Transform child in guiStates["Level_Run"].transform){
					if(child.gameObject.name == "LevelComplete") {
					child.gameObject.SetActive(false);
					}
				}
			break;
			case "Continue":
				// NewLevel switches to "loading" inside this call. When control returns, _state is
				// overwritten with "Continue" and _lastState with "loading".
				this.NewLevel(this.nextLevel,false);
			break;
			// Pauses the game under the store. _lastState becomes the state that opened the store,
			// and DoCloseStore returns there.
			case "OpenStore":
				this.ResetGuiState();
				this.ShowCoins (true);
				this.OpenStore ();
				GameManager.Instance.OnEvent (GameManager.Events.Pause);
				SoundManager.Instance.PlayerMove (0);
				break;
			// Only hides panels and replays the tween; OpenPreview fills the panel after this
			// returns.
			case "Level_Preview":
				this.ResetGuiState();
				this.cta_levelpreview.enabled = true;
				this.cta_levelpreview.ResetToBeginning ();
				this.cta_levelpreview.PlayForward ();
				break;
			case "Privacy":
				this.ResetGuiState();
				guiStates ["Privacy"].SetActive (true);
				foreach(Transform child in guiStates["Privacy"].transform){
					child.gameObject.SetActive(true);
				}
				// The stored analytics flag turns the toggle off only for 0; any other value turns
				// it on.
				bool useAnalytics = true;
				if(GameData.Instance.UseAnalytics == 0){
					useAnalytics = false;
				}
				_analytics.value = useAnalytics;
				break;
			case "Legal":
				this.ResetGuiState();
				guiStates ["Legal"].SetActive (true);
				foreach(Transform child in guiStates["Legal"].transform){
					child.gameObject.SetActive(true);
				}
				break;
		}
        this._lastState = this._state;
        this._state = state;
        this.gameObject.BroadcastMessage("UpdateGUI", SendMessageOptions.DontRequireReceiver);
    }
		
	/// <summary>
	/// Called at level end. It swaps the pause button for the LevelComplete element and hides the
	/// joystick, without changing _state.
	/// </summary>
	public void DisableIngameGUI(){
		foreach(Transform child in guiStates["Level_Run"].transform){
					if(child.gameObject.name == "Btn_Pause") {
					child.gameObject.SetActive(false);
					}
				if(child.gameObject.name == "LevelComplete") {
					child.gameObject.SetActive(true);
				}
			}
		if (joyEnabled) {
			_joy1.visible = false;
		}
	}
	#endregion

	#region button_callback

	private Transform _starT;
    private UILabel _starsLabel;
    
	/// <summary>
	/// Wraps the group index. With 4 groups, group 3 plus 1 gives 0 and group 0 minus 1 gives 3.
	/// Any index past the end goes to 0 and any negative one to the last group.
	/// </summary>
	public void GroupChange(int dir){
		int max = levelBtnGroups.Length;
		int tmp = this._currentBtnGroup + dir;
		this._currentBtnGroup = tmp >= max ? 0 : tmp;
		if(this._currentBtnGroup < 0){
			this._currentBtnGroup = max - 1;
		}
		int counter = -1;
		foreach(GameObject levelBtnGroup in levelBtnGroups ){
			counter++;
			if( counter != this._currentBtnGroup){
				levelBtnGroup.SetActive (false);
			}else{
				levelBtnGroup.SetActive (true);
			}
		}

		// Looks up the stars label again by name before rewriting it for the new group, using the
		// same rule as Level_Select.
		foreach(Transform child in guiStates["Level_Select"].transform){
			if (child.gameObject.name == "Txt_Stars_Needed") {
				_starT = child;
                _starsLabel = _starT.gameObject.GetComponent<UILabel> ();
			}
		}
		int starsNeeded = SettingsManager.Instance.groupStarsNeeded -  GameData.Instance.starsInGroups[this._currentBtnGroup];
		string starInfo = string.Empty;
		if (starsNeeded > 0 && _currentBtnGroup < levelBtnGroups.Length-1) {
			starInfo = Localization.Get ("goal");
			starInfo = starInfo.Replace ("#count", starsNeeded.ToString ());
			if (starsNeeded == 1) {
				starInfo = starInfo.Replace ("#star", Localization.Get ("star"));
			} else {
				starInfo = starInfo.Replace ("#star", Localization.Get ("stars"));
			}
		}
        _starsLabel.text = starInfo;
		if (GameData.Instance.Unlimited == 1) {
            _starsLabel.text = string.Empty;
		}
		this.gameObject.BroadcastMessage("UpdateGUI", SendMessageOptions.DontRequireReceiver);
	}


	/// <summary>
	/// Set by the load callback and cleared when shown, so each loaded interstitial is shown at
	/// most once.
	/// </summary>
	private bool _interstitialLoaded = false;
	private bool _cbInterstitialCached = false;
	void OnInterstitialLoaded(){
		this._interstitialLoaded = true;
	}
	//android
	public void ShowInterstitial(string state){
		if (this._interstitialLoaded){
			AndroidAdMobController.Instance.ShowInterstitialAd ();
				_interstitialLoaded = false;
				this._lastAdState = state;
		}
	} 

	void OnInterstitialClosed () {
		AndroidAdMobController.Instance.LoadInterstitialAd();
	}
	#endregion

	#region private void
	/// <summary>
	/// Hides every stored non-null panel, cancels a pending rewarded video and the Title countdown,
	/// hides the banner and keeps it from popping up on load, and hides the joystick. The two
	/// resets sit inside the loop but have the same effect as running once.
	/// </summary>
	private void ResetGuiState(bool resetBG = false){
		foreach(KeyValuePair<string, GameObject>tmpGuiState in guiStates){
			if(tmpGuiState.Value){
				tmpGuiState.Value.SetAllActive(false);
			}
			_waitingForVideo = false;
			_timerForTitle = - 1;
		}
		if (this._banner1 != null) {
			this._banner1.Hide();
			this._banner1.ShowOnLoad = false;
		}
		 
            _joy1.visible = false;
	}
	#endregion
	#region scripting public methods
	public void OpenLevelButtons(){
		this.gameObject.BroadcastMessage("OpenButton", SendMessageOptions.DontRequireReceiver);
	}

    /// <summary>
    /// Two-step load: it shows "loading" now, and Update opens nextLevel once 0.5 s of real time
    /// has passed.
    /// </summary>
    public void NewLevel(int level, bool reload = false)
    {
		nextLevel = level;
		this.SetGUIState("loading");
		this.loadLevelTime = Time.realtimeSinceStartup + 0.5f;
		this.oncePlayed = true;
    }

    /// <summary>
    /// Reloads the current level through the same delayed path.
    /// </summary>
    public void RestartLevel()
    {
        this.NewLevel(GameManager.CurrentLevel,true);
        
    }

	/// <summary>
	/// Builds the restart-method panel without changing _state. Vector3.zero stands for "no
	/// checkpoint", which hides Btn_From_CheckPoint.
	/// </summary>
	public void OpenRestart(){
		this.ResetGuiState (false);
		guiStates ["RestartMethod"].SetActive (true);
		bool lastGoodPosEmpty = false;

		if (LevelMain.Instance.LastGoodPosition == Vector3.zero) {
			lastGoodPosEmpty = true;
		}
		
		foreach (Transform child in guiStates ["RestartMethod"].transform) {
			if (lastGoodPosEmpty && child.name == "Btn_From_CheckPoint") {
					continue;
			}
			// MoreCoins is hidden for Unlimited, for coins above the cap, or when out of coins
			// while a checkpoint exists. WatchMovie is shown only with no coins.
			if ((GameData.Instance.Unlimited == 1 || ScoreManager.Instance.Coins > SettingsManager.Instance.CoinsCap || (ScoreManager.Instance.Coins <= 0 && !lastGoodPosEmpty)) && 
				child.name == "MoreCoins") {
				continue;
			}
			if (child.name == "WatchMovie" && ScoreManager.Instance.Coins > 0) {
				continue;
			}
			child.gameObject.SetActive (true);
		}

		// Out of coins with a checkpoint hides every CheckPoint button. Having coins re-enables
		// them and resets their tint to white.
		if (ScoreManager.Instance.Coins <= 0 && !lastGoodPosEmpty) {
			UIButton[] btns = guiStates ["RestartMethod"].GetComponentsInChildren<UIButton> ();
			foreach (UIButton btn in btns) {
				if (btn.name.IndexOf ("CheckPoint") > -1) {
					btn.gameObject.SetActive (false);
				}
			}
		} else if (ScoreManager.Instance.Coins > 0) {
			UIButton[] btns = guiStates ["RestartMethod"].GetComponentsInChildren<UIButton> ();
			foreach (UIButton btn in btns) {
				if (btn.name.IndexOf ("CheckPoint") > -1) {
						btn.SetState (UIButtonColor.State.Normal, true);
						btn.isEnabled = true;
                        UISprite[] sprites = btn.GetComponentsInChildren<UISprite>();
                        foreach (var sprite in sprites)
                        {
                            sprite.color = Color.white;
                        }
				}
			}

		}
		// ResetGuiState hid the coin display, so it is shown again here.
		this.ShowCoins (true);
	}
      //call from button control
        public void ContinueLevel()
        {
            GameManager.Instance.OnEvent(GameManager.Events.UnPause);
            this.SetGUIState("Level_Run");
        }

	/// <summary>
	/// With 15 levels per group, opening level 15 gives currGr 1. The player goes to the select
	/// screen with that level previewed when its group is above topOpenGroup or the level is still
	/// locked (stars -1), unless Unlimited. Otherwise the level opens directly.
	/// </summary>
	public void ContinueNextLevel(int openLv){
		int lastGr = (openLv - 1) / (SettingsManager.Instance.LevelCount / levelBtnGroups.Length);
		int currGr = openLv / (SettingsManager.Instance.LevelCount / levelBtnGroups.Length);
		if (lastGr <= currGr && (GameData.Instance.topOpenGroup < currGr || GameData.Instance.LevelStars[openLv] == -1) && GameData.Instance.Unlimited != 1) {
			GameManager.LevelPreviewed = openLv;
			this.TriggerEvent ("goSelect");
		} else {
			Instance.TriggerEvent ("openLevel", openLv);
		}
	}

	/// <summary>
	/// Refreshes the count whenever the display is shown.
	/// </summary>
	public void ShowCoins(bool show){
		guiStates ["Coins"].SetAllActive( show);
		if (show) {
			UpdateCoins ();
		}

	}
	public void UpdateCoins(){
		int coinsInt = ScoreManager.Instance.Coins;
		string coinsString = coinsInt.ToString ();
		// 999 coins is shown as the infinity sign.
		if (coinsInt == 999) {
			coinsString = "∞";
		}
		_coins.text = coinsString;
	}

	/// <summary>
	/// Replays the first TweenScale under the coin display.
	/// </summary>
	public void AnimateCoin(){
		TweenScale ts = guiStates ["Coins"].GetComponentInChildren< TweenScale > ();
		if (ts != null) {
			ts.enabled = true;
			ts.ResetToBeginning ();
			ts.PlayForward ();
		}
	}

	/// <summary>
	/// Returns to the state saved when the store opened. That call's reset already hides the store
	/// panel. Then the game is unpaused.
	/// </summary>
	public void DoCloseStore(){
		SetGUIState (_lastState);
		this.CloseStore ();
		GameManager.Instance.OnEvent (GameManager.Events.UnPause);
	}
	private void CloseStore(){
		guiStates ["Store"].SetAllActive( false);
	}

	/// <summary>
	/// With ads, the two coin packs and the video button are enabled only while coins are not above
	/// the cap. Without ads, those items are hidden, the unlimited offer is centred at y 0 and
	/// relabelled, and the empty list skips the enabling loop.
	/// </summary>
	public void OpenStore(){
		guiStates ["Store"].SetAllActive( true);
        string[] storeButtons;
        if (SKUHelper.HasAds()) {
			storeButtons = new string[]{"Btn_Buy_Coins_1","Btn_Buy_Coins_2","Btn_Rewarded_Video"};
			guiStates ["Store"].transform.FindChild ("Btn_Buy_Unlimited").FindChild ("Txt_free").gameObject.SetActive (false);
		}else{
			storeButtons = new string[]{};
			guiStates ["Store"].transform.FindChild ("Btn_Rewarded_Video").gameObject.SetActive (false);
			guiStates ["Store"].transform.FindChild ("Copy_Star_Reward").gameObject.SetActive (false);
			guiStates ["Store"].transform.FindChild ("Btn_Buy_Coins_1").gameObject.SetActive (false);
			guiStates ["Store"].transform.FindChild ("Btn_Buy_Coins_2").gameObject.SetActive (false);
			guiStates ["Store"].transform.FindChild ("Txt_Buy_Coins").gameObject.SetActive (false);
			guiStates ["Store"].transform.FindChild ("Btn_Buy_Unlimited").FindChild ("Txt_Buy_Coins_Head").gameObject.GetComponentInChildren<UILabel> ().text =
			"Endless Coins \n+ All Level Opened";
			Transform tmpTrans = guiStates ["Store"].transform.FindChild ("Btn_Buy_Unlimited");
			tmpTrans.SetLocaly (0);
			tmpTrans.FindChild("Txt_Best_Value").gameObject.SetActive (false);
		}

		bool enabled = true;
		if (ScoreManager.Instance.Coins > SettingsManager.Instance.CoinsCap) {
			enabled = false;
		}

		foreach (string storeButton in storeButtons) {
			(guiStates ["Store"].transform.Find (storeButton)).gameObject.GetComponentInChildren<UIButton> ().isEnabled = enabled;
		}
	}

	/// <summary>
	/// Passes the item id straight to the billing manager.
	/// </summary>
	public void BuyItem(string item){
		Debug.Log ("Buy " + item);
		GameBillingManager.purchase (item);
	}
	/// <summary>
	/// Only logs the id.
	/// </summary>
	public void Advertise(int id){
		Debug.Log ("Id to advertise "+ id);
	}

	/// <summary>
	/// Writes rate state 99; CheckOpenPopUp's below-99 rule then never opens the rating popup
	/// again.
	/// </summary>
	public void OpenRate(){
		Application.OpenURL("market://details?id=de.raltenex.labyrinthone");
		this.ClosePopUp();
		GameData.Instance.WriteRate(99);
	}
	/// <summary>
	/// Writes the current rate state back unchanged and closes the popup.
	/// </summary>
	public void CloseNoRate(){
		int ratestate = GameData.Instance.RateState;
		GameData.Instance.WriteRate (ratestate);
		this.ClosePopUp ();
	}

	/// <summary>
	/// Shows on turns 0, 3, 6 and so on: turn 0 yes, 1 no, 2 no, 3 yes. The counter rises on every
	/// call except when ads are off, which returns early.
	/// </summary>
	public bool CheckShowInterStitial(){
		if (GameData.Instance.ShowAds == 0)  {
			return false;
		}
		bool show = false;
		int currTurn = GameData.Instance.ShowNextAds;
		if (currTurn == 0 || (currTurn % 3) == 0) {
			show = true;
		}
		GameData.Instance.ShowNextAds++;
		Debug.Log ("Show ###################### " + show);
		return show;
	}


	/// <summary>
	/// The popup opens at RateState 1 and at 10, 20 up to 90. The counter is incremented and saved
	/// on every call, so after 99 it moves to 100 and higher without showing the popup.
	/// </summary>
	private bool CheckOpenPopUp(){
		bool opened = false;
		int currTurn = GameData.Instance.RateState;
        if (currTurn == 1 || ( (currTurn % 10 == 0) && currTurn != 0 && currTurn < 99 ) ) {
			guiStates ["PopUp"].SetAllActive( true);
			opened = true;
		}



		if (SettingsManager.Instance.InterstitialNetwork == "admob" && opened && GameData.Instance.ShowAds == 1) {
			if (this._banner1 == null) {
				this._banner1 = AndroidAdMobController.Instance.CreateAdBanner (TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER);
			} else {
				this._banner1.Show ();
			}
		}
		currTurn++;
		GameData.Instance.WriteRate (currTurn);
		return opened;
	}

	private void ClosePopUp(){
		guiStates ["PopUp"].SetAllActive( false);
	}

	bool _showGetFull = false;

	/// <summary>
	/// Lets the Android back key work again after the GetFull lock.
	/// </summary>
	public void EndShowGetFull(){
		this._locked = false;
	}

	/// <summary>
	/// Records the previewed level so Level_Select later opens its group. The state switch hides
	/// everything first, then DisplayPreview fills the panel.
	/// </summary>
	public void OpenPreview(int id){
		GameManager.LevelPreviewed = id;
		GUIRoot.Instance.SetGUIState ("Level_Preview");
		this.DisplayPreview (id);
	}

	/// <summary>
	/// Loads "previews/" plus the level name from Resources and sets the UV rect to y 0.25, height
	/// 0.75, which shows the upper three quarters. For a group above topOpenGroup the
	/// rewarded-video button is hidden; otherwise Txt_OpenOtherStages is hidden.
	/// </summary>
	private void DisplayPreview(int id){
		guiStates ["Level_Preview"].SetAllActive( true);
		UITexture _guiPreview = guiStates["Level_Preview"].GetComponentInChildren<UITexture>();
		string name = SettingsManager.Instance.LevelData [id].levelName;
		Texture img = Resources.Load ("previews/" + name) as Texture;
		Rect _tmpRect = _guiPreview.uvRect;
		_tmpRect.height = .75f;
		_tmpRect.y = .25f;
		_guiPreview.uvRect = _tmpRect;
		_guiPreview.mainTexture = img;

		int previewGroup = id / (SettingsManager.Instance.LevelCount / levelBtnGroups.Length);
		if (previewGroup > GameData.Instance.topOpenGroup) {
			foreach(Transform child in guiStates["Level_Preview"].transform){
				if(child.gameObject.name == "Btn_Rewarded_Video") {
					child.gameObject.SetActive(false);
				}
			}
		} else {
			foreach(Transform child in guiStates["Level_Preview"].transform){
				if(child.gameObject.name == "Txt_OpenOtherStages") {
					child.gameObject.SetActive(false);
				}
			}
		}
	}
	private void DisplayRandomPreview(){
		UITexture _guiPreview = guiStates["Level_Win"].GetComponentInChildren<UITexture>();

		// The integer Random.Range excludes its maximum. With freeLevel 9 and 60 levels, indices
		// 10 to 59 are picked and shown as levels 11 to 60.
		int rndInt = UnityEngine.Random.Range(SettingsManager.Instance.freeLevel + 1,SettingsManager.Instance.LevelData.Length);
		string name = SettingsManager.Instance.LevelData[rndInt].levelName;
		Texture img = Resources.Load ("previews/" + name) as Texture;
		Rect _tmpRect = _guiPreview.uvRect;
		_tmpRect.height = .75f;
		_tmpRect.y = .25f;
		_guiPreview.uvRect = _tmpRect;
		_guiPreview.mainTexture = img;
		string preview_txt = Localization.Get("preview");
		UILabel tmpObj = guiStates["Level_Win"].transform.FindChild("Txt_Preview").gameObject.GetComponent<UILabel>();
		tmpObj.text = "Level "+ (rndInt + 1).ToString () + " "+ preview_txt;
	}
	/// <summary>
	/// Returns to the state saved before the preview, hides the preview panel, and unpauses.
	/// </summary>
	public void DoClosePreview(){
		SetGUIState (_lastState);
		this.ClosePreview ();
		GameManager.Instance.OnEvent (GameManager.Events.UnPause);
	}

	private void ClosePreview(){
		guiStates ["Level_Preview"].SetAllActive( false);
	}

	/// <summary>
	/// Places the checkboxes panel at the given local y. BG is hidden only at the default y of 0.
	/// </summary>
	private void OpenCheckboxes(float t_yPos = 0f){
		guiStates ["Checkboxes"].SetActive( true);
		Vector3 temppos = guiStates ["Checkboxes"].transform.localPosition;
		temppos.y = t_yPos;
		guiStates ["Checkboxes"].transform.localPosition = temppos;
		foreach(Transform child in guiStates["Checkboxes"].transform){
			child.gameObject.SetActive(true);
			if(child.gameObject.name == "BG" && t_yPos == 0f){
				child.gameObject.SetActive(false);
			}
		}

	}
	private void CloseCheckboxes(){
		guiStates ["Checkboxes"].SetAllActive( false);
	}



    /// <summary>
    /// Shows an ad from the default zone only if one is ready.
    /// </summary>
    public void ShowAd()
	{
		Debug.Log ("Show Ad");
        if (Advertisement.isReady())
        {
            // Show with the default Zone.
            Advertisement.Show();
		}
    }


	/// <summary>
	/// Polled from Update while _waitingForVideo is set. Once the rewarded zone is ready it shows
	/// the ad with game pausing off and clears the flag, so Update returns to its normal work.
	/// </summary>
	public void WaitForAd()
	{
		Debug.Log ("Show Rewarded Ad");
		if (Advertisement.isReady ("rewardedVideoZone")) {
			ShowOptions options = new ShowOptions();
			options.resultCallback = RewardFinished;
			options.pause = false;
			Advertisement.Show("rewardedVideoZone",options);
			_waitingForVideo = false;
		}
	}

	/// <summary>
	/// A reward is granted only for Finished. "coins" gives one coin, "level" opens the requested
	/// level, and "continue" resumes from the checkpoint. The store or preview is closed for the
	/// coins or level target whatever the result, and the target is then cleared.
	/// </summary>
	void RewardFinished(ShowResult result){

		switch (result)
		{
			case ShowResult.Finished:
				Debug.Log("The ad was successfully shown.");

				if (this.rewardedTarget == "coins"){
					ScoreManager.Instance.IncreaseCoins (1);
					Instance.AnimateCoin ();
				}else if (this.rewardedTarget == "level"){
					GameData.Instance.OpenRequestedLevel ();
				}else if (this.rewardedTarget == "continue"){
					GameManager.Instance.OnEvent(GameManager.Events.LevelRunFromCheckpointDirectly);
				}
                Analytics.gua.sendEventHit("Reward", "SingleReward", "finished");
				this.rewardFinished++;
				break;
			case ShowResult.Skipped:
				Debug.Log("The ad was skipped before reaching the end.");
				break;
			case ShowResult.Failed:
				Debug.LogError("The ad failed to be shown.");
				break;
		}
		if (this.rewardedTarget == "coins") {
			this.DoCloseStore ();
		} else if (this.rewardedTarget == "level") {
			this.DoClosePreview ();
		}
		this.rewardedTarget = string.Empty;
	}

	private bool _waitingForVideo = false;
	/// <summary>
	/// Chooses what RewardFinished grants; values other than "coins", "level" or "continue" grant
	/// nothing.
	/// </summary>
	public string rewardedTarget = string.Empty;

	/// <summary>
	/// Count of finished rewarded videos, reported to analytics when quitting from Title.
	/// </summary>
	private int rewardFinished = 0;

	/// <summary>
	/// One banner, created on first need, reshown by later states and hidden by every
	/// ResetGuiState.
	/// </summary>
	private GoogleMobileAdBanner _banner1;

	/// <summary>
	/// Stores 1 when the toggle is on and 0 when it is off.
	/// </summary>
	public void toggleAnalytics(){
		int _use = 0;
		Debug.Log (this._analytics.value);
		if (this._analytics.value) {
			_use = 1;
		}
		GameData.Instance.UseAnalytics = _use;
	}
	#endregion
}
