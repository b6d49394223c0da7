/*
 * While enabled, each frame shifts the main texture vertically and moves the tint from startColor
 * towards endColor.
 */
using UnityEngine;
using System.Collections;

public class EnergyBrain : MonoBehaviour {
	public Color startColor;
	public Color endColor;
	public float colorSpeedFactor = 1f;

	void OnEnable () {
		// Stopping first means re-enabling never leaves two loops running.
		StopCoroutine("updateTiling");
		StartCoroutine("updateTiling");
	}

	IEnumerator updateTiling() {
		float t = 0;
		float offsetY = 0f;
		
		while(true) {
			Vector2 offset = new Vector2(0,offsetY);
			
			// The offset grows 50 units per second and wraps to 0 past 10. The tint fraction grows
			// by colorSpeedFactor per second and restarts past 1, so a factor of 1 gives a
			// one-second cycle.
			offsetY += Time.deltaTime * 50f;
			if(offsetY > 10f) {
				offsetY = 0;
			}
			
			renderer.material.SetColor ("_TintColor", Color.Lerp( startColor, endColor, t ));
			t += Time.deltaTime * colorSpeedFactor;
			if(t > 1f) {
				t = 0f;
			}

			renderer.material.SetTextureOffset("_MainTex", offset);
			yield return null;
		}
	}
}
