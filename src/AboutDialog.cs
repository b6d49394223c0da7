/*
 * Shows the about panel through its animator and records a one-time analytics event when it opens.
 * Closing or restoring plays the hide animation, waits one second, optionally asks the shop to
 * restore purchases, and then runs the callback saved by showAbout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AboutDialog : MonoBehaviour
{
		public Animator dialogAnimator;

		/// <summary>
		/// Holds the callback from the latest showAbout call, so a second call replaces the first
		/// callback.
		/// </summary>
		private System.Action _callback;

		public void showAbout (System.Action callback)
		{

				_callback=callback;

				// saving analytics: AboutPanelDisplayed
				string key = "About Panel Displayed";
				Dictionary<string, string> saveValue = new Dictionary<string, string> ();
				saveValue.Add ("os", GlobalBrain.PLATFORM_OS);
				Analytics.saveOnce(key, saveValue);

				dialogAnimator.Play ("Dialog-Show");
		}

		private IEnumerator _delayedClose (bool performRestore)
		{

				dialogAnimator.Play ("Dialog-Hide");

				// The one-second wait lets the hide animation play before the restore or the
				// callback runs.
				yield return new WaitForSeconds (1f);

				if (performRestore)
						InAppShop.shared ().restorePurchases ();

				if (_callback != null)
						_callback ();
		}

		public void onCloseClicked ()
		{
				StartCoroutine (_delayedClose (false));
		}

		public void onVisitWebsiteClicked ()
		{

				// saving analytics: OpenSynorelWebsite
				string key = "Open Synorel Website";
				Dictionary<string, string> saveValue = new Dictionary<string, string> ();
				saveValue.Add ("os", GlobalBrain.PLATFORM_OS);
				Analytics.saveOnce(key, saveValue);

				Application.OpenURL ("http://synorel.example/");
		}

		public void onRestoreClicked ()
		{
				StartCoroutine (_delayedClose (true));
		}
}
