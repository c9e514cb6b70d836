/*
 * Static helpers that send Unity Analytics custom events, with no state of their own. Most of them
 * build a string-keyed dictionary of parameters and pass it along with a fixed event name. Boolean
 * difficulty flags go out as readable strings rather than as true or false.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

public class GameAnalytics
{
	public static void LevelStarted (string LevelName)
	{
		Dictionary<string, object> EventDetails = new Dictionary<string, object> ();
		EventDetails.Add("level", LevelName);
		
		Analytics.CustomEvent("levelStarted", EventDetails);
	}

	public static void PlayerDied (string LevelName, int Progress, bool Difficulty)
	{
		Dictionary<string, object> EventDetails = new Dictionary<string, object> ();
		EventDetails.Add("level", LevelName);
		EventDetails.Add("progress", Progress);
		// A true Difficulty is reported as "easy" and false as "hard". LevelRestarted and
		// LevelCompleted map it the same way.
		EventDetails.Add("difficulty", Difficulty? "easy" : "hard");
		
		Analytics.CustomEvent("playerDied", EventDetails);
	}

	public static void LevelRestarted (string LevelName, bool Difficulty)
	{
		Dictionary<string, object> EventDetails = new Dictionary<string, object> ();
		EventDetails.Add("level", LevelName);
		EventDetails.Add("difficulty", Difficulty? "easy" : "hard");
		
		Analytics.CustomEvent("levelRestarted", EventDetails);
	}

	/// <summary>
	/// Sends the level name, time, drops and tries together with the difficulty string, so that
	/// completions can be compared per level and per mode.
	/// </summary>
	public static void LevelCompleted (string LevelName, float Time, int Drops, int Tries, bool Difficulty)
	{
		Dictionary<string, object> EventDetails = new Dictionary<string, object> ();
		EventDetails.Add("level", LevelName);
		EventDetails.Add("time", Time);
		EventDetails.Add("drops", Drops);
		EventDetails.Add("tries", Tries);
		EventDetails.Add("difficulty", Difficulty? "easy" : "hard");
		
		Analytics.CustomEvent("levelCompleted", EventDetails);
	}

	public static void LoginToFacebook (bool Success)
	{
		Dictionary<string, object> EventDetails = new Dictionary<string, object> ();
		EventDetails.Add("Success", Success);

		Analytics.CustomEvent("loginToFacebook", EventDetails);
	}

	public static void ShareLevelCompleted (string LevelName)
	{
		Dictionary<string, object> EventDetails = new Dictionary<string, object> ();
		EventDetails.Add("level", LevelName);

		Analytics.CustomEvent("shareLevelCompleted", EventDetails);
	}

	public static void RatePopupOpened ()
	{
		// Uses the overload without parameters, since the event carries no details.
		Analytics.CustomEvent("ratePopupShown");
	}

	public static void RatePopupClosed (MNDialogResult result)
	{
		Dictionary<string, object> EventDetails = new Dictionary<string, object> ();
		// The enum is sent as its name string rather than as the enum value itself.
		EventDetails.Add("result", result.ToString());

		Analytics.CustomEvent("ratePopupClosed", EventDetails);
	}
}
