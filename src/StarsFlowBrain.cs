/*
 * Shows its object and plays its particles; Deactivate only hides it.
 */
using UnityEngine;

public class StarsFlowBrain : MonoBehaviour {
	public void Activate() {
		gameObject.SetActive(true);
		GetComponent<ParticleSystem>().Play();
	}
	
	public void Deactivate() {
		gameObject.SetActive(false);
	}
}
