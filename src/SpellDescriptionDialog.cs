/*
 * Shows a spell's title, text and price, and remembers which spell and callback it was opened for.
 * On Buy or Later it plays the hide animation and, half a second later, reports the spell and
 * whether Buy was tapped. A second showSpellInfo before that replaces the remembered spell and
 * callback.
 */
using UnityEngine;
using System.Collections;

public class SpellDescriptionDialog : MonoBehaviour {
	public Animator dialogAnimator = null;
	public UILabel titleLabel = null;
	public UILabel descriptionLabel = null;
	public UILabel priceLabel = null;
	
	// In the order of SpellType.
	private static string[] TITLES = {
		"Uraeus Protection",
		"Uraeus Revenge",
		"Horus Aura Cleansing",
		"Horus Revenge"
	};
	private static string[] DESCRIPTIONS = {
		"The cobra goddess guards you and all that surrounds you.",
		"The cobra goddess binds the one who harms you.",
		"The eye of Horus burns away the darkness around you.",
		"The falcon of the sky returns to your enemy all that was sent."
	};
	
	private SpellType _spellType;
	private System.Action<SpellType, bool> _callback;
	
	public void showSpellInfo(SpellType spellType, System.Action<SpellType, bool> callback) {
		_spellType = spellType;
		_callback = callback;
		
		// TITLES and DESCRIPTIONS are indexed by the enum's value, so they must keep its order and
		// length: HorusAura, value 2, gets the third entry.
		titleLabel.text = TITLES[(int)spellType];
		descriptionLabel.text = DESCRIPTIONS[(int)spellType];
		
		// The price shows only when the store lists the spell.
		priceLabel.text = InAppShop.shared().itemAvailable(spellType) ? InAppShop.shared().itemPrice(spellType) : "";
		dialogAnimator.Play("Dialog-Show");
	}
	
	public void onBuyClicked() {
		StartCoroutine(_hideDialog(true));
	}
	
	public void onLaterClicked() {
		StartCoroutine(_hideDialog(false));
	}
	
	private IEnumerator _hideDialog(bool isPurchaseClicked) {
		dialogAnimator.Play("Dialog-Hide");
		yield return new WaitForSeconds(0.5f);
		
		if(_callback != null) {
			_callback(_spellType, isPurchaseClicked);
		}
	}
}
