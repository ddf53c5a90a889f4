// Stand-in for Google Universal Analytics for Unity: only the members the game's scripts call. Hits are kept, never sent.
using System.Collections.Generic;

public class GoogleUniversalAnalytics {
	public class Hit {
		public string category, action, label;
		public int value;
		public override string ToString () { return category + "/" + action + "/" + label + "/" + value; }
	}

	// Hits of every client instance, oldest first.
	public static readonly List<Hit> Hits = new List<Hit>();

	public bool analyticsDisabled;

	public void sendEventHit (string category, string action, string label = null, int value = -1) {
		if (analyticsDisabled) return;
		Hit h = new Hit();
		h.category = category;
		h.action = action;
		h.label = label;
		h.value = value;
		Hits.Add(h);
	}

	public static void ResetStandIn () { Hits.Clear(); }
}
