using UnityEngine;
using System.Collections;

public class SpellDescriptionDialog : MonoBehaviour {
	public Animator dialogAnimator = null;
	public UILabel titleLabel = null;
	public UILabel descriptionLabel = null;
	public UILabel priceLabel = null;
	
	private SpellType _spellType;
	private System.Action<SpellType, bool> _callback;
	
	public void showSpellInfo(SpellType spellType, System.Action<SpellType, bool> callback) {
		_spellType = spellType;
		_callback = callback;
		
		switch (spellType) {
		case SpellType.UraeusProtection:
			titleLabel.text = "Uraeus Protection";
			descriptionLabel.text = "The cobra goddess guards you and all that surrounds you.";
			break;
		case SpellType.UraeusRevenge:
			titleLabel.text = "Uraeus Revenge";
			descriptionLabel.text = "The cobra goddess binds the one who harms you.";
			break;
		case SpellType.HorusAura:
			titleLabel.text = "Horus Aura Cleansing";
			descriptionLabel.text = "The eye of Horus burns away the darkness around you.";
			break;
		case SpellType.HorusRevenge:
			titleLabel.text = "Horus Revenge";
			descriptionLabel.text = "The falcon of the sky returns to your enemy all that was sent.";
			break;
		}
		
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
