/*
 * Drives the spell overlay. Every start hook sets the title and name, clears the chant line, shows
 * the man or women figure by isMan and shows the overlay. Every stop hook hides all three. Start
 * stores the instance that shared() returns. Between a start and a stop, the chant text is set
 * line by line through setSpellText.
 */
using UnityEngine;

public class SpellUIHelper : MonoBehaviour {
	public GameObject spellOverlay = null;
	public UILabel titleLabel = null;
	public UILabel nameLabel = null;
	public UILabel spellLabel = null;
	public GameObject man = null;
	public GameObject women = null;
	
	private static SpellUIHelper _helper = null;
	
	public static SpellUIHelper shared() {
		return _helper;
	}
	
	void Start () {
		_helper = this;
	}
	
	public void startUraeusProtection(string name, bool isMan) {
		_startSpell("URAEUS PROTECTION", name, isMan);
	}
	
	public void stopUraeusProtection() {
		_stopSpell();
	}
	
	public void startUraeusRevenge(string name, bool isMan) {
		_startSpell("URAEUS REVENGE", name, isMan);
	}
	
	public void stopUraeusRevenge() {
		_stopSpell();
	}
	
	public void startHorusProtection(string name, bool isMan) {
		_startSpell("HORUS PROTECTION", name, isMan);
	}
	
	public void stopHorusProtection() {
		_stopSpell();
	}
	
	public void startHorusAuraCleansing(string name, bool isMan) {
		_startSpell("HORUS AURA CLEANSING", name, isMan);
	}
	
	public void stopHorusAuraCleansing() {
		_stopSpell();
	}
	
	public void startHorusRevenge(string name, bool isMan) {
		_startSpell("HORUS REVENGE", name, isMan);
	}
	
	public void stopHorusRevenge() {
		_stopSpell();
	}
	
	public void setSpellText(string text) {
		spellLabel.text = text;
	}
	
	private void _startSpell(string title, string name, bool isMan) {
		titleLabel.text = title;
		nameLabel.text = name;
		spellLabel.text = "";
		// While a spell runs, exactly one figure is active: isMan true shows man and hides women.
		man.SetActive(isMan);
		women.SetActive(!isMan);
		spellOverlay.SetActive(true);
	}
	
	private void _stopSpell() {
		spellOverlay.SetActive(false);
		man.SetActive(false);
		women.SetActive(false);
	}
}
