/*
 * Shows a name-and-gender dialog, checks the entered name and reports the result through a
 * callback. SelectUsernameGender resets the input, figures and toggles, then starts the show
 * animation. The gender toggle handlers record _isMan and switch the displayed figure. onOkClicked
 * checks the name and, if accepted, hides the dialog and then calls back with the name and gender.
 */
using System;
using UnityEngine;
using System.Collections;

public class UserNameDialog : MonoBehaviour {

  bool _isMan;
  bool _firstTime = false;
  string _username;
  Action<string, bool> _callback;

  public UIToggle manToggle;
  public UIToggle womenToggle;

  public UIInput usernameInput;

  public Animator dialogAnimator;

  public Animator manAnimator;
  public Animator womenAnimator;

  public GameObject manWomen;
  public GameObject man;
  public GameObject women;

	void Start () {
    
	}

  public void SelectUsernameGender(Action<string, bool> callback) {
    _callback = callback;

    // _firstTime makes the first gender selection only play Show, since no figure has been shown
    // yet that would need hiding.
    _firstTime = true;
    var pos = man.transform.position;
    pos.y = 1000;
    man.transform.position = pos;
    pos = women.transform.position;
    pos.y = 1000;
    women.transform.position = pos;

    usernameInput.defaultText = "Name";
    usernameInput.value = string.Empty;

    // Allowing none lets both toggles start off; _showDialog turns this back off after selecting
    // the man toggle.
    manToggle.optionCanBeNone = true;
    womenToggle.optionCanBeNone = true;
    manToggle.value = false;
    womenToggle.value = false;

    StartCoroutine(_showDialog());
  }

  public void onOkClicked() {
    _username = usernameInput.value;
    // Rejects names shorter than two characters and the placeholder in any letter case. For
    // example, "A" and "NAME" fail, while "Al" passes.
    if (_username.Length < 2 || _username.ToLower() == "name") {
      dialogAnimator.Play("Dialog-Error");
      return;
    }

    StartCoroutine(_hideDialog());
  }

  public void onManClicked() {
    // Toggles also report being turned off; only the toggle being turned on acts.
    if (!UIToggle.current.value) {
      return;
    }

    _isMan = true;
    StartCoroutine(_manWomenShowHide(womenAnimator, manAnimator));
  }

  public void onWomenClicked() {
    if (!UIToggle.current.value) {
      return;
    }

    _isMan = false;
    StartCoroutine(_manWomenShowHide(manAnimator, womenAnimator));
  }

  IEnumerator _manWomenShowHide(Animator toHide, Animator toShow) {
    if (!_firstTime) {
      toHide.Play("Hide");
      yield return new WaitForSeconds(0.3f);
    }
    _firstTime = false;
    toShow.Play("Show");
  }

  IEnumerator _showDialog() {
    manWomen.SetActive(true);
    dialogAnimator.Play("Dialog-Show");
    yield return new WaitForSeconds(1.0f);
    manToggle.value = true;
    manToggle.optionCanBeNone = false;
    womenToggle.optionCanBeNone = false;
    yield break;
  }

  IEnumerator _hideDialog() {
    manWomen.SetActive(false);
    dialogAnimator.Play("Dialog-Hide");
    // The callback runs 0.5 seconds after the hide animation starts.
    yield return new WaitForSeconds(0.5f);
    if (_callback != null) {
      _callback(_username, _isMan);
    }
  }
}
