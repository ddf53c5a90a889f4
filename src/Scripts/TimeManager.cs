/*
 * Pauses and resumes the game by setting Time.timeScale to 0 or 1.
 */
using UnityEngine;

public static class TimeManager
{
	public static bool TimeIsPaused
	{
		get {
			return Time.timeScale == 0f;
		}
	}

	public static void TimePaused(bool paused){
		Time.timeScale = paused ? 0f : 1f;
	}
}
