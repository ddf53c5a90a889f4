/*
 * Keeps the player's progress in PlayerPrefs under keys ending in Main.PrefSuffix. Stars, best
 * scores and play counts are stored per level as 'x'-separated integer strings; coins, the
 * unlimited flag, ad and analytics settings, rate state, difficulty and a launch counter are
 * stored as single values. Init must run before the arrays are used: it migrates old saves, loads
 * each value or writes its default, works out open levels and groups, and starts the analytics
 * timers and billing. Stars use -1 for a locked level and 0 for an open level with none earned.
 * Every star change is saved through WriteStars, which first recomputes group totals and may
 * unlock the next group.
 */
using UnityEngine;
using System.Collections;

public class GameData : MonoBehaviour
{
	/// <summary>
	/// Cached by the Instance getter; Awake does not set it.
	/// </summary>
	private static GameData _instance;
	string _playedLevelKey = "AllPlayedLevel";
	/// <summary>
	/// Times each level has been played, indexed by level; ReadPlayedLevel sizes it to LevelCount.
	/// </summary>
	int[] _playedLevel;
	
	/// <summary>
	/// Per-level score, where 0 means none yet; UpdateScore keeps the lowest nonzero value.
	/// </summary>
	int[] _levelScores;
	public int[] LevelScores
	{
		get
		{
			return _levelScores;
		}
	}
	string scoreKey = "Scores";
	
	/// <summary>
	/// Per-level stars: -1 locked, 0 open with none earned, above 0 the stars earned.
	/// </summary>
	int[] _levelStars;
	public int[] LevelStars
	{
		get
		{
			return _levelStars;
		}
	}
	string starKey = "Stars";
	
	public string[] debugList;

	int _plays;
	/// <summary>
	/// Guards the timed analytics coroutines so that a second Init, as from ClearScores, does not
	/// start them again.
	/// </summary>
	bool _living;
	int _unlimited;
	int _highestOpenLevel;
	
	int _groupCount;
	/// <summary>
	/// Levels per group: group g covers indexes g*groupSize through g*groupSize+groupSize-1.
	/// </summary>
	public static int groupSize = 6;
	
	public int topOpenGroup;
	
	/// <summary>
	/// Sum of the positive stars in each group, rebuilt by UpdateStarsInGroups.
	/// </summary>
	public int[] starsInGroups;
	
	int _rate = -9; //default = -9
	int _showNextAds = -4; // default = -4
	int _showAds = 1; // default = 1 

	int _useAnalytics; // 1 - true
	string _coinKey = "Coins";
	string _playsKey = "PlayCounter";
	string _unlimitedKey = "Unlimited";
	string _analyticsKey = "Analytics";

	public int RateState {
		set { _rate = value; }
		get { return _rate; }
	}
	public int ShowNextAds {
		set { _showNextAds = value; }
		get { return _showNextAds; }
	}
	
	public int ShowAds {
		set { _showAds = value; }
		get { return _showAds; }
	}
	
	public int Plays {
		get { return _plays; }
	}
	
	public int Unlimited {
		get { return _unlimited; }
	}
	
	public int HighestOpenLevel {
		get { return _highestOpenLevel; }
	}
	
	public int UseAnalytics {
		get { return _useAnalytics; }
		set { _useAnalytics = value; WriteAnalytics (); }
	}

	/// <summary>
	/// Looks the component up in the scene on first use and caches it; it stays null while no
	/// GameData exists.
	/// </summary>
	public static GameData Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType (typeof(GameData)) as GameData;
			}
			
			return _instance;
		}
	}
	
	void Awake ()
	{
		Debug.Log ("GameData Awake");
		 // Keeps this object across scene loads, so the data loaded by Init survives level
		 // changes.
		 DontDestroyOnLoad (this);	
		
	}
	
	public void Init ()
	{
		Debug.Log ("GameData Init");
		// Integer division: 40 levels in groups of 6 give 6 groups, and levels 36 to 39 belong to
		// none.
		_groupCount = SettingsManager.Instance.LevelCount / groupSize;
		starsInGroups = new int[_groupCount];
		// Runs first because a migration may delete the data keys, so the reads below recreate
		// them from defaults.
		bool updating = ReadReleaseVersion ();

		// With unlimited set, DisableAds stores ShowAds as 0, which ReadShowAds then reads back.
		ReadUnlimited ();

		ReadAnalytics ();

		ReadShowAds (); // read before the levels
		ReadCoins ();

		ReadPlayedLevel ();
		ReadScores ();
		ReadStars ();
		
		// Only after a migration, and only once stars are loaded, because it overwrites the first
		// 25 entries.
		if(updating)OpenSomeLevel ();
		FindHighestOpenLevel ();

		ReadRate ();
		ReadPlayCounter ();

		if(!_living){
			_living = true;
			StartCoroutine(StartLiving5());
			StartCoroutine(StartLiving30());
			StartCoroutine(StartLiving60());
		}

		// Billing is set up only for SKUs that have ads.
		if(SKUHelper.HasAds() == true){
			GameBillingManager.init ();
		}
	}
	
	/// <summary>
	/// Counts one play of t_Level, reports its first play to analytics and saves the counts at
	/// once; t_Level must lie within LevelCount.
	/// </summary>
	public void CheckPlayedLevel (int t_Level)
	{
		int l_times = _playedLevel[t_Level];
		if(l_times == 0){
			Analytics.Instance.OnLevelFirstPlay (t_Level.ToString ());
		}
		_playedLevel [t_Level] ++;
		
		WritePlayedLevel (false);
	}
	
	void ReadPlayedLevel ()
	{
		_playedLevel = new int[SettingsManager.Instance.LevelCount];

		// A fresh install writes an all-zero string, such as "0x0x0" for three levels.
		if (!PlayerPrefs.HasKey (_playedLevelKey + Main.PrefSuffix)) {
			WritePlayedLevel (true);	
		} else {
			string l_played = PlayerPrefs.GetString (_playedLevelKey + Main.PrefSuffix);
			char[] delimiter = new char[]{'x'};
			string[] words = l_played.Split (delimiter);
			
			int len = words.Length;
			// Stored entries fill from index 0, and entries past the stored count stay 0.
			for (int i=0; i<len; i++) {
				string word = words [i];
				_playedLevel [i] = System.Convert.ToInt32 (word);
			}
		}
	}
	
	/// <summary>
	/// Joins the counts with 'x' and no trailing separator; when init is true, each entry is zeroed
	/// first.
	/// </summary>
	void WritePlayedLevel (bool init)
	{
		string l_dump = string.Empty;
		
		int len = _playedLevel.Length;
		for (int i=0; i<len; i++) {
			if(init)
			{
				_playedLevel [i] = 0;
			}
			l_dump += _playedLevel [i].ToString ();
			if (i < len - 1) {
				l_dump += "x";
			}
		}
		
		PlayerPrefs.SetString (_playedLevelKey + Main.PrefSuffix, l_dump);	
		PlayerPrefs.Save ();
	}
	

//========================= living 5/30/60 sec =================================
	IEnumerator StartLiving5(){
		// Each timer sends a single behavior event once that many seconds have passed since Init
		// started it.
		yield return new WaitForSeconds (5);

		Analytics.gua.sendEventHit ("Behavior", "StartUp", string.Empty, -1);

	}

	IEnumerator StartLiving30(){
		yield return new WaitForSeconds (30);

		Analytics.gua.sendEventHit ("Behavior", "half_Minute", string.Empty, -1);


	}

	IEnumerator StartLiving60(){
		yield return new WaitForSeconds (60);

		Analytics.gua.sendEventHit ("Behavior", "Minute", string.Empty, -1);

	}

//========================= release changes =================================
	public bool ReadReleaseVersion ()
	{
		// Returns true only for a save that has stars but no release version key; that save's data
		// keys are deleted. Either way the current releaseVersion is then stored, so this path
		// runs once.
		bool ret = false;
		if (!PlayerPrefs.HasKey ("ReleaseVersion" + Main.PrefSuffix)) {
			if (PlayerPrefs.HasKey (starKey + Main.PrefSuffix)) {
				UpdateTo33 ();
				ret = true;
			}
			WriteReleaseVersion ();
		}
		return ret;
	}
	
	public void WriteReleaseVersion ()
	{
		PlayerPrefs.SetInt ("ReleaseVersion" + Main.PrefSuffix, SettingsManager.Instance.releaseVersion);	
		PlayerPrefs.Save ();
	}
	
	public void OpenNextLevel (int tCurrentHighest)
	{
		// Nothing changes at the last level or when the next level is already open. With the
		// highest at 4, level 5 goes from -1 to 0 and becomes the highest.
		if (tCurrentHighest < _levelStars.Length - 1) {
			int l_newHighest = tCurrentHighest + 1;
			if (_levelStars [l_newHighest] == -1) {
				_levelStars [l_newHighest] = 0;
				_highestOpenLevel = l_newHighest;

				WriteStars ();
			}
		}
	}
	
	public void OpenHighestLevel ()
	{
		OpenNextLevel (_highestOpenLevel);
	}
	
	public void OpenRequestedLevel ()
	{
		// Opens the previewed level without moving _highestOpenLevel.
		int l_requested = GameManager.LevelPreviewed;
	
		if (_levelStars [l_requested] == -1) {
			_levelStars [l_requested] = 0;
			WriteStars ();
		}
	}
	
	public void OpenSomeLevel ()
	{
		// Gives levels 0 through 24 two stars each, so LevelCount must be at least 25.
		for (int i = 0; i<25; i++) {
  			_levelStars [i] = 2; 
			WriteStars ();
		}
	}
	
	void ReadCoins ()
	{
		Debug.Log ("Reading coins");

		// When no key exists, ScoreManager's starting coin amount is stored.
		if (!PlayerPrefs.HasKey (_coinKey + Main.PrefSuffix)) {
			ScoreManager.Instance.InitCoins ();
			WriteCoins ();
		} else {
			ScoreManager.Instance.Coins = PlayerPrefs.GetInt (_coinKey + Main.PrefSuffix);
		}
	}
	
	public void WriteCoins ()
	{
		Debug.Log ("writing coins");
		PlayerPrefs.SetInt (_coinKey + Main.PrefSuffix, ScoreManager.Instance.Coins);
		PlayerPrefs.Save ();
	}
	
	void ReadUnlimited ()
	{
		if (PlayerPrefs.HasKey (_unlimitedKey + Main.PrefSuffix)) {
			_unlimited = PlayerPrefs.GetInt (_unlimitedKey + Main.PrefSuffix);
			if (_unlimited == 1) {
				DisableAds ();
				ScoreManager.Instance.MaxCoins ();
			}
		} else {
			_unlimited = 0; // default setting for fresh installation
		}
	}
	
	void ReadAnalytics ()
	{		
		if(PlayerPrefs.HasKey(_analyticsKey + Main.PrefSuffix)){
			_useAnalytics = PlayerPrefs.GetInt (_analyticsKey + Main.PrefSuffix);
		}else{
			// Analytics counts as on (1) until a value is stored.
			_useAnalytics = 1;
		}
	}
	void WriteAnalytics(){
		PlayerPrefs.SetInt (_analyticsKey + Main.PrefSuffix, _useAnalytics);
		// Any stored value other than 1 counts as opted out.
		Analytics.setPlayerPref_disableAnalyticsByUserOptOut(_useAnalytics != 1);
	}
	public void EnableUnlimited (bool fromPurchase = false)
	{
		// Stores the flag, turns ads off, maxes coins, sets rate state to 99 and opens the level
		// buttons; a purchase also sends a commerce event tagged with the current level.
		PlayerPrefs.SetInt (_unlimitedKey + Main.PrefSuffix, 1);
		_unlimited = 1;
			DisableAds ();
		ScoreManager.Instance.MaxCoins ();
		
		Instance.WriteRate (99);
		GUIRoot.Instance.OpenLevelButtons ();

		if (fromPurchase) {
			Analytics.gua.sendEventHit("Commerce", "Unlimited", GameManager.CurrentLevel.ToString(), -1);
		}
	}
	
	void ReadShowAds ()
	{
		Debug.Log ("Reading ShowAds");
		// Without an ads SKU, ShowAds is forced to 0 and never read from or written to prefs.
		if (SKUHelper.HasAds() == false){
			_showAds = 0;
			return;
		}
		
		if (PlayerPrefs.HasKey ("ShowAds" + Main.PrefSuffix)) {		
			_showAds = PlayerPrefs.GetInt ("ShowAds" + Main.PrefSuffix);
		} else {
			_showAds = 1;
		}
	}
	
	public void WriteShowAds ()
	{
		Debug.Log ("writing ShowAds");
		if (SKUHelper.HasAds() == false){
			return;
		}
		
		PlayerPrefs.SetInt ("ShowAds" + Main.PrefSuffix, _showAds);
		PlayerPrefs.Save ();
	}
	
	public void DisableAds ()
	{
		_showAds = 0;
		WriteShowAds ();
	}
	
	void ReadStars ()
	{
		readLevelStars ();
		
		if (_levelStars.Length == 0 && _levelStars.Length < SettingsManager.Instance.LevelCount) {
			_levelStars = new int[SettingsManager.Instance.LevelCount];
			WriteStars ();
		}
	}
	
	void readLevelStars ()
	{
		if (!PlayerPrefs.HasKey (starKey + Main.PrefSuffix)) {
			_levelStars = new int[SettingsManager.Instance.LevelCount];
			InitStars ();
			WriteStars ();
		} else {
			string l_stars = PlayerPrefs.GetString (starKey + Main.PrefSuffix);
			char[] delimiter = new char[]{'x'};
			_levelStars = new int[SettingsManager.Instance.LevelCount];
			string[] words = l_stars.Split (delimiter);
			int len = words.Length;
			for (int i=0; i<len; i++) {
				string word = words [i];
				_levelStars [i] = System.Convert.ToInt32 (word);
			}
			
			
			// A shorter save is shifted one group up. With groupSize 6 and 30 levels, entries 0 to
			// 5 become 0, entries 6 to 23 take old entries 0 to 17, and entries 24 to 29 become
			// -1.
			if (len < _levelStars.Length) {
				int[] newStar = new int[SettingsManager.Instance.LevelCount];
				
				for (int i=0; i<SettingsManager.Instance.LevelCount; i++) {
					
					if (i < groupSize) {
						newStar[i] = 0;
					} else {
			newStar[i] = i < SettingsManager.Instance.LevelCount-groupSize ? _levelStars[i - groupSize] :-1;
						
					}
		}
				_levelStars = newStar;
				WriteStars ();
				
			} else {
				// The writes above run UpdateStarsInGroups themselves, so only this branch calls
				// it directly.
				UpdateStarsInGroups ();
			}
			
		}
	}
	
	void InitStars ()
	{
		int len = _levelStars.Length;
		for (int i=0; i<len; i++) {
			int star = -1;
			if (i<groupSize) {
				star = 0;
			}
			_levelStars [i] = star;
		}
		// A fresh star set starts with only group 0 open.
		topOpenGroup = 0;
	}
	
	public void UpdateStars ()
	{
		// Only raises the stored stars, so a worse result keeps the best earlier one.
		if (ScoreManager.Instance.LevelStatus > _levelStars [GameManager.CurrentLevel]) {
			_levelStars [GameManager.CurrentLevel] = ScoreManager.Instance.LevelStatus;
		}
		
		WriteStars ();
	}
	
	/// <summary>
	/// Replaces stars from an 'x'-separated string starting at level 0; levels past the end of the
	/// string keep their values.
	/// </summary>
	public void OverrideStars (string t_string)
	{
		char[] delimiter = new char[]{'x'};
		string[] words = t_string.Split (delimiter);
		int len = words.Length;
		for (int i=0; i<len; i++) {
			string word = words [i];
			_levelStars [i] = System.Convert.ToInt32 (word);
		}
		
		WriteStars ();
	}
	
	public void UpdateStarsInGroups ()
	{
		// Suppose groupStarsNeeded is 10 and group 0 holds 3,3,2,2,0,-1. The -1 is skipped, the
		// sum is 10, topOpenGroup becomes 1, and group 1 levels below freeLevel are opened.
		for (int i = 0; i < _groupCount; i++) {
			
			int startId = i * groupSize;
			int endId = startId + groupSize;
			
			starsInGroups [i] = 0;

			for(int s=startId; s<endId; s++){
				if (_levelStars[s] > 0)
					starsInGroups [i] += _levelStars [s];
			}

			if(starsInGroups [i] >= SettingsManager.Instance.groupStarsNeeded && i < _groupCount - 1)
			{
				topOpenGroup = i + 1;
				//reopen levels in the newly opened group
				startId = topOpenGroup * groupSize;
				endId = startId + groupSize;
				
				for (int l=startId; l<endId; l++) {
					int star = _levelStars[l];
					// Only levels below freeLevel are unlocked; later ones in the group stay at
					// -1.
					if (l < SettingsManager.Instance.freeLevel && star == -1) {
						_levelStars [l] = 0;
					}
				}
				
			}
		}
	}
	
	public string GetStarsString ()
	{
		string l_dump = string.Empty;
		
		// The last BonusCount entries are replaced by a single "0x". For stars [0,2,-1] with
		// BonusCount 1, the result is "0x2x0x".
		int len = _levelStars.Length - Main.Instance.BonusCount; // "none bonus"
		for (int i=0; i<len; i++) {
			l_dump += _levelStars [i].ToString ();
			l_dump += "x";
		}
		
		l_dump += "0x"; // "none bonus level"
		return l_dump;
	}
	
	void WriteStars ()
	{
		// Recomputing first keeps starsInGroups and topOpenGroup in step with each save, and any
		// levels it unlocks go into the same string.
		UpdateStarsInGroups ();
		
		string l_dump = string.Empty;
		int len = _levelStars.Length;
		for (int i=0; i<len; i++) {
			l_dump += _levelStars [i].ToString ();
			
				if (i < len - 1)
					l_dump += "x";
		}

		Debug.Log ("WriteStars " + l_dump);
		
		PlayerPrefs.SetString (starKey + Main.PrefSuffix, l_dump);	
		PlayerPrefs.Save ();
	}
	
	void FindHighestOpenLevel ()
	{
		// When unlimited, _highestOpenLevel keeps its previous value.
		if (_unlimited == 0) { // 1 - unlimited
			int l_len = SettingsManager.Instance.LevelCount;
			// The last open index wins, so stars [0,3,-1,0] give 3.
			for (int i = 0; i<l_len; i++) {
				if (_levelStars [i] > -1) {
					_highestOpenLevel = i;
				}
			}
			Debug.Log("_highestOpenLevel " + _highestOpenLevel);
		}
		Debug.Log("********************************************* _highestOpenLevel general " + _highestOpenLevel);
	}
	
	void ReadRate ()
	{
		// A missing key is filled with the current rate state, -9 on a fresh install.
		if (!PlayerPrefs.HasKey ("Rate" + Main.PrefSuffix)) {
			PlayerPrefs.SetInt ("Rate" + Main.PrefSuffix, _rate);
		} else {
			_rate = PlayerPrefs.GetInt ("Rate" + Main.PrefSuffix);
		}
	}
	
	public void WriteRate (int t_val)
	{
		PlayerPrefs.SetInt ("Rate" + Main.PrefSuffix, t_val);
		_rate = t_val;
	}
	
	public void ReadDifficulty ()
	{
		Debug.Log("GP ReadDifficulty");
		int l_diff;
		// Difficulty defaults to 1 and is stored before being passed to the GUI.
		if (!PlayerPrefs.HasKey ("Difficulty" + Main.PrefSuffix)) {
				l_diff = 1;
			PlayerPrefs.SetInt ("Difficulty" + Main.PrefSuffix, l_diff);
		} else {
			l_diff = PlayerPrefs.GetInt ("Difficulty" + Main.PrefSuffix);
		}
		GUIRoot.Instance.SetDifficulty (l_diff);
	}
	
	public void WriteDifficulty ()
	{
		PlayerPrefs.SetInt ("Difficulty" + Main.PrefSuffix, GameManager.Instance.Difficulty);
	}
	
	
	void ReadScores ()
	{
		readLevelScores ();
		
		if (_levelScores.Length == 0 && _levelScores.Length < SettingsManager.Instance.LevelCount) {
			_levelScores = new int[SettingsManager.Instance.LevelCount];
			WriteScore ();
		}
	}
	
	bool readLevelScores ()
	{
		if (!PlayerPrefs.HasKey (scoreKey + Main.PrefSuffix)) {	
			_levelScores = new int[SettingsManager.Instance.LevelCount];
			WriteScore ();
		} else {
			string l_bestScore = PlayerPrefs.GetString (scoreKey + Main.PrefSuffix);
			char[] delimiter = new char[]{'x'};
			string[] words = l_bestScore.Split (delimiter);
			_levelScores = new int[SettingsManager.Instance.LevelCount];
			int len = words.Length;
			for (int i=0; i<len; i++) {
				string word = words [i];
				_levelScores [i] = System.Convert.ToInt32 (word);
			}
			
			// Pads the missing levels with 0 and rewrites the string so it holds LevelCount
			// entries.
			if (words.Length < SettingsManager.Instance.LevelCount) {
				for (int i = words.Length; i<SettingsManager.Instance.LevelCount; i++) {
					_levelScores [i] = 0;
				}
				WriteScore ();
			}
		}
		return true;
	}
	
	void WriteScore ()
	{
		string l_dump = string.Empty;
		int len = _levelScores.Length;
		for (int i=0; i<len; i++) {
			l_dump += _levelScores [i].ToString ();
			
			if (i < len - 1)
				l_dump += "x";
		}
		
		PlayerPrefs.SetString (scoreKey + Main.PrefSuffix, l_dump);	
		PlayerPrefs.Save ();
	}
	
	void ReadPlayCounter ()
	{
		// Each Init adds one launch, so the first launch stores 1.
		if (!PlayerPrefs.HasKey (_playsKey + Main.PrefSuffix)) {
			_plays = 1;
		} else {
			_plays = (PlayerPrefs.GetInt (_playsKey + Main.PrefSuffix) + 1);
		}
		
		PlayerPrefs.SetInt (_playsKey + Main.PrefSuffix, _plays);
	}
	
	public void UpdateScore ()
	{
		// A 0 means no score yet; otherwise only a lower total replaces the stored one, so stored
		// 120 and a new 90 store 90.
		if (_levelScores [GameManager.CurrentLevel] == 0) {
			_levelScores [GameManager.CurrentLevel] = ScoreManager.Instance.TotalScore;
		} else if (ScoreManager.Instance.TotalScore < _levelScores [GameManager.CurrentLevel]) {
			_levelScores [GameManager.CurrentLevel] = ScoreManager.Instance.TotalScore;
		}
		
		WriteScore ();
	}
	
	public void ClearScores ()
	{
		// Deleting first makes Init rebuild every value from its defaults.
		DeleteKeys ();
		Init ();
	}
	
	public void DeleteKeys ()
	{	
		// The Rate and Analytics keys are left in place.
		PlayerPrefs.DeleteKey (scoreKey + Main.PrefSuffix);
		PlayerPrefs.DeleteKey (starKey + Main.PrefSuffix);
		PlayerPrefs.DeleteKey (_playedLevelKey + Main.PrefSuffix);
		PlayerPrefs.DeleteKey ("Difficulty" + Main.PrefSuffix);
		PlayerPrefs.DeleteKey (_coinKey + Main.PrefSuffix);
		PlayerPrefs.DeleteKey (_playsKey + Main.PrefSuffix);
		PlayerPrefs.DeleteKey (_unlimitedKey + Main.PrefSuffix);
		PlayerPrefs.DeleteKey ("ShowAds" + Main.PrefSuffix);
		PlayerPrefs.DeleteKey ("ReleaseVersion" + Main.PrefSuffix);
	}
	
	public void UpdateTo33 ()
	{
		// Removes only progress and the unlimited flag; coins, ads and difficulty are kept.
		DeleteDataKeys ();
	}
	
	public void DeleteDataKeys ()
	{	
		PlayerPrefs.DeleteKey (scoreKey + Main.PrefSuffix);
		PlayerPrefs.DeleteKey (starKey + Main.PrefSuffix);
		PlayerPrefs.DeleteKey (_playedLevelKey + Main.PrefSuffix);
		PlayerPrefs.DeleteKey (_unlimitedKey + Main.PrefSuffix);
	}
}
