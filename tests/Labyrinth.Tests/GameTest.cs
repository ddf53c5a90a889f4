using System;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: a fresh world with empty saves, the scene stand-ins registered, the game driven by frame steps.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// A new folder per test instance, so one test's saves never reach another. Dispose deletes it.
	/// </summary>
	protected readonly string saves = Path.Combine(Path.GetTempPath(), "labyrinth-test-" + Guid.NewGuid());

	protected GameTest()
	{
		// Every Reset is followed by Register, as OptionsTests also does for its second start.
		EngineHost.Reset(saves);
		Scenes.Register();
	}

	public virtual void Dispose()
	{
		// The game may never have saved, and Directory.Delete throws on a missing folder.
		if (Directory.Exists(saves)) {
			Directory.Delete(saves, true);
		}
	}

	protected static GUIRoot Gui { get { return GUIRoot.Instance; } }
	protected static GameData Data { get { return GameData.Instance; } }
	protected static Rigidbody Ball { get { return GameObject.Find("kugel").GetComponent<Rigidbody>(); } }

	protected static void RunUntil(Func<bool> done, float seconds = 10)
	{
		// That is seconds * 60 steps at most, for example 600 for the default 10 s. done is
		// checked before each step.
		for (int i = 0; i < seconds * 60 && !done(); i++) {
			EngineHost.Step();
		}
		Assert.True(done(), "timed out; GUI state " + (Gui ? Gui.state : "none"));
	}

	// The loading scene, its wait, Main and the title.
	protected static void StartGame()
	{
		EngineHost.LoadScene("Loading");
		// Gui is null until Main is loaded, so it is tested before its state is read.
		RunUntil(() => Gui && Gui.state == "Title");
	}

	// What an open level's button calls: the level scene loads and shows its start screen.
	protected static void OpenLevel(int level)
	{
		Gui.NewLevel(level);
		RunUntil(() => Gui.state == "ingame" && Application.loadedLevelName == SettingsManager.Instance.LevelData[level].levelName);
		EngineHost.Run(0.1f);
	}

	protected static void RunLevel()
	{
		GameManager.Instance.OnEvent(GameManager.Events.LevelRun);
		EngineHost.Step();
	}

	// What the physics engine does when the ball touches a collider.
	protected static void Touch(string name, string message = "OnTriggerEnter")
	{
		// The argument is the ball's collider, as Unity passes the other collider to
		// OnTriggerEnter.
		GameObject.Find(name).SendMessage(message, Ball.GetComponent<Collider>());
	}

	protected static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	protected static GameObject Find(string path)
	{
		Transform t = Gui.transform;
		foreach (string part in path.Split('/')) {
			// The path is relative to GUIRoot with one child name per part, for example
			// "Store/Btn_Rewarded_Video". An unknown name makes the next part fail.
			t = t.Find(part);
		}
		return t.gameObject;
	}

	protected static bool Shown(string path)
	{
		// activeInHierarchy is false when any parent is hidden, so a button of a hidden screen
		// counts as not shown.
		return Find(path).activeInHierarchy;
	}

	// A tap on a shown button that carries the game's button script: NGUI sends OnClick to its object.
	protected static void Tap(string path)
	{
		// A hidden button can't be tapped, so the test fails here instead of sending OnClick.
		Assert.True(Shown(path), path + " is not shown");
		Find(path).SendMessage("OnClick");
	}

	// A tap on a video button; the video ends as given.
	protected static void Video(string path, ShowResult result = ShowResult.Finished)
	{
		// Set before the tap, so the video that the tap starts ends with this result.
		Advertisement.NextResult = result;
		Tap(path);
		EngineHost.Step();
	}

	protected static UIButtonColor.State ButtonState(string path)
	{
		return Find(path).GetComponent<UIButton>().state;
	}
}
