// The scene that Unity would load, built in code: every object the scripts expect, with its
// components and inspector fields set, and every button wired. Art is a blank placeholder, and
// objects that the scripts show later start hidden.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Construction runs while Engine.loaded is still false, so AddComponent wakes nothing and
/// SetActive prints nothing. The first Engine frame then calls Awake and OnEnable on every
/// component of the objects left active, in the order the objects were made, and then Start in the
/// same order. Hidden objects wake only when a script shows them.
/// </summary>
public class Scene {
  /// <summary>
  /// The zoom-in clip's end event fires this long after Play("ZoomIn"); Program lets
  /// ZOOM_IN_SECONDS + 1, that is 5 s, of game time pass before it reads its first command.
  /// </summary>
  public const float ZOOM_IN_SECONDS = 4f;

  public readonly AppBrain app;
  public readonly InAppShop inAppShop;
  public readonly Spline spinPath;
  public readonly SplineAnimator spin;

  // Each button: its name, the objects that must all be shown for it to be seen, and its tap.
  readonly List<(string name, GameObject[] shownWhen, Action tap)> _buttons = new List<(string, GameObject[], Action)>();

  public Scene(bool amazon = false) {
    // Frames walk objects in creation order, so SpellsBrain's Start, which sets
    // SpellsBrain.shared(), runs before the Start of every object made after it here.
    new GameObject("GlobalBrain").AddComponent<GlobalBrain>();
    new GameObject("SpellsBrain").AddComponent<SpellsBrain>();
    inAppShop = Add<InAppShop>("Shop");
    GlobalBrain.PLATFORM_OS = amazon ? "Android-Amazon" : "Android-GooglePlay";
    // The shop is a second component on the Shop object, after InAppShop. At the first frame,
    // InAppShop's Awake therefore subscribes to the shop events before the shop's own Awake,
    // OnEnable or Start runs.
    inAppShop.shop = amazon ? inAppShop.gameObject.AddComponent<AmazonShop>() : inAppShop.gameObject.AddComponent<AndroidShop>();

    GlobalUI ui = Add<GlobalUI>("GlobalUI");
    ui.loading = Obj("Loading", false);
    ui.alertDialog = Obj("AlertDialog", false);
    ui.alertAnimator = ui.alertDialog.AddComponent<Animator>();
    ui.alertTitleLabel = Add<UILabel>("AlertTitle");
    ui.alertMessageLabel = Add<UILabel>("AlertMessage");
    // The alert's "ok" is registered before the other dialogs' "ok" buttons, so when the alert and
    // another dialog are both open, Tap("ok") dismisses the alert.
    Button("ok", ui.onAlertOkClicked, ui.alertDialog);

    SpellUIHelper spellUI = Add<SpellUIHelper>("SpellUI");
    spellUI.spellOverlay = Obj("SpellOverlay", false);
    spellUI.titleLabel = Add<UILabel>("SpellTitle");
    spellUI.nameLabel = Add<UILabel>("SpellName");
    spellUI.spellLabel = Add<UILabel>("SpellText");
    spellUI.man = Obj("SpellMan", false);
    spellUI.women = Obj("SpellWomen", false);

    app = Add<AppBrain>("AppBrain");
    app.pharaohAndSpins = Obj("PharaohAndSpins");
    app.pharaohAndSpinsCamera = Obj("PharaohCamera");
    // Camera.main is set by hand to the pharaoh camera; the initiation camera added below never
    // becomes main.
    Camera.main = app.pharaohAndSpinsCamera.AddComponent<Camera>();
    app.pharaohAndSpins.AddComponent<PharaohSpinsBrain>().cameraAnimator = ZoomInCamera(app.pharaohAndSpinsCamera);
    spinPath = Add<Spline>("SpinPath");
    // The last node repeats the first, closing a ring of radius 3 at height 1 around the origin.
    // With four equal segments, t = 0.25 lands on (0, 1, 3) and t = 0.5 on (-3, 1, 0).
    spinPath.nodes.AddRange(new[] { new Vector3(3, 1, 0), new Vector3(0, 1, 3), new Vector3(-3, 1, 0), new Vector3(0, 1, -3), new Vector3(3, 1, 0) });
    spin = Add<SplineAnimator>("Spin");
    spin.spline = spinPath;
    spin.wrapMode = WrapMode.Loop;
    spin.speed = 0.25f;
    // Frames skip the scripts of hidden objects like these until something calls SetActive(true),
    // which then runs their Awake and OnEnable.
    app.stars = Obj("Stars", false);
    app.stars.AddComponent<StarsFlowBrain>();
    app.stars.AddComponent<ParticleSystem>();
    app.skybox = Obj("Skybox", false);
    app.uiRoot = Obj("UIRoot", false);

    app.mainUIPanel = Add<UIPanel>("MainPanel", false);
    // Each menu button counts as shown only while both uiRoot and the main panel are active.
    GameObject[] menu = { app.uiRoot, app.mainUIPanel.gameObject };
    Button("about", app.onAboutClicked, menu);
    Button("initiation", app.onUraeusInitiationClicked, menu);
    Button("uraeus-protection", app.onUraeusProtectionClicked, menu);
    Button("uraeus-revenge", app.onUraeusRevengeSpellClicked, menu);
    Button("horus-protection", app.onHorusProtectionSpellClicked, menu);
    Button("horus-aura", app.onHorusAuraCleansingSpellClicked, menu);
    Button("horus-revenge", app.onHorusRevengeSpellClicked, menu);
    app.uraeusInitiationButtonLabel = Add<UILabel>("InitiationButton");
    app.uraeusInitiationPanel = Add<UIPanel>("InitiationPanel", false);
    Button("complete", app.onUraeusInitiationCompleted, app.uiRoot, app.uraeusInitiationPanel.gameObject);
    GameObject initiation = Obj("UraeusInitiation", false);
    initiation.AddComponent<Camera>();
    app.uraeusInitiationBrain = initiation.AddComponent<UraeusInitiationBrain>();
    app.uraeusInitiationBrain.cameraAnimator = ZoomInCamera(initiation);

    // Each name dialog gets its own toggle group, 1 and 2, so turning a toggle on in one dialog
    // never turns off a toggle in the other.
    app.usernameDialog = NameDialog("UserNameDialog", 1);
    app.enemyNameDialog = NameDialog("EnemyNameDialog", 2);
    app.beforeSpellDialog = Add<BeforeSpellDialog>("BeforeSpellDialog", false);
    app.beforeSpellDialog.dialogAnimator = app.beforeSpellDialog.gameObject.AddComponent<Animator>();
    Button("ok", app.beforeSpellDialog.onOkClicked, app.beforeSpellDialog.gameObject);
    app.afterSpellDialog = Add<BeforeSpellDialog>("AfterSpellDialog", false);
    app.afterSpellDialog.dialogAnimator = app.afterSpellDialog.gameObject.AddComponent<Animator>();
    Button("ok", app.afterSpellDialog.onOkClicked, app.afterSpellDialog.gameObject);

    app.aboutDialog = Add<AboutDialog>("AboutDialog", false);
    app.aboutDialog.dialogAnimator = app.aboutDialog.gameObject.AddComponent<Animator>();
    Button("close", app.aboutDialog.onCloseClicked, app.aboutDialog.gameObject);
    Button("website", app.aboutDialog.onVisitWebsiteClicked, app.aboutDialog.gameObject);
    Button("restore", app.aboutDialog.onRestoreClicked, app.aboutDialog.gameObject);

    SpellDescriptionDialog description = app.spellDescriptionDialog = Add<SpellDescriptionDialog>("SpellDescriptionDialog", false);
    description.dialogAnimator = description.gameObject.AddComponent<Animator>();
    description.titleLabel = Add<UILabel>("SpellDescriptionTitle");
    description.descriptionLabel = Add<UILabel>("SpellDescriptionText");
    description.priceLabel = Add<UILabel>("SpellDescriptionPrice");
    Button("buy", description.onBuyClicked, description.gameObject);
    Button("later", description.onLaterClicked, description.gameObject);

    UraeusSpellsBrain uraeus = app.uraeusSpellsBrain = Add<UraeusSpellsBrain>("UraeusSpells", false);
    uraeus.enery = Obj("Energy", false);
    uraeus.energyAudio = Add<AudioSource>("EnergyAudio");
    uraeus.succeededAudio = Add<AudioSource>("SucceededAudio");
    uraeus.succeededAudio2 = Add<AudioSource>("SucceededAudio2");
    uraeus.revengeAudio = Add<AudioSource>("RevengeAudio");
    uraeus.revengeAudio2 = Add<AudioSource>("RevengeAudio2");
    uraeus.energyBrain1 = Energy("EnergyRing1");
    uraeus.energyBrain2 = Energy("EnergyRing2");
    uraeus.redColor1 = new Color(1f, 0f, 0f);
    uraeus.redColor2 = new Color(0.6f, 0f, 0f);
    uraeus.greenColor1 = new Color(0f, 1f, 0f);
    uraeus.greenColor2 = new Color(0f, 0.6f, 0f);
    uraeus.protectionParticle = Add<ParticleSystem>("ProtectionParticle");
    uraeus.revengeParticle = Add<ParticleSystem>("RevengeParticle");

    HorusSpellsBrain horus = app.horusSpellsBrain = Add<HorusSpellsBrain>("HorusSpells", false);
    horus.protectionAudio = Add<AudioSource>("HorusProtectionAudio");
    horus.auraCleansingAudio = Add<AudioSource>("HorusAuraCleansingAudio");
    horus.revengeAudio = Add<AudioSource>("HorusRevengeAudio");
    horus.protectionParticle = Add<ParticleSystem>("HorusProtectionParticle");
    horus.auraCleansingParticle = Add<ParticleSystem>("HorusAuraCleansingParticle");
    horus.revengeParticle = Add<ParticleSystem>("HorusRevengeParticle");
  }

  /// <summary>
  /// Before the first frame, SetActive only records the flag, because the engine is not loaded yet.
  /// </summary>
  static GameObject Obj(string name, bool active = true) {
    GameObject o = new GameObject(name);
    o.SetActive(active);
    return o;
  }

  /// <summary>
  /// Every component gets an object of its own, so hiding a dialog leaves the labels and inputs
  /// made beside it active.
  /// </summary>
  static T Add<T>(string name, bool active = true) where T : Component, new() { return Obj(name, active).AddComponent<T>(); }

  // A camera whose zoom-in clip calls CameraZoomInBrain.onZoomInAnimFinished when it ends.
  static Animator ZoomInCamera(GameObject camera) {
    camera.AddComponent<CameraZoomInBrain>();
    Animator animator = camera.AddComponent<Animator>();
    // The event runs as an Engine.Invoke owned by this animator, so another Play on it, or hiding
    // the camera object, cancels it before it fires. When it fires, SendMessage calls
    // onZoomInAnimFinished on every script of the camera object that has that method.
    animator.AddEvent("ZoomIn", ZOOM_IN_SECONDS, "onZoomInAnimFinished");
    return animator;
  }

  static EnergyBrain Energy(string name) {
    EnergyBrain energy = Add<EnergyBrain>(name);
    energy.gameObject.AddComponent<MeshRenderer>();
    energy.startColor = new Color(0.2f, 0.4f, 1f);
    energy.endColor = new Color(1f, 1f, 1f);
    return energy;
  }

  UserNameDialog NameDialog(string name, int group) {
    UserNameDialog dialog = Add<UserNameDialog>(name, false);
    dialog.dialogAnimator = dialog.gameObject.AddComponent<Animator>();
    dialog.usernameInput = Add<UIInput>(name + "Input");
    dialog.manToggle = Add<UIToggle>(name + "ManToggle");
    dialog.womenToggle = Add<UIToggle>(name + "WomenToggle");
    dialog.manToggle.group = dialog.womenToggle.group = group;
    dialog.manToggle.onChange.Add(dialog.onManClicked);
    dialog.womenToggle.onChange.Add(dialog.onWomenClicked);
    dialog.manWomen = Obj(name + "ManWomen", false);
    dialog.man = Obj(name + "Man");
    dialog.manAnimator = dialog.man.AddComponent<Animator>();
    dialog.women = Obj(name + "Women");
    dialog.womenAnimator = dialog.women.AddComponent<Animator>();
    // Tapping "man" flips the toggle, but a grouped toggle that can't be none ignores being set
    // off, so tapping it while it is on does nothing. If "man" turns on while "women" is on,
    // onWomenClicked fires first and then onManClicked; if both were off, only onManClicked fires.
    Button("man", () => dialog.manToggle.value = !dialog.manToggle.value, dialog.gameObject);
    Button("women", () => dialog.womenToggle.value = !dialog.womenToggle.value, dialog.gameObject);
    Button("ok", dialog.onOkClicked, dialog.gameObject);
    return dialog;
  }

  void Button(string name, Action tap, params GameObject[] shownWhen) { _buttons.Add((name, shownWhen, tap)); }

  // Taps the first button of that name that is shown; false when none is.
  public bool Tap(string name) {
    // A button counts as seen only if every object in its shownWhen list has activeSelf set. The
    // first match in registration order is tapped, and only that one.
    foreach (var button in _buttons.Where(b => b.name == name && b.shownWhen.All(o => o.activeSelf))) {
      button.tap();
      return true;
    }
    return false;
  }

  // Fills the name field of the name dialog that is open; false when none is.
  public bool Type(string text) {
    // The user name dialog is checked first, so it takes the text if both dialogs are open.
    UserNameDialog dialog = new[] { app.usernameDialog, app.enemyNameDialog }.FirstOrDefault(d => d.gameObject.activeSelf);
    if (dialog == null) return false;
    // Sets the field's value directly; no change event is raised.
    dialog.usernameInput.value = text;
    return true;
  }
}
