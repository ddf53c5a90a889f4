// Stand-in for the scenes and prefabs of Unity's editor: builds the Loading, Main and level scenes with just the objects, names, tags and inspector values the game's scripts look up.
using System;
using System.Linq;
using UnityEngine;

public static class Scenes
{
	// The inspector value of LevelMain in the level scenes: how a level started alone brings Main in.
	public static GameManager.LevelTestModes LevelTestMode;
	public static string[] DarkLevels = { "level2" };
	// Levels without keys, gems and bolts, as a level that is tried alone in a test mode has (their pieces need Main's GameManager at Start).
	public static string[] PlainLevels = { "level3" };

	public static void Register()
	{
		LevelTestMode = GameManager.LevelTestModes.StartFullGame;
		EngineHost.RegisterScene("Loading", BuildLoading);
		EngineHost.RegisterScene("Main", BuildMain);
		// The mouse tilt board, a scene of its own: a board that carries Physic_Direction.
		EngineHost.RegisterScene("TiltBoard", () => Make("Board", null, typeof(Physic_Direction)));
		GameObject kugel = EngineHost.MakePrefab(Make("kugel", null, typeof(Rigidbody), typeof(SphereCollider)));
		GameObject shadow = EngineHost.MakePrefab(Make("shadow", null, typeof(MeshRenderer)));
		GameObject settings = (GameObject)Resources.Load("SettingsManager", typeof(GameObject));
		foreach (SettingsManager.LevelDescription level in settings.GetComponent<SettingsManager>().LevelData) {
			string name = level.levelName;
			EngineHost.RegisterScene(name, () => BuildLevel(name, kugel, shadow));
		}
	}

	static GameObject Make(string name, GameObject parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.parent = parent.transform;
		}
		foreach (Type t in components) {
			go.AddComponent(t);
		}
		return go;
	}

	static T Make<T>(string name, GameObject parent) where T : Component
	{
		return Make(name, parent, typeof(T)).GetComponent<T>();
	}

	static void Buttons(GameObject parent, params string[] names)
	{
		foreach (string name in names) {
			Make(name, parent, typeof(UIButton));
		}
	}

	// A button whose tap the game's button script handles, with its inspector values.
	static ButtonControl Control(string name, GameObject parent, ButtonControl.Functions function, string reward = "")
	{
		ButtonControl control = Make(name, parent, typeof(UIButton), typeof(ButtonControl)).GetComponent<ButtonControl>();
		control.function = function;
		control.reward = reward;
		return control;
	}

	static void BuildLoading()
	{
		Make("Loading", null, typeof(LoadMainLevel));
		Make("ExternalInfo", null, typeof(ExternalInfo));
	}

	static void BuildMain()
	{
		GameObject main = Make("Main", null, typeof(GameData), typeof(GameManager), typeof(ScoreManager));
		SoundManager sound = Make<SoundManager>("SoundManager", main);
		sound.gameObject.AddComponent<AudioSource>();
		sound.clips = new[] { "boltBrizzle", "gemhit", "harp", "unlock", "keypick", "winResult" }.Select(n => new AudioClip(n)).ToArray();
		Make("Analytics", main, typeof(Analytics));
		EasyJoystick joystick = Make<EasyJoystick>("Joystick", main);
		joystick.receiverGameObject = main;

		GUIRoot gui = Make<GUIRoot>("GUIRoot", null);
		GameObject root = gui.gameObject;
		gui._joy1 = joystick;
		gui._levelBackgroundTransform = Make("Background", root).transform;

		GameObject checkboxes = Make("Checkboxes", root);
		Make("BG", checkboxes);
		gui.joyState = Make<UIToggle>("Toggle_Joystick", checkboxes);
		gui.joyLeftState = Make<UIToggle>("Toggle_Joystick_Left", checkboxes);
		gui.audioState = Make<UIToggle>("Toggle_Audio", checkboxes);

		GameObject select = Make("Level_Select", root);
		int levels = ((GameObject)Resources.Load("SettingsManager", typeof(GameObject))).GetComponent<SettingsManager>()._levelCount;
		gui.levelBtnGroups = new GameObject[levels / GameData.groupSize];
		for (int g = 0; g < gui.levelBtnGroups.Length; g++) {
			GameObject group = gui.levelBtnGroups[g] = Make("Btns" + (g + 1), select);
			for (int l = 0; l < GameData.groupSize; l++) {
				ButtonControl button = Control("Btn_Level_" + (g * GameData.groupSize + l + 1), group, ButtonControl.Functions.Level);
				button.level = g * GameData.groupSize + l;
				button.tag = "Select";
				GameObject stars = Make("Stars", button.gameObject);
				for (int s = 1; s <= 3; s++) {
					Make("Star" + s, stars, typeof(UISprite));
				}
			}
		}
		Make("Txt_Stars_Needed", select, typeof(UILabel));
		Make("Txt_free", Make("Btn_Shop", select, typeof(UIButton)));
		Make("GetFull_Panel", select, typeof(TweenAlpha));

		GameObject start = Make("Level_Start", root);
		Make("Txt_free", Make("Btn_Shop", start, typeof(UIButton)));
		Make("Btn_Start", start, typeof(UIButton));

		GameObject restart = Make("Level_Restart", root);
		Make("Txt_free", Make("Btn_Shop", restart, typeof(UIButton)));
		Buttons(restart, "Btn_Pause", "Btn_Continue", "Btn_Restart");

		GameObject modeSelect = Make("Level_ModeSelect", root);
		GameObject difficulty = Make("Checkboxes", modeSelect);
		gui._difficulty = new[] { "Easy", "Medium", "Hard" }.Select(n => Make<UIToggle>("Toggle_" + n, difficulty)).ToArray();
		foreach (UIToggle toggle in gui._difficulty) {
			toggle.group = 1;
		}

		GameObject run = Make("Level_Run", root);
		Control("Btn_Pause", run, ButtonControl.Functions.Pause);
		Make("LevelComplete", run, typeof(UILabel));
		Make("LevelTime", run, typeof(UILabel));
		Make("LevelNum", run, typeof(UILabel));

		GameObject win = Make("Level_Win", root);
		Make("Txt_Win", win, typeof(UILabel));
		Control("Btn_Continue", win, ButtonControl.Functions.Continue);
		GameObject buyNow = Make("Btn_Buy_Now", win, typeof(UIButton), typeof(TweenPosition));
		gui.cta_levelwin = buyNow.GetComponent<TweenPosition>();
		Make("Txt_free", buyNow);
		GameObject starholder = Make("Starholder", win);
		for (int s = 1; s <= 3; s++) {
			Make("Star" + s, starholder, typeof(UISprite));
		}
		Make("Golds", win);
		Make("Txt_Preview", win, typeof(UILabel));
		Make("Preview", win, typeof(UITexture));

		GameObject popUp = Make("PopUp", root);
		Buttons(popUp, "Btn_Rate", "Btn_NoRate");

		GameObject restartMethod = Make("RestartMethod", root);
		Make("Icon", Make("Btn_From_CheckPoint", restartMethod, typeof(UIButton)), typeof(UISprite));
		Buttons(restartMethod, "Btn_From_Start", "MoreCoins");
		Control("WatchMovie", restartMethod, ButtonControl.Functions.Video, "continue");

		GameObject title = Make("Title", root, typeof(TweenPosition));
		gui.cta_title = title.GetComponent<TweenPosition>();
		Make("Btn_Play", title, typeof(UIButton));
		Make("Txt_free", Make("Btn_Buy_Now", title, typeof(UIButton)));

		GameObject interstitial = Make("Interstitial", root);
		Make("Btn_Abort", interstitial, typeof(UIButton));

		GameObject store = Make("Store", root);
		Buttons(store, "Btn_Buy_Coins_1", "Btn_Buy_Coins_2");
		Control("Btn_Rewarded_Video", store, ButtonControl.Functions.Video, "coins");
		GameObject unlimited = Make("Btn_Buy_Unlimited", store, typeof(UIButton));
		Make("Txt_free", unlimited);
		Make("Txt_Buy_Coins_Head", unlimited, typeof(UILabel));
		Make("Txt_Best_Value", unlimited, typeof(UILabel));
		Make("Copy_Star_Reward", store, typeof(UILabel));
		Make("Txt_Buy_Coins", store, typeof(UILabel));

		GameObject preview = Make("Level_Preview", root, typeof(TweenPosition));
		gui.cta_levelpreview = preview.GetComponent<TweenPosition>();
		Make("Preview", preview, typeof(UITexture));
		Control("Btn_Rewarded_Video", preview, ButtonControl.Functions.Video, "level");
		Make("Txt_OpenOtherStages", preview, typeof(UILabel));

		GameObject privacy = Make("Privacy_Window", root);
		PolicyText policy = Make<PolicyText>("PolicyText", privacy);
		policy.textList = policy.gameObject.AddComponent<UITextList>();
		gui._analytics = Make<UIToggle>("Toggle_Analytics", privacy);

		GameObject legal = Make("Legal_Window", root);
		LegalText legalText = Make<LegalText>("LegalText", legal);
		legalText.textList = legalText.gameObject.AddComponent<UITextList>();

		Make("Coins", root, typeof(UILabel), typeof(TweenScale));

		// Main last: its Awake starts every manager, as the game's Main object does once the scene is there.
		Main m = main.AddComponent<Main>();
		m._soundManager = sound;
	}

	static void BuildLevel(string name, GameObject kugel, GameObject shadow)
	{
		Make("GameCamera", null);
		LevelMain level = Make<LevelMain>("LevelMain", null);
		level.currentTestMode = LevelTestMode;
		level._kugelPrefab = kugel;
		level._shadowPrefab = shadow;
		level.keys = level.gems = level.bolts = !PlainLevels.Contains(name);
		level.flashLight = DarkLevels.Contains(name);

		GameObject physics = Make("Physics", level.gameObject);
		level._physicsTransform = physics.transform;
		Make("kugel", physics).transform.position = new Vector3(1, 0.5f, 1);
		level._myGrounds = new Collider[] { Make<BoxCollider>("Ground", physics) };
		Make("Bottom", physics, typeof(BoxCollider), typeof(Game_BottomCollider));
		Make("Target", physics, typeof(BoxCollider), typeof(Game_TargetCollider)).transform.position = new Vector3(8, 0.5f, 8);
		Game_HoleCollider hole = Make<Game_HoleCollider>("Hole", physics);
		hole._myRB = Make<BoxCollider>("HoleReset", hole.gameObject);
		Make("CheckPoint", physics, typeof(BoxCollider), typeof(MeshRenderer), typeof(LastGoodPosition)).transform.position = new Vector3(4, 0.5f, 4);
		Make("Ice", physics, typeof(BoxCollider), typeof(IceCollision));
		Make("Teleport", physics).transform.position = new Vector3(6, 0.5f, 2);
		if (!level.keys) {
			return;
		}

		GameObject keyRoot = Make("keyRoot", physics);
		Lock lockDoor = Make<Lock>("Lock", keyRoot);
		lockDoor._tween = lockDoor.gameObject.AddComponent<TweenScale>();
		lockDoor._coll = lockDoor.gameObject.AddComponent<BoxCollider>();
		for (int k = 1; k <= 2; k++) {
			Make("Key" + k, lockDoor.gameObject, typeof(TweenScale), typeof(BoxCollider), typeof(KeyCollision));
		}

		DiamondRoot gems = Make<DiamondRoot>("DiamondRoot", physics);
		gems._tweenScale = gems.gameObject.AddComponent<TweenScale>();
		gems._coll = gems.gameObject.AddComponent<BoxCollider>();
		for (int d = 1; d <= 4; d++) {
			GameObject gem = Make("Diamond" + d, gems.gameObject, typeof(SphereCollider), typeof(Diamond));
			Make("Gem", gem, typeof(MeshRenderer));
		}
		Make("DiamondLock", physics, typeof(BoxCollider));
		Make("BoltRoot", physics, typeof(BoxCollider), typeof(BoltRoot));
	}
}
