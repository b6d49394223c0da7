using UnityEngine;
using System.Collections.Generic;

public class GlobalBrain : MonoBehaviour {
	/// <summary>
	/// Sent as the "os" value of every analytics event.
	/// </summary>
	public static string PLATFORM_OS = "Android-GooglePlay";
	
	private int _backTapped = 0;
	private float _backTappedTime = 0;
	private static GlobalBrain _brain = null;
	
	/// <summary>
	/// Null until Start has run on an instance.
	/// </summary>
	public static GlobalBrain shared() {
		return _brain;
	}
	
	// Use this for initialization
	void Start () {
		_brain = this;
		
		// Track unique install
		string event1_name = "App Install";
		Dictionary<string, string> event1_params = new Dictionary<string, string>();
		event1_params.Add("os", PLATFORM_OS);
		Analytics.saveOnce(event1_name, event1_params);
		
		// Track start
		string event2_name = "App Start";
		Dictionary<string, string> event2_params = new Dictionary<string, string>();
		event2_params.Add("os", PLATFORM_OS);
		Analytics.save(event2_name, event2_params);
	}
	
	void Update () {
		// capture BACK key
		if(Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyUp(KeyCode.Escape)) {
				// A press more than three seconds after the last one counts as the first again.
				if(Time.time - _backTappedTime > 3f) {
					_backTapped = 0;
				}
				// Measured from the latest press, so two presses within three seconds quit the
				// app. This applies on Android only.
				_backTappedTime = Time.time;
				_backTapped ++;
				if(_backTapped >= 2) {
					Application.Quit();
				}
			}
		}
	}
}
