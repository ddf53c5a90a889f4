// The start: plays Unity's part for the game's scripts (scenes, frames, a player's taps and tilt) and prints what the game shows and saves.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

static class Program
{
	static void Main()
	{
		// The save folder carries the process id, so runs in parallel never share a
		// playerprefs.json; it is deleted at the end.
		string saves = Path.Combine(Path.GetTempPath(), "labyrinth-player-" + Environment.ProcessId);
		// Reset comes first: it clears any objects and time and reads the prefs from this folder.
		EngineHost.Reset(saves);
		Scenes.Register();
		EngineHost.LoadScene("Loading");
		// GUIRoot may not exist yet during loading, hence the null check; 10 s allows up to 600
		// frames.
		RunUntil(() => GUIRoot.Instance != null && GUIRoot.Instance.state == "Title", 10);
		Show("started, scene " + Application.loadedLevelName);

		GUIRoot.Instance.TriggerEvent("goSelect");
		EngineHost.Step();
		Show("level select, goal: \"" + Label("Txt_Stars_Needed") + "\", stars of levels 1-6: "
			+ string.Join(" ", GameData.Instance.LevelStars.Take(6)));

		Tap("Btn_Level_1");
		RunUntil(() => GUIRoot.Instance.state == "ingame", 5);
		EngineHost.Run(0.5f);
		Show("level " + (GameManager.CurrentLevel + 1) + " opened, scene " + Application.loadedLevelName);

		// The run is started through GameManager's event directly rather than by a tap.
		GameManager.Instance.OnEvent(GameManager.Events.LevelRun);
		EngineHost.Run(2.5f);
		Show("running, timer " + Label("LevelTime"));

		Rigidbody ball = GameObject.Find("kugel").GetComponent<Rigidbody>();
		// The tilt is set straight on Input; Run(0.5f) gives the scripts 30 frames to read it and
		// move the ball.
		Input.acceleration = new Vector3(0.4f, -0.3f, -0.8f);
		EngineHost.Run(0.5f);
		Console.WriteLine("board tilted " + Input.acceleration + ": ball velocity " + ball.velocity);

		// The goal is reached by sending OnTriggerEnter with the ball's collider to the target,
		// not by steering the ball there.
		GameObject.Find("Target").SendMessage("OnTriggerEnter", ball.GetComponent<Collider>());
		RunUntil(() => GUIRoot.Instance.state == "Level_Win", 6);
		Show("won: \"" + Label("Txt_Win") + "\", stars " + ScoreManager.Instance.LevelStatus
			+ ", coins " + ScoreManager.Instance.Coins + ", best time " + GameData.Instance.LevelScores[0] + " s");

		Tap("Btn_Continue");
		RunUntil(() => GUIRoot.Instance.state == "ingame", 5);
		Show("continued to level " + (GameManager.CurrentLevel + 1) + ", scene " + Application.loadedLevelName);

		// LoadLevel only requests the scene; the Step below builds it at its end.
		Application.LoadLevel("TiltBoard");
		EngineHost.Step();
		Transform board = GameObject.Find("Board").transform;
		// Step clears ClickedButton after OnGUI, so "Click" is seen only in the first of the 6
		// frames at the first mouse position.
		EngineHost.ClickedButton = "Click";
		// Two pointer positions: the right edge at mid-height, then a quarter across at the top
		// edge.
		foreach (Vector3 mouse in new[] { new Vector3(Screen.width, Screen.height / 2, 0), new Vector3(Screen.width / 4, Screen.height, 0) }) {
			Input.mousePosition = mouse;
			EngineHost.Run(0.1f);
			Console.WriteLine("scene " + Application.loadedLevelName + ", mouse at " + mouse + ": board angles " + board.eulerAngles + ", gravity " + Physics.gravity);
		}

		// Save writes playerprefs.json into the save folder, which is read back before the folder
		// is removed.
		PlayerPrefs.Save();
		Console.WriteLine("saved: " + File.ReadAllText(Path.Combine(saves, "playerprefs.json")));
		Directory.Delete(saves, true);
		// Errors thrown inside script messages and coroutines are caught and collected by the host
		// rather than stopping the run; they are printed last.
		foreach (Exception e in EngineHost.Exceptions) {
			Console.WriteLine("script error: " + e.Message);
		}
	}

	static void RunUntil(Func<bool> done, float seconds)
	{
		// At most seconds × 60 frames (5 s gives 300). done is checked before each step, so no
		// frame runs if it already holds.
		for (int i = 0; i < seconds * 60 && !done(); i++) {
			EngineHost.Step();
		}
	}

	// A tap on a button that carries the game's button script: NGUI sends OnClick to its object.
	static void Tap(string name)
	{
		GameObject.Find(name).SendMessage("OnClick");
	}

	/// <summary>
	/// Throws NullReferenceException if no active object has that name, since Find then returns
	/// null.
	/// </summary>
	static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	static void Show(string what)
	{
		Console.WriteLine("[" + Time.realtimeSinceStartup.ToString("0.0") + " s] screen " + GUIRoot.Instance.state + ": " + what);
	}
}
