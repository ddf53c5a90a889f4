// Stand-in for Unity Ads (UnityEngine.Advertisements): only the members the game's scripts call. No ad is shown.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
		public bool pause;
	}

	public static class Advertisement {
		public static bool allowPrecache;
		static string gameId;
		// What the next shown video reports; a test may set Skipped or Failed.
		public static ShowResult NextResult = ShowResult.Finished;
		// Zones shown so far ("" for the default zone).
		public static List<string> Shows = new List<string>();

		public static bool isSupported { get { return Application.platform == RuntimePlatform.Android; } }
		public static void Initialize (string id) { if (isSupported) gameId = id; }
		public static bool isReady () { return gameId != null; }
		public static bool isReady (string zone) { return gameId != null; }

		public static bool Show () { return Show(null, null); }

		public static bool Show (string zone, ShowOptions options) {
			if (!isReady(zone)) return false;
			Shows.Add(zone ?? "");
			if (options != null && options.resultCallback != null) options.resultCallback(NextResult);
			return true;
		}

		public static void ResetStandIn () { allowPrecache = false; gameId = null; NextResult = ShowResult.Finished; Shows.Clear(); }
	}
}
