/*
 * Sends events to Parse analytics, either every time or only once per key. The once-only path
 * checks and sets a PlayerPrefs flag named "analytics-<key>".
 */
using Parse;
using System.Collections.Generic;

public class Analytics : UnityEngine.Object
{	

	private static bool shouldSave(string key){
		string pref_key=  string.Format("analytics-{0}" , key);
		// -1 means the flag was never stored. The flag is written and saved before tracking, so a
		// failed tracking call is not retried later.
		bool should_save = UnityEngine.PlayerPrefs.GetInt (pref_key, -1) == -1;
		if (should_save) {
			UnityEngine.PlayerPrefs.SetInt (pref_key, 1);
			UnityEngine.PlayerPrefs.Save ();
		}

		return should_save;
	}

	
	public static void saveOnce(string key){
		if (shouldSave (key)) {
			ParseAnalytics.TrackEventAsync (key);
						
		}
	}
		

	public static void saveOnce(string key, Dictionary<string,string> values){
		if (shouldSave (key)) {
			ParseAnalytics.TrackEventAsync (key, values);
						
		}
	}

	public static void save(string key){
			ParseAnalytics.TrackEventAsync (key);
	}
		

	public static void save(string key, Dictionary<string,string> values){
			ParseAnalytics.TrackEventAsync (key,values);
	}
}
