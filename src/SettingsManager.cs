/*
 * Holds game-wide settings in one persistent Unity component. Some values are set in the
 * inspector, such as level data, coin values, colours, ad ids and the supported languages; the
 * per-level star thresholds are built in code. Other code reaches it through the static Instance
 * property, which returns an existing component in the scene or else spawns one from a prefab in
 * Resources. Awake keeps the object alive across scene loads, picks the localization language from
 * the OS language, fills the threshold table and loads the promo, policy and legal strings.
 * GetStarBorder and GetPromoText read that state, so they need Awake to have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SettingsManager : MonoBehaviour {

	/// <summary>
	/// Cached result of the Instance lookup; null until Instance is first read.
	/// </summary>
	private static SettingsManager _instance;

	public int DefaultCoins;

	public int CoinsCap;
	public string MY_BANNERS_AD_UNIT_ID = string.Empty;
	public string MY_INTERSTISIALS_AD_UNIT_ID = string.Empty;

	public LevelDescription[] LevelData;
	public int _levelCount;
	private string[] _promoText;
	public int freeLevel;
	public int[] _levelBests;
	public int _cubeStartPoints;

	/// <summary>
	/// For a serialized public field, this initializer is only a default; a value saved in the
	/// scene or prefab replaces it.
	/// </summary>
	public int groupStarsNeeded = 13;

	public int version;
	public int releaseVersion;
	public string Language;
	/// <summary>
	/// Null until Awake builds it, so reading starBorder or calling GetStarBorder before Awake
	/// fails.
	/// </summary>
	private Dictionary<string, List<int>> _starBorder;  // <2Star, 3Star>
	public float _scoreMultiFactor = 1.0f;

	public int LevelCount {
		get {
			return _levelCount;
		}
	}

	public int[] LevelBests {
		get {
			return _levelBests;
		}
	}

	public int CubeStartPoints {
		get {
			return _cubeStartPoints;
		}
	}

	public float ScoreMultiFactor {
		get {
			return _scoreMultiFactor;
		}
	}


	/// <summary>
	/// Yields -1 when the OS language name is not in languages, so callers must check before using
	/// it as an index.
	/// </summary>
	public int OsLanguageIndex
	{
		get {
			return Array.IndexOf(languages, Application.systemLanguage.ToString());
		}
	}

	// Inter
	public string InterstitialNetwork;

	public static SettingsManager Instance 
	{
		get 
		{
			// The scene search only runs while nothing is cached, so later reads cost one null
			// check.
			if (_instance == null) 
			{
				_instance = FindObjectOfType(typeof(SettingsManager)) as SettingsManager;
				if (_instance == null)
				{
					
					// Only reached when the scene has no SettingsManager; the prefab must sit in a
					// Resources folder under this exact name. Instantiating an active object runs
					// its Awake before the second search finds it.
					UnityEngine.Object prefab = Resources.Load("SettingsManager", typeof(GameObject));
					Instantiate(prefab);
					
					_instance = FindObjectOfType(typeof(SettingsManager)) as SettingsManager;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Hands out the live dictionary, not a copy, so a change made by a caller is seen by every
	/// other reader.
	/// </summary>
	public Dictionary<string, List<int>> starBorder {
		get {
			return _starBorder;
		}
	}


	/// <summary>
	/// Light grey: each RGB channel is 0.7 and alpha defaults to 1.
	/// </summary>
	public Color neutralColor = new Color(0.7f, 0.7f, 0.7f);
	public Color[] colors;
	public string[] languages;
	public int languageIndex = 0;
	public string PolicyText = string.Empty;
	public string LegalText = string.Empty;

	void Awake() {
		
		// Keeps this object when a new scene loads, so Instance stays valid and Instance does not
		// spawn the prefab again.
		DontDestroyOnLoad(this);
		
		Language = Application.systemLanguage.ToString ();
		
		Debug.Log(Language);
		
		_starBorder = new Dictionary<string, List<int>> ();
		
		// Keys are "level" plus a number, and each value has exactly two scores. For example
		// "level3" gives index 0 = 80 and index 1 = 40. In every entry here the first score is
		// larger than the second.
		_starBorder.Add("level1", new List<int> {68, 38});
		_starBorder.Add("level2", new List<int> {65, 22});
		_starBorder.Add("level3", new List<int> {80, 40});
		_starBorder.Add("level4", new List<int> {73, 43});
		_starBorder.Add("level5", new List<int> {75, 40});
		_starBorder.Add("level6", new List<int> {90, 60});
		_starBorder.Add("level7", new List<int> {90, 50});
		_starBorder.Add("level8", new List<int> {70, 40});
		_starBorder.Add("level9", new List<int> {75, 40});
		_starBorder.Add("level10", new List<int> {80, 50});
		_starBorder.Add("level11", new List<int> {75, 38});
		_starBorder.Add("level12", new List<int> {80, 46});
		// The keys jump from level12 to level21, so names such as "level13" have no entry.
		_starBorder.Add("level21", new List<int> {75, 31});
		_starBorder.Add("level22", new List<int> {34, 8});
		_starBorder.Add("level23", new List<int> {38, 6});
		_starBorder.Add("level24", new List<int> {32, 9});
		_starBorder.Add("level25", new List<int> {39, 9});
		_starBorder.Add("level26", new List<int> {40, 10});
		_starBorder.Add("level27", new List<int> {86, 51});
		_starBorder.Add("level28", new List<int> {95, 55});
		_starBorder.Add("level29", new List<int> {70, 35});
		_starBorder.Add("level30", new List<int> {105, 70});
		_starBorder.Add("level31", new List<int> {140, 90});
		_starBorder.Add("level32", new List<int> {55, 25});
		_starBorder.Add("level33", new List<int> {58, 23});
		_starBorder.Add("level34", new List<int> {100, 62});
		_starBorder.Add("level35", new List<int> {48, 18});
		_starBorder.Add("level36", new List<int> {90, 60});
		_starBorder.Add("level37", new List<int> {110, 46});
		_starBorder.Add("level38", new List<int> {83, 51});
		_starBorder.Add("level39", new List<int> {75, 39});
		_starBorder.Add("level40", new List<int> {37, 12});
		_starBorder.Add("level41", new List<int> {65, 27});
		_starBorder.Add("level42", new List<int> {31, 7});
		_starBorder.Add("level43", new List<int> {45, 10});
		_starBorder.Add("level44", new List<int> {55, 20});
		_starBorder.Add("level45", new List<int> {56, 22});
		_starBorder.Add("level46", new List<int> {120, 77});
		_starBorder.Add("level47", new List<int> {60, 25});
		_starBorder.Add("level48", new List<int> {80, 25});
		_starBorder.Add("level49", new List<int> {55, 19});
		_starBorder.Add("level50", new List<int> {85, 40});
		_starBorder.Add("level51", new List<int> {120, 70});
		_starBorder.Add("level52", new List<int> {60, 14});
		_starBorder.Add("level53", new List<int> {46, 16});
		_starBorder.Add("level54", new List<int> {48, 18});
		_starBorder.Add("level55", new List<int> {68, 33});
		_starBorder.Add("level56", new List<int> {90, 60});
		_starBorder.Add("level57", new List<int> {170, 80});
		_starBorder.Add("level58", new List<int> {73, 33});
		_starBorder.Add("level59", new List<int> {52, 21});
		_starBorder.Add("level60", new List<int> {60, 26});
		_starBorder.Add("level61", new List<int> {55, 22});
		_starBorder.Add("level62", new List<int> {140, 90});
		_starBorder.Add("level63", new List<int> {80, 60});
		_starBorder.Add("level64", new List<int> {32, 9});
		_starBorder.Add("level65", new List<int> {55, 18});
		_starBorder.Add("level66", new List<int> {32, 9});
		_starBorder.Add("level67", new List<int> {42, 18});
		_starBorder.Add("level68", new List<int> {75, 36});
		_starBorder.Add("level69", new List<int> {40, 8});
		_starBorder.Add("level70", new List<int> {42, 17});
		_starBorder.Add("level71", new List<int> {95, 54});
		_starBorder.Add("level72", new List<int> {38, 8});
		_starBorder.Add("level73", new List<int> {55, 11});
		_starBorder.Add("level74", new List<int> {45, 14});
		_starBorder.Add("level75", new List<int> {50, 12});
		_starBorder.Add("level76", new List<int> {40, 10});
		_starBorder.Add("level77", new List<int> {110, 70});
		_starBorder.Add("level78", new List<int> {47, 18});
		_starBorder.Add("level79", new List<int> {96, 56});
		_starBorder.Add("level80", new List<int> {55, 25});
		_starBorder.Add("level81", new List<int> {70, 34});
		_starBorder.Add("level82", new List<int> {70, 40});
		_starBorder.Add("level83", new List<int> {140, 90});
		_starBorder.Add("level84", new List<int> {110, 72});
		_starBorder.Add("level85", new List<int> {107, 57});
		_starBorder.Add("level86", new List<int> {72, 42});
		_starBorder.Add("level87", new List<int> {50, 19});
		_starBorder.Add("level88", new List<int> {90, 53});
		_starBorder.Add("level89", new List<int> {80, 30});
		_starBorder.Add("level90", new List<int> {80, 40});
		_starBorder.Add("level91", new List<int> {32, 4});
		_starBorder.Add("level92", new List<int> {65, 30});
		_starBorder.Add("level93", new List<int> {48, 16});
		_starBorder.Add("level94", new List<int> {49, 15});
		_starBorder.Add("level95", new List<int> {70, 40});
		_starBorder.Add("level96", new List<int> {45, 11});
		_starBorder.Add("level97", new List<int> {47, 12});
		_starBorder.Add("level98", new List<int> {33, 10});
		_starBorder.Add("level99", new List<int> {60, 20});
		_starBorder.Add("level100", new List<int> {50, 24});
		_starBorder.Add("level101", new List<int> {40, 10});
		_starBorder.Add("level102", new List<int> {50, 15});
		_starBorder.Add("level103", new List<int> {26, 4});
		_starBorder.Add("level104", new List<int> {65, 25});
		_starBorder.Add("level105", new List<int> {38, 9});
		_starBorder.Add("level106", new List<int> {85, 45});
		_starBorder.Add("level107", new List<int> {100, 59});
		_starBorder.Add("level108", new List<int> {60, 24});
		_starBorder.Add("level109", new List<int> {28, 4});
		_starBorder.Add("level110", new List<int> {160, 115});
		_starBorder.Add("level111", new List<int> {24, 14});
		_starBorder.Add("level112", new List<int> {24, 14});
		_starBorder.Add("level113", new List<int> {14, 10});
		_starBorder.Add("level114", new List<int> {20, 15});
		
		// Anhand des Systemlangueges entscheiden
		if (Array.IndexOf(languages, Language) == -1)
			Language = "English";
		
		// Must be set before the Localization.Get calls below so those strings come back in the
		// chosen language. The check above means the language is always one listed in languages,
		// or "English". languages must already be assigned, because Array.IndexOf throws on a null
		// array.
		Localization.language = Language;
		
		// Exactly three promo keys are loaded; GetPromoText draws only from this array.
		_promoText = new string[3];
		_promoText [0] = Localization.Get ("promo0");
		_promoText [1] = Localization.Get ("promo1");
		_promoText [2] = Localization.Get ("promo2");

		this.PolicyText = Localization.Get ("policytext");
		this.LegalText = Localization.Get ("legaltext");
	}

	public void Init() {
	}

	[Serializable]
	public class LevelDescription  
	{
		[HideInInspector]
		public int number;
		public string levelName;
		[HideInInspector]
		public bool flashLight;
		[HideInInspector]
		public bool keys;
		[HideInInspector]
		public bool bolts;
		[HideInInspector]
		public bool gems;
	}

	public List<int> GetStarBorder() {
		// Uses the current GameManager.LevelName as the key. A name without an entry, such as
		// "level13", throws KeyNotFoundException rather than returning null.
		return _starBorder[GameManager.LevelName];
	}

	public string GetPromoText () {
		// The integer Random.Range excludes its upper bound, so with three entries the index is 0,
		// 1 or 2.
		int random = UnityEngine.Random.Range (0, _promoText.Length);
		return _promoText [random];
	}

}
