/*
 * Reports game events (a level's first play, coins spent, a quit along with the count of rewards
 * watched) through one static GoogleUniversalAnalytics client, and keeps the player's opt-out in
 * PlayerPrefs. Awake copies the stored opt-out into the client, so it holds from launch, and the
 * static setter both saves the choice and applies it at once. The object survives scene loads.
 */
using UnityEngine;

public class Analytics : MonoBehaviour
{
	public static GoogleUniversalAnalytics gua = new GoogleUniversalAnalytics();
	private static string _optOutKey = "AnalyticsOptOut";

	private static Analytics _instance;
	public static Analytics Instance
	{
		get {
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(Analytics)) as Analytics;
			}
			return _instance;
		}
	}

	void Awake(){
		DontDestroyOnLoad(this.gameObject);
		gua.analyticsDisabled = PlayerPrefs.HasKey(_optOutKey + Main.PrefSuffix) && PlayerPrefs.GetInt(_optOutKey + Main.PrefSuffix) == 1;
	}

	public static void setPlayerPref_disableAnalyticsByUserOptOut(bool disabled){
		PlayerPrefs.SetInt(_optOutKey + Main.PrefSuffix, disabled ? 1 : 0);
		// The choice is written to disk right away rather than waiting for a later save.
		PlayerPrefs.Save();
		gua.analyticsDisabled = disabled;
	}

	public void OnLevelFirstPlay(string level){
		gua.sendEventHit("Behavior", "LevelFirstPlay", level, -1);
	}

	public void OnCoinsUsed(string level, int coins){
		gua.sendEventHit("Commerce", "CoinsUsed", level, coins);
	}

	public void OnQuit(int rewardsWatched){
		gua.sendEventHit("Behavior", "Quit", "RewardsWatched", rewardsWatched);
	}
}
