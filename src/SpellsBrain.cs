/*
 * Keeps each spell's bought flag in PlayerPrefs under "spell-" plus the enum name, such as
 * "spell-HorusAura", and saves at once; an unset key reads as not bought.
 */
using UnityEngine;

public class SpellsBrain : MonoBehaviour {
	private static SpellsBrain _brain = null;
	
	public static SpellsBrain shared() {
		return _brain;
	}
	
	void Start () {
		_brain = this;
	}
	
	public bool spellPurchaseStatus(SpellType spellType) {
		return PlayerPrefs.GetInt("spell-" + spellType, 0) == 1;
	}
	
	public void setSpellPurchaseStatus(SpellType spellType, bool purchased) {
		PlayerPrefs.SetInt("spell-" + spellType, purchased ? 1 : 0);
		PlayerPrefs.Save();
	}
}
