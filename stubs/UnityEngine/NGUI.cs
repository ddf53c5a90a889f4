// Stand-in for NGUI (Tasharen): only the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIToggle : MonoBehaviour {
	static readonly List<UIToggle> list = new List<UIToggle>();
	public int group;
	bool mValue;

	public UIToggle () { list.Add(this); }

	// Switching one toggle of a group on switches the others of that group off.
	public bool value {
		get { return mValue; }
		set {
			// Only the stored values change; no change callbacks run, unlike NGUI's toggle.
			mValue = value;
			if (!value || group == 0) return;
			list.RemoveAll(t => t == null);
			foreach (UIToggle t in list)
				if (t != this && t.group == group) t.mValue = false;
		}
	}

	public static void ResetStandIn () { list.Clear(); }
}

public class UILabel : MonoBehaviour {
	public string text = "";
}

public class UISprite : MonoBehaviour {
	public Color color = Color.white;
}

public class UIButtonColor : MonoBehaviour {
	public enum State { Normal, Hover, Pressed, Disabled }
	public State state;
	/// <summary>
	/// Only the state is stored and immediate is ignored, whereas NGUI also changes the button's
	/// colour.
	/// </summary>
	public void SetState (State s, bool immediate) { state = s; }
}

public class UIButton : UIButtonColor {
	public bool isEnabled = true;
}

public class UITexture : MonoBehaviour {
	public Rect uvRect = new Rect(0, 0, 1, 1);
	public Texture mainTexture;
}

public class UITextList : MonoBehaviour {
	public List<string> lines = new List<string>();
	public void Add (string text) { lines.Add(text); }
}

// Tweens animate nothing: playing one enables it.
public class UITweener : MonoBehaviour {
	public void ResetToBeginning () { }
	public void PlayForward () { enabled = true; }
}

public class TweenPosition : UITweener { }
public class TweenScale : UITweener { }
public class TweenAlpha : UITweener { }

// Reads Resources/Localization (CSV: KEY,English,German,...), one column per language.
public static class Localization {
	static string[] header;
	static Dictionary<string, string[]> table;

	public static string language { get; set; }

	public static string Get (string key) {
		if (table == null) Load();
		string[] row;
		if (key == null || !table.TryGetValue(key, out row)) return key;
		int col = header == null ? -1 : Array.FindIndex(header, h => string.Equals(h, language, StringComparison.OrdinalIgnoreCase));
		if (col < 1 || col >= row.Length || row[col] == "") col = 1;
		return col < row.Length && row[col] != "" ? row[col] : key;
	}

	static void Load () {
		table = new Dictionary<string, string[]>();
		TextAsset asset = Resources.Load("Localization") as TextAsset;
		if (asset == null) return;
		foreach (string[] row in ParseCsv(asset.text.TrimStart('\uFEFF'))) {
			if (header == null) header = row;
			else if (row[0] != "") table[row[0]] = row;
		}
	}

	static List<string[]> ParseCsv (string s) {
		List<string[]> rows = new List<string[]>();
		List<string> row = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i <= s.Length; i++) {
			char c = i < s.Length ? s[i] : '\n';
			if (quoted) {
				if (c != '"') cell.Append(c);
				else if (i + 1 < s.Length && s[i + 1] == '"') { cell.Append('"'); i++; }
				else quoted = false;
			} else if (c == '"') quoted = true;
			else if (c == ',' || c == '\n') {
				row.Add(cell.ToString().Replace("\\n", "\n"));
				cell.Clear();
				if (c == '\n') { rows.Add(row.ToArray()); row.Clear(); }
			} else if (c != '\r') cell.Append(c);
		}
		return rows;
	}

	public static void ResetStandIn () { header = null; table = null; language = null; }
}
