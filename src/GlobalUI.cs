/*
 * Shows and hides the shared loading screen and alert dialog. Start stores the instance that
 * shared() returns, so shared() is null until the first frame's Start has run.
 */
using UnityEngine;
using System.Collections;

public class GlobalUI : MonoBehaviour {
	public GameObject loading = null;
	public GameObject alertDialog = null;
	public Animator alertAnimator = null;
	public UILabel alertTitleLabel = null;
	public UILabel alertMessageLabel = null;
	
	private static GlobalUI _ui = null;
	
	public static GlobalUI shared() {
		return _ui;
	}
	
	void Start () {
		_ui = this;
	}
	
	/// <summary>
	/// The callback runs at once, right after the flag is set, and waits for no animation.
	/// </summary>
	public void showLoading(System.Action callback) {
		loading.SetActive(true);
		callback();
	}
	
	public void hideLoading(System.Action callback) {
		loading.SetActive(false);
		callback();
	}
	
	public void showAlert(string title, string message) {
		alertTitleLabel.text = title;
		alertMessageLabel.text = message;
		alertDialog.SetActive(true);
		alertAnimator.Play("Dialog-Show");
	}
	
	public void onAlertOkClicked() {
		StartCoroutine(_hideAlert());
	}
	
	private IEnumerator _hideAlert() {
		alertAnimator.Play("Dialog-Hide");
		yield return new WaitForSeconds(0.5f);
		alertDialog.SetActive(false);
	}
}
