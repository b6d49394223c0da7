/*
 * Plays the show animation, and on OK plays the hide animation and calls the stored callback half
 * a second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BeforeSpellDialog : MonoBehaviour {
	public Animator dialogAnimator = null;
	
	private System.Action _callback;
	
	public void showDialog(System.Action callback) {
		_callback = callback;
		dialogAnimator.Play("Dialog-Show");
	}
	
	public void onOkClicked() {
		StartCoroutine(_hideDialog());
	}
	
	private IEnumerator _hideDialog() {
		dialogAnimator.Play("Dialog-Hide");
		// The wait lets the hide animation play before the callback runs.
		yield return new WaitForSeconds(0.5f);
		
		if(_callback != null) {
			_callback();
		}
	}
}
