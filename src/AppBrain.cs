/*
 * Drives the main screen and every spell flow. Start plays an intro zoom with flowing stars, and
 * the static zoom-finished event then shows either the main panel or the initiation panel, chosen
 * by state. Each spell button logs analytics events and may stop at two gates: Uraeus spells need
 * the initiation first, and paid spells need SpellsBrain to report them bought unless _debug is
 * set. A spell that passes runs a chain of callbacks: name dialog, before-spell dialog, cast,
 * after-spell dialog, and back to the main screen. An unbought spell opens the description dialog
 * instead, and its callback runs the in-app purchase behind a loading overlay and reports the
 * result in an alert.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppBrain : MonoBehaviour {
	/// <summary>
	/// Records the flow the user entered last; only Start and UraeusInitiation change behaviour,
	/// inside onZoomInAnimFinished.
	/// </summary>
	private enum AppState {
		Start = 0,
		UraeusInitiation = 1,
		UraeusProtectionSpell = 2,
		UraeusRevengeSpell = 3,
		HorusProtectionSpell = 4,
		AuraCleansingSpell = 5,
		HorusRevengeSpell = 6
	}
	
	/// <summary>
	/// Scene references assigned in the Inspector; each must be set for the handlers that use it,
	/// because they are dereferenced without checks.
	/// </summary>
	public GameObject pharaohAndSpins = null;
	public GameObject pharaohAndSpinsCamera = null;
	public GameObject stars = null;
	public GameObject skybox = null;
	public GameObject uiRoot = null;
	public UIPanel mainUIPanel = null;
	public UIPanel uraeusInitiationPanel = null;
	public UILabel uraeusInitiationButtonLabel = null;
	/// <summary>
	/// Asks for a name and gender in the protection and aura flows; enemyNameDialog plays the same
	/// role in both revenge flows.
	/// </summary>
	public UserNameDialog usernameDialog = null;
	public UserNameDialog enemyNameDialog = null;
	/// <summary>
	/// Two instances of one dialog type: one is shown before the cast and the other after it.
	/// </summary>
	public BeforeSpellDialog beforeSpellDialog = null;
	public BeforeSpellDialog afterSpellDialog = null;
	public AboutDialog aboutDialog = null;
	public SpellDescriptionDialog spellDescriptionDialog;
	public UraeusSpellsBrain uraeusSpellsBrain = null;
	public UraeusInitiationBrain uraeusInitiationBrain = null;
	public HorusSpellsBrain horusSpellsBrain = null;
	
	private StarsFlowBrain _starsFlowBrain = null;
	private AppState state = AppState.Start;
	/// <summary>
	/// Set only by onUraeusInitiationCompleted and held only in this field, so it starts false each
	/// time the component starts; gates both Uraeus spells and disables the initiation button once
	/// set.
	/// </summary>
	private bool _initiationCompleted = false;
	/// <summary>
	/// When true the purchase checks are skipped and paid spells cast directly; Start resets it to
	/// false.
	/// </summary>
	private bool _debug = false;
	
	/// <summary>
	/// Alert texts shown by onSpellDialogFinished for the purchase outcomes and for an unavailable
	/// item.
	/// </summary>
	public static string PURCHASE_ERROR = "Unable to Complete Purchase. Please try Again Later.";
	public static string PURCHASE_DONE = "Purchase Successful.";
	public static string PURCHASE_UNAVAILABLE = "This Purchase is not Available at the Moment. Please try Again Later.";
	
	public static string PURCHASE_ERROR_TITLE = "Oops!";
	public static string PURCHASE_SUCCESSFUL_TITLE = "Thank You!";
	
	// Use this for initialization
	void Start () {
		// With _debug reset to false, every paid spell goes through the purchase check.
		_debug = false;
		state = AppState.Start;
		// One static handler serves both the start intro and the initiation intro, which it tells
		// apart by state.
		CameraZoomInBrain.ZoomInAnimFinishedEvent += onZoomInAnimFinished;
		// The stars object must carry a StarsFlowBrain, or the next call fails.
		_starsFlowBrain = stars.GetComponent<StarsFlowBrain>();
		PlayAppStart();
	}
	
	private void PlayAppStart() {
		// Hides the skybox and the whole UI while the pharaoh camera zooms in with the stars
		// running; onZoomInAnimFinished brings them back.
		pharaohAndSpins.SetActive(true);
		skybox.SetActive(false);
		uiRoot.SetActive(false);
		_starsFlowBrain.Activate();
		
		PharaohSpinsBrain brain = pharaohAndSpins.GetComponent<PharaohSpinsBrain>();
		brain.StartCameraZoomInAnim();
	}
	
	/// <summary>
	/// Both branches show the skybox and UI and stop the stars. Start then shows the main panel,
	/// while UraeusInitiation hides it and shows the initiation panel. In any spell state the
	/// handler does nothing.
	/// </summary>
	private void onZoomInAnimFinished() {
		if(state == AppState.Start) {
			skybox.SetActive(true);
			uiRoot.SetActive(true);
			mainUIPanel.gameObject.SetActive(true);
			_starsFlowBrain.Deactivate();
		}
		
		if(state == AppState.UraeusInitiation) {
			skybox.SetActive(true);
			uiRoot.SetActive(true);
			mainUIPanel.gameObject.SetActive(false);
			uraeusInitiationPanel.gameObject.SetActive(true);
			_starsFlowBrain.Deactivate();
		}
	}
	
	/// <summary>
	/// Callback of the description dialog. It first restores the main screen in every case, then
	/// either tries the purchase or logs a "later" event. An item the shop reports unavailable is
	/// logged and alerted without contacting the store. A successful purchase does not cast the
	/// spell; the user has to press its button again.
	/// </summary>
	private void onSpellDialogFinished(SpellType spellType, bool isPurchaseClicked) {
		mainUIPanel.gameObject.SetActive(true);
		pharaohAndSpinsCamera.SetActive(true);
		spellDescriptionDialog.gameObject.SetActive(false);
		
		if(isPurchaseClicked) {
			if(InAppShop.shared().itemAvailable(spellType)) {
				// The purchase starts only once the loading overlay is shown, and the result is
				// logged and alerted only after the overlay is hidden.
				GlobalUI.shared().showLoading(() => {
					InAppShop.shared().purchaseSpell(spellType, delegate(PurchaseState purchaseState, SpellType shopSpellType) {
						GlobalUI.shared().hideLoading(() => {
							

							// Track All purchase status
							string event1_name = "InApp Purchase Status";
							Dictionary<string, string> event1_params = new Dictionary<string, string>();
							event1_params.Add("os", GlobalBrain.PLATFORM_OS);
							event1_params.Add("spell", shopSpellType.ToString());
							// Status is the enum name, e.g. "Done", "Error" or "Cancelled", and is
							// logged for every outcome, including a cancel, which brings no alert.
							event1_params.Add("status", purchaseState.ToString());
							Analytics.save(event1_name, event1_params);
							
							
							// ERROR
							if(purchaseState == PurchaseState.Error) {
								GlobalUI.shared().showAlert(PURCHASE_ERROR_TITLE, PURCHASE_ERROR);
							}
							
							
							if(purchaseState == PurchaseState.Cancelled) {
							}
							
							
							// DONE
							if(purchaseState == PurchaseState.Done) {
								GlobalUI.shared().showAlert(PURCHASE_SUCCESSFUL_TITLE, PURCHASE_DONE);
							}
						});
					});
				});
			} else {
				// Track product availability
				string event1_name = "InApp Purchase Unavailable";
				Dictionary<string, string> event1_params = new Dictionary<string, string>();
				event1_params.Add("os", GlobalBrain.PLATFORM_OS);
				event1_params.Add("spell", spellType.ToString());
				Analytics.save(event1_name, event1_params);
				
				GlobalUI.shared().showAlert(PURCHASE_ERROR_TITLE, PURCHASE_UNAVAILABLE);
			}
		} else {
			// Track spell buy later
			string event1_name = "InApp Purchase Later";
			Dictionary<string, string> event1_params = new Dictionary<string, string>();
			event1_params.Add("os", GlobalBrain.PLATFORM_OS);
			event1_params.Add("spell", spellType.ToString());
			Analytics.save(event1_name, event1_params);
		}
	}
	
	/**
	 * MAIN BUTTONS
	 **/
	public void onAboutClicked() {
		// Hides the main panel and pharaoh camera while About is open; the callback undoes exactly
		// these three steps.
		mainUIPanel.gameObject.SetActive(false);
		pharaohAndSpinsCamera.SetActive(false);
		aboutDialog.gameObject.SetActive(true);
		
		aboutDialog.showAbout(() => {
			mainUIPanel.gameObject.SetActive(true);
			pharaohAndSpinsCamera.SetActive(true);
			aboutDialog.gameObject.SetActive(false);
		});
	}
	
	/// <summary>
	/// Marks the initiation done, relabels its button, hides the initiation objects and returns to
	/// the main screen, then logs one event through saveOnce and one through save.
	/// </summary>
	public void onUraeusInitiationCompleted() {
		_initiationCompleted = true;
		uraeusInitiationButtonLabel.text = "Initiation\nCompleted";
		uraeusInitiationBrain.gameObject.SetActive(false);
		uraeusInitiationPanel.gameObject.SetActive(false);

		pharaohAndSpinsCamera.SetActive(true);
		mainUIPanel.gameObject.SetActive(true);

		// Track
		string event1_name = "Uraeus Initiation Completed Once";
		Dictionary<string, string> event1_params = new Dictionary<string, string>();
		event1_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.saveOnce(event1_name, event1_params);
		
		// Track
		string event2_name = "Uraeus Initiation Completed";
		Dictionary<string, string> event2_params = new Dictionary<string, string>();
		event2_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.save(event2_name, event2_params);
	}
	
	
	/**
	 *  URAEUS
	 **/
	public void onUraeusInitiationClicked() {
		// Once initiation is completed, the button does nothing, so the intro cannot replay.
		if(_initiationCompleted == true) {
			return;
		}
	
		// State must change before the zoom starts, because onZoomInAnimFinished reads it to show
		// the initiation panel instead of the main panel.
		state = AppState.UraeusInitiation;
		pharaohAndSpinsCamera.SetActive(false);
		uraeusInitiationBrain.gameObject.SetActive(true);
		
		skybox.SetActive(false);
		uiRoot.SetActive(false);
		// This is the same StarsFlowBrain that Start cached in _starsFlowBrain.
		stars.GetComponent<StarsFlowBrain>().Activate();
		uraeusInitiationBrain.StartCameraZoomInAnim();
	}
	
	
	/// <summary>
	/// Click events are logged even when the spell is then blocked. The initiation check comes
	/// before the purchase check, so an uninitiated user gets the reminder even for a bought spell.
	/// Cast events are logged only once both checks pass.
	/// </summary>
	public void onUraeusProtectionClicked() {
		// Track unique click
		string event1_name = "Uraeus Protection Clicked Once";
		Dictionary<string, string> event1_params = new Dictionary<string, string>();
		event1_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.saveOnce(event1_name, event1_params);
		
		// Track click
		string event2_name = "Uraeus Protection Clicked";
		Dictionary<string, string> event2_params = new Dictionary<string, string>();
		event2_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.save(event2_name, event2_params);
		
		// Check initiation
		if(_initiationCompleted == false) {
			GlobalUI.shared().showAlert("Reminder", "Please get Uraeus Initiation First");
			return;
		}
		
		// Check purchase status
		if(_debug == false) {
			// An unbought spell opens the description dialog with onSpellDialogFinished as its
			// callback and stops here.
			if(SpellsBrain.shared().spellPurchaseStatus(SpellType.UraeusProtection) == false) {
				mainUIPanel.gameObject.SetActive(false);
				pharaohAndSpinsCamera.SetActive(false);
				spellDescriptionDialog.gameObject.SetActive(true);
				spellDescriptionDialog.showSpellInfo(SpellType.UraeusProtection, onSpellDialogFinished);
				return;
			}
		}
		
		// Track unique casting
		string event3_name = "Uraeus Protection Casted Once";
		Dictionary<string, string> event3_params = new Dictionary<string, string>();
		event3_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.saveOnce(event3_name, event3_params);
		
		// track some more
		string event4_name = "Uraeus Protection Casted";
		Dictionary<string, string> event4_params = new Dictionary<string, string>();
		event4_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.save(event4_name, event4_params);
		
		// Main UI and camera stay hidden for the whole chain and come back only in the last
		// callback.
		state = AppState.UraeusProtectionSpell;
		pharaohAndSpinsCamera.SetActive(false);
		mainUIPanel.gameObject.SetActive(false);
		
		usernameDialog.gameObject.SetActive(true);
		// Each dialog's callback hides it and opens the next: name and gender, then the
		// before-spell dialog, then the cast with that name and gender, then the after-spell
		// dialog, then the main screen. If any step never calls back, the main panel stays hidden.
		usernameDialog.SelectUsernameGender(delegate(string name, bool isMan) {
			usernameDialog.gameObject.SetActive(false);
			beforeSpellDialog.gameObject.SetActive(true);
			
			beforeSpellDialog.showDialog(() => {
				beforeSpellDialog.gameObject.SetActive(false);
				uraeusSpellsBrain.gameObject.SetActive(true);
				uraeusSpellsBrain.castProtectionSpell(name, isMan, () => {
					afterSpellDialog.gameObject.SetActive(true);
					afterSpellDialog.showDialog(() => {
						afterSpellDialog.gameObject.SetActive(false);
						uraeusSpellsBrain.gameObject.SetActive(false);
						pharaohAndSpinsCamera.SetActive(true);
						mainUIPanel.gameObject.SetActive(true);
					});
				});
			});
		});
		
	}
	
	
	/// <summary>
	/// Same gates and chain as Uraeus protection, but it asks through enemyNameDialog and calls
	/// castRevengeSpell.
	/// </summary>
	public void onUraeusRevengeSpellClicked() {
		// Track unique click
		string event1_name = "Uraeus Revenge Clicked Once";
		Dictionary<string, string> event1_params = new Dictionary<string, string>();
		event1_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.saveOnce(event1_name, event1_params);
		
		// Track click
		string event2_name = "Uraeus Revenge Clicked";
		Dictionary<string, string> event2_params = new Dictionary<string, string>();
		event2_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.save(event2_name, event2_params);
		
		// Check initiation
		if(_initiationCompleted == false) {
			GlobalUI.shared().showAlert("Reminder", "Please get Uraeus Initiation First");
			return;
		}
		
		// Check purchase status
		if(_debug == false) {
			if(SpellsBrain.shared().spellPurchaseStatus(SpellType.UraeusRevenge) == false) {
				mainUIPanel.gameObject.SetActive(false);
				pharaohAndSpinsCamera.SetActive(false);
				spellDescriptionDialog.gameObject.SetActive(true);
				spellDescriptionDialog.showSpellInfo(SpellType.UraeusRevenge, onSpellDialogFinished);
				return;
			}
		}
		
		// Track unique casting
		string event3_name = "Uraeus Revenge Casted Once";
		Dictionary<string, string> event3_params = new Dictionary<string, string>();
		event3_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.saveOnce(event3_name, event3_params);
		
		// track some more
		string event4_name = "Uraeus Revenge Casted";
		Dictionary<string, string> event4_params = new Dictionary<string, string>();
		event4_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.save(event4_name, event4_params);
		
		state = AppState.UraeusRevengeSpell;
		pharaohAndSpinsCamera.SetActive(false);
		mainUIPanel.gameObject.SetActive(false);

		// Revenge flows take the name and gender from enemyNameDialog, not usernameDialog.
		enemyNameDialog.gameObject.SetActive(true);
		enemyNameDialog.SelectUsernameGender(delegate(string name, bool isMan) {
			enemyNameDialog.gameObject.SetActive(false);
			beforeSpellDialog.gameObject.SetActive(true);

			beforeSpellDialog.showDialog(() => {
				beforeSpellDialog.gameObject.SetActive(false);
				uraeusSpellsBrain.gameObject.SetActive(true);
				uraeusSpellsBrain.castRevengeSpell(name, isMan, () => {
					afterSpellDialog.gameObject.SetActive(true);
					afterSpellDialog.showDialog(() => {
						afterSpellDialog.gameObject.SetActive(false);
						uraeusSpellsBrain.gameObject.SetActive(false);
						pharaohAndSpinsCamera.SetActive(true);
						mainUIPanel.gameObject.SetActive(true);
					});
				});
			});
		});
	}
	
	
	/**
	 *  HORUS
	 **/
	public void onHorusProtectionSpellClicked() {
		// Track unique casting
		string event3_name = "Horus Protection Casted Once";
		// Horus protection logs no click events and has no initiation or purchase check; every
		// press logs the cast events and runs the chain.
		Dictionary<string, string> event3_params = new Dictionary<string, string>();
		event3_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.saveOnce(event3_name, event3_params);
		
		// track some more
		string event4_name = "Horus Protection Casted";
		Dictionary<string, string> event4_params = new Dictionary<string, string>();
		event4_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.save(event4_name, event4_params);
		
		state = AppState.HorusProtectionSpell;
		pharaohAndSpinsCamera.SetActive(false);
		mainUIPanel.gameObject.SetActive(false);
		
		usernameDialog.gameObject.SetActive(true);
		usernameDialog.SelectUsernameGender(delegate(string name, bool isMan) {
			usernameDialog.gameObject.SetActive(false);
			beforeSpellDialog.gameObject.SetActive(true);
			
			beforeSpellDialog.showDialog(() => {
				beforeSpellDialog.gameObject.SetActive(false);
				horusSpellsBrain.gameObject.SetActive(true);
				horusSpellsBrain.castProtectionSpell(name, isMan, () => {
					afterSpellDialog.gameObject.SetActive(true);
					afterSpellDialog.showDialog(() => {
						afterSpellDialog.gameObject.SetActive(false);
						horusSpellsBrain.gameObject.SetActive(false);
						pharaohAndSpinsCamera.SetActive(true);
						mainUIPanel.gameObject.SetActive(true);
					});
				});
			});
		});
	}
	
	
	/// <summary>
	/// No initiation check here; only the HorusAura purchase gates the cast, and the chain ends in
	/// castAuraCleansingSpell on horusSpellsBrain.
	/// </summary>
	public void onHorusAuraCleansingSpellClicked() {
		// Track unique click
		string event1_name = "Horus Aura Clicked Once";
		Dictionary<string, string> event1_params = new Dictionary<string, string>();
		event1_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.saveOnce(event1_name, event1_params);
		
		// Track click
		string event2_name = "Horus Aura Clicked";
		Dictionary<string, string> event2_params = new Dictionary<string, string>();
		event2_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.save(event2_name, event2_params);
		
		// Check purchase status
		if(_debug == false) {
			if(SpellsBrain.shared().spellPurchaseStatus(SpellType.HorusAura) == false) {
				mainUIPanel.gameObject.SetActive(false);
				pharaohAndSpinsCamera.SetActive(false);
				spellDescriptionDialog.gameObject.SetActive(true);
				spellDescriptionDialog.showSpellInfo(SpellType.HorusAura, onSpellDialogFinished);
				return;
			}
		}
		
		// Track unique casting
		string event3_name = "Horus Aura Casted Once";
		Dictionary<string, string> event3_params = new Dictionary<string, string>();
		event3_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.saveOnce(event3_name, event3_params);
		
		// track some more
		string event4_name = "Horus Aura Casted";
		Dictionary<string, string> event4_params = new Dictionary<string, string>();
		event4_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.save(event4_name, event4_params);
		
		state = AppState.AuraCleansingSpell;
		pharaohAndSpinsCamera.SetActive(false);
		mainUIPanel.gameObject.SetActive(false);
		
		usernameDialog.gameObject.SetActive(true);
		usernameDialog.SelectUsernameGender(delegate(string name, bool isMan) {
			usernameDialog.gameObject.SetActive(false);
			beforeSpellDialog.gameObject.SetActive(true);
			
			beforeSpellDialog.showDialog(() => {
				beforeSpellDialog.gameObject.SetActive(false);
				horusSpellsBrain.gameObject.SetActive(true);
				horusSpellsBrain.castAuraCleansingSpell(name, isMan, () => {
					afterSpellDialog.gameObject.SetActive(true);
					afterSpellDialog.showDialog(() => {
						afterSpellDialog.gameObject.SetActive(false);
						horusSpellsBrain.gameObject.SetActive(false);
						pharaohAndSpinsCamera.SetActive(true);
						mainUIPanel.gameObject.SetActive(true);
					});
				});
			});
		});
	}
	
	
	/// <summary>
	/// Gated only by the HorusRevenge purchase; it asks through enemyNameDialog and casts through
	/// horusSpellsBrain.
	/// </summary>
	public void onHorusRevengeSpellClicked() {
		// Track unique click
		string event1_name = "Horus Revenge Clicked Once";
		Dictionary<string, string> event1_params = new Dictionary<string, string>();
		event1_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.saveOnce(event1_name, event1_params);
		
		// Track click
		string event2_name = "Horus Revenge Clicked";
		Dictionary<string, string> event2_params = new Dictionary<string, string>();
		event2_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.save(event2_name, event2_params);
		
		// Check purchase status
		if(_debug == false) {
			if(SpellsBrain.shared().spellPurchaseStatus(SpellType.HorusRevenge) == false) {
				mainUIPanel.gameObject.SetActive(false);
				pharaohAndSpinsCamera.SetActive(false);
				spellDescriptionDialog.gameObject.SetActive(true);
				spellDescriptionDialog.showSpellInfo(SpellType.HorusRevenge, onSpellDialogFinished);
				return;
			}
		}
		
		// Track unique casting
		string event3_name = "Horus Revenge Casted Once";
		Dictionary<string, string> event3_params = new Dictionary<string, string>();
		event3_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.saveOnce(event3_name, event3_params);
		
		// track some more
		string event4_name = "Horus Revenge Casted";
		Dictionary<string, string> event4_params = new Dictionary<string, string>();
		event4_params.Add("os", GlobalBrain.PLATFORM_OS);
		Analytics.save(event4_name, event4_params);
		
		state = AppState.HorusRevengeSpell;
		pharaohAndSpinsCamera.SetActive(false);
		mainUIPanel.gameObject.SetActive(false);
		
		enemyNameDialog.gameObject.SetActive(true);
		enemyNameDialog.SelectUsernameGender(delegate(string name, bool isMan) {
			enemyNameDialog.gameObject.SetActive(false);
			beforeSpellDialog.gameObject.SetActive(true);
			
			beforeSpellDialog.showDialog(() => {
				beforeSpellDialog.gameObject.SetActive(false);
				horusSpellsBrain.gameObject.SetActive(true);
				horusSpellsBrain.castRevengeSpell(name, isMan, () => {
					afterSpellDialog.gameObject.SetActive(true);
					afterSpellDialog.showDialog(() => {
						afterSpellDialog.gameObject.SetActive(false);
						horusSpellsBrain.gameObject.SetActive(false);
						pharaohAndSpinsCamera.SetActive(true);
						mainUIPanel.gameObject.SetActive(true);
					});
				});
			});
		});
	}
}
