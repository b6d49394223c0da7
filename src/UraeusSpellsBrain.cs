/*
 * Runs two scripted spell sequences, protection and revenge. Each runs as a coroutine started by a
 * public cast method, which first stores the caller's callback in the single shared _callback
 * field. Each sequence resets and shows the energy object, steps spell text through SpellUIHelper
 * on fixed waits, and tints the two EnergyBrain end colors. It then fades the energy audio while
 * pushing the object along z, plays particles and sounds, and invokes _callback. Because _callback
 * is shared, any running sequence invokes whichever callback was stored last.
 */
using System;
using UnityEngine;
using System.Collections;

public class UraeusSpellsBrain : MonoBehaviour {

  public GameObject enery;
  public AudioSource energyAudio;

  public AudioSource succeededAudio;
  public AudioSource succeededAudio2;
  public AudioSource revengeAudio;
  public AudioSource revengeAudio2;

  public EnergyBrain energyBrain1;
  public EnergyBrain energyBrain2;

  public Color redColor1;
  public Color redColor2;
  public Color greenColor1;
  public Color greenColor2;

  public ParticleSystem protectionParticle;
  public ParticleSystem revengeParticle;

  Action _callback;

  void Start () {
  }

  /// <summary>
  /// Start the spell through this method rather than the coroutine, since the callback is only
  /// stored here. A null callback is allowed and is simply skipped at the end.
  /// </summary>
  public void castProtectionSpell(string name, bool isMan, Action callback) {
    _callback = callback;
    StartCoroutine(_castProtectionSpell(name, isMan));
  }

  IEnumerator _castProtectionSpell(string name, bool isMan) {
    // Resets z to 0 because the fade at the end of a previous cast moves the object far along z.
    var pos = enery.transform.position;
    pos.z = 0;
    enery.transform.position = pos;
    enery.SetActive(true);
    energyAudio.volume = 1;
    energyAudio.Play();
    SpellUIHelper.shared().startUraeusProtection(name, isMan);

    SpellUIHelper.shared().setSpellText("THOTH, THOTH, THOTH");
    // The chant waits add up to 35 seconds (1+1+2+4+4+5+5+5+8) before the success sound and fade
    // begin.
    yield return new WaitForSeconds(1f);

    // The green end colors stay in place after this spell; only the revenge sequence restores
    // earlier colors.
    energyBrain1.endColor = greenColor1;
    yield return new WaitForSeconds(1f);

    energyBrain2.endColor = greenColor2;
    yield return new WaitForSeconds(2f);

    SpellUIHelper.shared().setSpellText("PYRAMID, PYRAMID, PYRAMID");
    yield return new WaitForSeconds(4f);

    SpellUIHelper.shared().setSpellText("URAEUS, URAEUS, URAEUS");
    yield return new WaitForSeconds(4f);

    SpellUIHelper.shared().setSpellText("OH GODDESS GRACIOUS DAY AND NIGHT");
    yield return new WaitForSeconds(5f);

    SpellUIHelper.shared().setSpellText("PROTECT ME WITH ALL YOUR MIGHT");
    yield return new WaitForSeconds(5f);

    SpellUIHelper.shared().setSpellText("I CALL TO THEE TO GIVE ME YOUR MIGHT");
    yield return new WaitForSeconds(5f);

    SpellUIHelper.shared().setSpellText("TO PROTECT ALL THAT, SURROUNDS ME, SO MOTE IT BE");
    yield return new WaitForSeconds(8f);

    succeededAudio.Play();
    SpellUIHelper.shared().stopUraeusProtection();

    // v drops by the frame time from 1 to 0.3, about 0.7 seconds in all. Once it falls below 0.75,
    // about 0.25 seconds in, the object also moves 5000 units per second along z, roughly 2250
    // units by the end.
    float v = 1f;
    while (v > 0.3f) {
      energyAudio.volume = v;      
      v -= Time.deltaTime;
      if (v < 0.75f) {
        pos = enery.transform.position;
        pos.z += Time.deltaTime * 5000f;
        enery.transform.position = pos;
      }
      yield return null;
    }

    enery.SetActive(false);
    energyAudio.Stop();

    yield return new WaitForSeconds(0.8f);
    protectionParticle.Play();
    succeededAudio2.Play();

    yield return new WaitForSeconds(2f);

    if (_callback != null) {
      _callback();
    }
  }

  public void castRevengeSpell(string name, bool isMan, Action callback) {
    _callback = callback;
    StartCoroutine(_castRevengeSpell(name, isMan));
  }

  /// <summary>
  /// Same structure as the protection sequence, but with red colors and chant waits totalling 46
  /// seconds.
  /// </summary>
  IEnumerator _castRevengeSpell(string name, bool isMan) {
    var pos = enery.transform.position;
    pos.z = 0;
    enery.transform.position = pos;
    enery.SetActive(true);
    energyAudio.volume = 1;
    energyAudio.Play();
    SpellUIHelper.shared().startUraeusRevenge(name, isMan);

    // The colors are saved before the red tint and written back after the fade. This returns the
    // brains to their earlier color, such as green left by a prior protection cast.
    Color c1 = energyBrain1.endColor;
    Color c2 = energyBrain2.endColor;

    SpellUIHelper.shared().setSpellText("THOTH, THOTH, THOTH");
    yield return new WaitForSeconds(1f);

    energyBrain1.endColor = redColor1;
    yield return new WaitForSeconds(3f);

    energyBrain2.endColor = redColor2;

    SpellUIHelper.shared().setSpellText("PYRAMID, PYRAMID, PYRAMID");
    yield return new WaitForSeconds(4f);

    SpellUIHelper.shared().setSpellText("URAEUS, URAEUS, URAEUS");
    yield return new WaitForSeconds(4f);

    SpellUIHelper.shared().setSpellText("I BIND YOU FROM EVERYONE, I CLOSE YOUR WORLD, I SHOW YOU ONLY DARKNESS NO LIGHT");
    yield return new WaitForSeconds(8f);

    SpellUIHelper.shared().setSpellText("I PUNISH YOU, YOU CAN NEVER HARM, HURT OR USE MANIPULATION NEVER AGAIN AGAINST ME OR ANYONE ELSE");
    yield return new WaitForSeconds(8f);

    SpellUIHelper.shared().setSpellText("I CHAIN YOU TO THE GROUND SO YOU CAN NOT GET UP, I SICK SNAKES ON YOU, SO THAT YOU MAY SCREAM IN PAIN");
    yield return new WaitForSeconds(9f);

    SpellUIHelper.shared().setSpellText("I PUT EVERYLASTING TORMENT ON YOU, FOREVER AND EVER AS I WILL");
    yield return new WaitForSeconds(5f);

    SpellUIHelper.shared().setSpellText("HAAAAAA!");
    yield return new WaitForSeconds(4f);

    revengeAudio.Play();
    SpellUIHelper.shared().stopUraeusRevenge();

    float v = 1f;
    while (v > 0.3f) {
      energyAudio.volume = v;      
      v -= Time.deltaTime;
      if (v < 0.75f) {
        pos = enery.transform.position;
        pos.z += Time.deltaTime * 5000f;
        enery.transform.position = pos;
      }
      yield return null;
    }
    
    enery.SetActive(false);
    energyAudio.Stop();

    energyBrain1.endColor = c1;
    energyBrain2.endColor = c2;

    yield return new WaitForSeconds(2.2f);
    revengeParticle.Play();
    revengeAudio2.Play();

    yield return new WaitForSeconds(3f);

    if (_callback != null) {
      _callback();
    }
  }
}
