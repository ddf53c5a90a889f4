/*
 * Collects information about the hosting web page when running in the web player: it flags how the
 * player was linked and embedded, then asks the page through JavaScript to send back its query
 * string and address. The returned query string is parsed into a static key/value table that is
 * read with HasKey and GetValue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ExternalInfo : MonoBehaviour {
	private SettingsManager _settingsManager;
	public static string _domain = "meltano.example";

	public static bool AbsoluteLinked = false;
	public static bool DeepLinked = false;
	public static bool HomeFrame = true;
	public static bool iFramed = false;
	public static string HRef = "unavailable";
	public static bool Locked = false;
	private string testParameters = "?stars=1x1x1x1x1x1x1x1x1x1";
	private string _homeUrl = "http://www.meltano.example/wp-content/games/manual/classic-labyrinth.unity3d";

	private static Dictionary<string, string> parameters = new Dictionary<string, string>();

	public static bool HasKey(string key) {
		return parameters.ContainsKey(key);
	}

	public static bool HomeSite () {
		bool yes = false;
		if (HomeFrame) {
			if (HRef.IndexOf(_domain) != -1 || HRef.IndexOf("raltenex.example") != -1) {
				yes = true;
			}
		}
		yes = true;
		return yes;
	}

	/// <summary>
	/// Throws when the key is absent, so check HasKey first.
	/// </summary>
	public static string GetValue(string key) {
		return parameters[key];
	}

	public void Awake() {
		DontDestroyOnLoad(this);
		if (Application.isWebPlayer) {
			if (Application.srcValue.IndexOf("http") != -1) {
				AbsoluteLinked = true;
				if (Application.srcValue.IndexOf(_domain) != -1) {
					DeepLinked = true;
				}
			}
			// Case-insensitive comparison; any other page URL clears HomeFrame.
			if (String.Compare(Application.absoluteURL,_homeUrl,true) != 0) {
				HomeFrame = false;
			}
			StartCoroutine(StartEval());
		}
	}

	private IEnumerator StartEval () {
		// SendMessage targets this GameObject by name; the address request follows one second
		// after the query-string request.
		Application.ExternalEval(" UnityObject2.instances[0].getUnity().SendMessage('" + this.name + "', 'SetRequestParameters', parent.location.search);");
		yield return new WaitForSeconds(1);
		Application.ExternalEval(" UnityObject2.instances[0].getUnity().SendMessage('" + this.name + "', 'CheckExternalAllowed', parent.location.href);");
	}

	public void CheckExternalAllowed (string parameter) {
		HRef = parameter;
	}

	public void SetRequestParameters(string parametersString) {
		char[] delimiter     = new char[]{'?','&'};
		char[] parameterPair = new char[]{'='};
		// For example, "?stars=1x2&mute" maps stars to "1x2" and mute to an empty string; a
		// repeated key keeps its last value, and anything after a second '=' is dropped.
		string[] pairs = parametersString.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < pairs.Length; i++) {
			string[] parameter = pairs[i].Split(parameterPair, StringSplitOptions.None);
			if (parameter.Length >= 2) {
				parameters[WWW.UnEscapeURL(parameter[0])] = WWW.UnEscapeURL(parameter[1]);
			} else if (parameter.Length == 1) {
				parameters[WWW.UnEscapeURL(parameter[0])] = string.Empty;
			}
		}
	}
}
