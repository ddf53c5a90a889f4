using UnityEngine;

public static class SKUHelper
{
	// the free Android build: ads and Google billing
	public static bool HasAds(){
		return Application.platform == RuntimePlatform.Android;
	}

	// Labyrinth Underground keeps its own saves
	public static bool IsUnderground(){
		return Application.bundleIdentifier.IndexOf("underground") != -1;
	}
}
