/*
 * Raises the static ZoomInAnimFinishedEvent when onZoomInAnimFinished is called; with no
 * subscribers nothing happens.
 */
using UnityEngine;

public class CameraZoomInBrain : MonoBehaviour {
	public delegate void ZoomInAnimFinished();
	public static event ZoomInAnimFinished ZoomInAnimFinishedEvent;
	
	public void onZoomInAnimFinished() {
		if(ZoomInAnimFinishedEvent != null) {
			ZoomInAnimFinishedEvent();
		}
	}
}
