using UnityEngine;

public class PharaohSpinsBrain : MonoBehaviour {
	public Animator cameraAnimator = null;
	
	// The clip's event calls CameraZoomInBrain.onZoomInAnimFinished on the camera when it ends.
	public void StartCameraZoomInAnim() {
		cameraAnimator.Play("ZoomIn");
	}
}
