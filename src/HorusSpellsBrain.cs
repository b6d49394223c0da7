/*
 * Plays a Horus spell as a coroutine. Each public cast method takes its start and stop hooks from
 * the shared SpellUIHelper, adds its own chant, sound and particles, and hands them all to one
 * routine. That routine shows the lines one at a time, plays the effect, closes the overlay and
 * then calls back. SpellUIHelper.shared() must already be set, that is its Start must have run,
 * before any cast. The routine belongs to this component, so hiding its object stops a spell
 * partway and the callback never comes.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Runs the three timed Horus spells through one sequence: each has its own chant lines, sound and
/// particle effect.
/// </summary>
public class HorusSpellsBrain : MonoBehaviour {
	public AudioSource protectionAudio;
	public AudioSource auraCleansingAudio;
	public AudioSource revengeAudio;
	
	public ParticleSystem protectionParticle;
	public ParticleSystem auraCleansingParticle;
	public ParticleSystem revengeParticle;
	
	private static string[] PROTECTION_LINES = {
		"HORUS, HORUS, HORUS",
		"EYE OF HORUS, WATCH OVER ME",
		"FALCON OF THE SKY, SPREAD YOUR WINGS AROUND ME",
		"KEEP ALL HARM AWAY, SO MOTE IT BE"
	};
	private static string[] AURA_CLEANSING_LINES = {
		"HORUS, HORUS, HORUS",
		"EYE OF HORUS, LOOK INTO MY LIGHT",
		"BURN AWAY ALL THAT IS DARK AROUND ME",
		"LEAVE ONLY LIGHT, SO MOTE IT BE"
	};
	private static string[] REVENGE_LINES = {
		"HORUS, HORUS, HORUS",
		"FALCON OF THE SKY, FIND THE ONE WHO HARMS ME",
		"RETURN TO THEM ALL THAT THEY SENT",
		"SO MOTE IT BE"
	};
	
	public void castProtectionSpell(string name, bool isMan, Action callback) {
		SpellUIHelper ui = SpellUIHelper.shared();
		StartCoroutine(_castSpell(name, isMan, ui.startHorusProtection, ui.stopHorusProtection, PROTECTION_LINES, protectionAudio, protectionParticle, callback));
	}
	
	public void castAuraCleansingSpell(string name, bool isMan, Action callback) {
		SpellUIHelper ui = SpellUIHelper.shared();
		StartCoroutine(_castSpell(name, isMan, ui.startHorusAuraCleansing, ui.stopHorusAuraCleansing, AURA_CLEANSING_LINES, auraCleansingAudio, auraCleansingParticle, callback));
	}
	
	public void castRevengeSpell(string name, bool isMan, Action callback) {
		SpellUIHelper ui = SpellUIHelper.shared();
		StartCoroutine(_castSpell(name, isMan, ui.startHorusRevenge, ui.stopHorusRevenge, REVENGE_LINES, revengeAudio, revengeParticle, callback));
	}
	
	/// <summary>
	/// Each spell takes about 20 s: 4 s a chant line, then its sound and particles, and 4 s more
	/// before the callback.
	/// </summary>
	IEnumerator _castSpell(string name, bool isMan, Action<string, bool> startSpell, Action stopSpell,
		string[] lines, AudioSource audio, ParticleSystem particle, Action callback) {
		startSpell(name, isMan);
		
		foreach (string line in lines) {
			SpellUIHelper.shared().setSpellText(line);
			yield return new WaitForSeconds(4f);
		}
		
		audio.Play();
		particle.Play();
		// The effect plays for 2 s with the overlay still up, and the callback comes 2 s after the
		// overlay closes.
		yield return new WaitForSeconds(2f);
		
		stopSpell();
		yield return new WaitForSeconds(2f);
		
		// A null callback is allowed and simply skipped.
		if (callback != null) {
			callback();
		}
	}
}
