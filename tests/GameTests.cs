/*
 * Drives the whole app through a simulated engine, tapping named buttons, typing names and
 * advancing time, then checks object states, label texts and the lines recorded in Engine.log. All
 * engine, PlayerPrefs and billing state is static, so the constructor wipes it before each test;
 * Start then builds a Scene and waits past the opening zoom. The Tap, NameAndBegin and CastsFor
 * helpers chain into the standard flow: open a spell, name the figure, let the cast run and return
 * to the menu. The later tests create components directly to check the energy, spline and viewport
 * behaviour frame by frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the start's scene in simulated time, from a clean engine, PlayerPrefs and store.
public class GameTests {
  /// <summary>
  /// Set by Start, or directly by a test that needs to stop before the menu appears; app reads
  /// through it, so it must be set first.
  /// </summary>
  Scene scene;
  AppBrain app { get { return scene.app; } }
  /// <summary>
  /// Suffix the expected analytics lines carry while the platform is Android, as the constructor
  /// sets it; log lines are compared whole, so it must match exactly.
  /// </summary>
  const string OS = " (os=Android-GooglePlay)";

  /// <summary>
  /// The state cleared here is static and outlives each test instance, which is why tests cannot
  /// run in parallel; a purchase flag or saved pref left over would change the next test's menu and
  /// analytics.
  /// </summary>
  public GameTests() {
    Engine.Reset();
    Engine.output = null;
    PlayerPrefs.DeleteAll();
    BillingStore.purchases.Clear();
    BillingStore.nextAnswer = null;
    Application.platform = RuntimePlatform.Android;
  }

  void Start(bool amazon = false) {
    scene = new Scene(amazon);
    // One second past the zoom; the first test shows the menu is still hidden at 3 s and appears
    // by 5 s.
    Engine.Run(Scene.ZOOM_IN_SECONDS + 1);
  }

  // Taps each button as the start does: a tap, then two seconds for the dialogs' animations.
  void Tap(params string[] buttons) {
    foreach (string button in buttons) {
      Assert.True(scene.Tap(button), button + " is not shown");
      Engine.Run(2);
    }
  }

  /// <summary>
  /// Counts exact matches only; prefix searches use Engine.log directly.
  /// </summary>
  static int Count(string line) { return Engine.log.Count(l => l == line); }
  static bool Logged(string line) { return Engine.log.Contains(line); }
  static bool Bought(SpellType spell) { return SpellsBrain.shared().spellPurchaseStatus(spell); }
  /// <summary>
  /// The menu counts as shown only when the UI root and the main panel are both active.
  /// </summary>
  bool Menu() { return app.uiRoot.activeSelf && app.mainUIPanel.gameObject.activeSelf; }

  void Initiate() {
    Tap("initiation");
    // The initiation panel appears only after about three more seconds of zoom, so "complete" can
    // be tapped only after this wait.
    Engine.Run(3);
    Tap("complete");
  }

  // Names the figure, taps OK on the name and before-spell dialogs, and returns as the cast starts.
  void NameAndBegin(string name) {
    Assert.True(scene.Type(name));
    Tap("ok");
    Assert.True(scene.Tap("ok"));
    Engine.Run(0.5);
  }

  // The cast ends in the after-spell dialog after that long; its OK goes back to the menu.
  void CastsFor(double seconds, string title, string lastLine) {
    Assert.True(Logged("SpellTitle: \"" + title + "\""));
    // Together with the 0.5 s below, this puts the end of the cast inside a half-second window
    // around the given length, from 0.3 s before it to 0.2 s after.
    Engine.Run(seconds - 0.3);
    Assert.False(app.afterSpellDialog.gameObject.activeSelf);
    Engine.Run(0.5);
    Assert.True(app.afterSpellDialog.gameObject.activeSelf);
    Assert.True(Logged("SpellText: \"" + lastLine + "\""));
    Tap("ok");
    Assert.True(Menu());
  }

  [Fact]
  public void Start_plays_the_zoom_in_with_the_stars_then_shows_the_menu() {
    scene = new Scene();
    // At 3 s the zoom is still playing with the stars on; two more seconds bring the menu and
    // skybox and turn the stars off.
    Engine.Run(3);
    Assert.Equal("ZoomIn", app.pharaohAndSpinsCamera.GetComponent<Animator>().state);
    Assert.True(app.stars.activeSelf && Logged("particles: Stars"));
    Assert.False(Menu());
    Engine.Run(2);
    Assert.True(Menu() && app.skybox.activeSelf);
    Assert.False(app.stars.activeSelf);
    Assert.True(Logged("analytics: App Install" + OS) && Logged("analytics: App Start" + OS));
  }

  [Fact]
  public void SaveOnce_sends_a_key_only_the_first_time_even_across_runs() {
    Start();
    // PlayerPrefs survive this reset, so the once-only install key is still saved and the second
    // start logs only App Start.
    Engine.Reset();
    Start();
    Assert.False(Logged("analytics: App Install" + OS));
    Assert.True(Logged("analytics: App Start" + OS));
  }

  [Fact]
  public void About_opens_closes_after_a_second_and_visits_the_website() {
    Start();
    // Two website taps open the URL twice but log the analytics event once.
    Tap("about", "website", "website");
    Assert.Equal(2, Count("open URL: http://synorel.example/"));
    Assert.Equal(1, Count("analytics: Open Synorel Website" + OS));
    Assert.True(scene.Tap("close"));
    // At 0.9 s the hide animation is still playing and the menu is hidden; by 1.1 s it is back.
    Engine.Run(0.9);
    Assert.Equal("Dialog-Hide", app.aboutDialog.dialogAnimator.state);
    Assert.False(Menu());
    Engine.Run(0.2);
    Assert.True(Menu());
    Assert.False(app.aboutDialog.gameObject.activeSelf);
    Tap("about");
    // Two openings of the panel yield a single display event.
    Assert.Equal(1, Count("analytics: About Panel Displayed" + OS));
  }

  [Fact]
  public void Restore_closes_about_and_counts_bought_and_revoked_spells() {
    // Set before Start, so the purchase is already granted when the app first loads.
    BillingStore.purchases["spell.uraeusprotection"] = true;
    Start();
    Assert.True(Bought(SpellType.UraeusProtection));
    // The store now reports the first spell revoked and another bought; the restore has to apply
    // both changes.
    BillingStore.purchases["spell.uraeusprotection"] = false;
    BillingStore.purchases["spell.horusaura"] = true;
    Tap("about", "restore");
    Assert.True(Menu());
    Assert.False(Bought(SpellType.UraeusProtection));
    Assert.True(Bought(SpellType.HorusAura));
  }

  [Fact]
  public void Initiation_zooms_in_completes_once_and_goes_back_to_the_menu() {
    Start();
    Tap("initiation");
    // The tap's two seconds are not enough for the zoom; the panel shows only after three more.
    Assert.False(app.uraeusInitiationPanel.gameObject.activeSelf);
    Engine.Run(3);
    Assert.True(app.uraeusInitiationPanel.gameObject.activeSelf);
    Tap("complete");
    Assert.Equal("Initiation\nCompleted", app.uraeusInitiationButtonLabel.text);
    Assert.True(Logged("analytics: Uraeus Initiation Completed Once" + OS) && Logged("analytics: Uraeus Initiation Completed" + OS));
    Assert.True(Menu());
    // After completion the same button no longer opens the panel: five seconds later it has been
    // shown once and the menu is back.
    Tap("initiation");
    Engine.Run(5);
    Assert.Equal(1, Count("shown: UraeusInitiation"));
    Assert.True(Menu());
  }

  [Fact]
  public void Spells_check_the_initiation_then_the_purchase() {
    Start();
    // Before initiation both uraeus spells answer with the Reminder alert, so the alert show
    // animation plays twice.
    Tap("uraeus-protection", "ok", "uraeus-revenge");
    Assert.Equal(2, Count("AlertDialog plays Dialog-Show"));
    Assert.Equal("Reminder", GlobalUI.shared().alertTitleLabel.text);
    Tap("ok");
    Initiate();
    // After initiation none of the four paid spells is bought, so each opens its description
    // dialog rather than the name dialog.
    foreach (string spell in new[] { "uraeus-protection", "uraeus-revenge", "horus-aura", "horus-revenge" }) {
      Tap(spell);
      Assert.True(app.spellDescriptionDialog.gameObject.activeSelf, spell);
      Tap("later");
    }
    Assert.Equal(4, Engine.log.Count(l => l.StartsWith("analytics: InApp Purchase Later")));
    // Declining with "later" must never start a cast.
    Assert.DoesNotContain(Engine.log, l => l.Contains("Casted"));
  }

  [Fact]
  public void Uraeus_protection_casts_for_38_and_a_half_seconds() {
    BillingStore.purchases["spell.uraeusprotection"] = true;
    Start();
    Initiate();
    Tap("uraeus-protection");
    NameAndBegin("Ra");
    // The uraeus cast turns on the energy object as soon as it starts.
    Assert.True(Logged("SpellName: \"Ra\"") && app.uraeusSpellsBrain.enery.activeSelf);
    CastsFor(38.5, "URAEUS PROTECTION", "TO PROTECT ALL THAT, SURROUNDS ME, SO MOTE IT BE");
    Assert.True(Logged("sound: SucceededAudio2") && Logged("particles: ProtectionParticle"));
  }

  [Fact]
  public void Uraeus_revenge_names_the_enemy_and_casts_for_52_seconds() {
    BillingStore.purchases["spell.uraeusrevenge"] = true;
    Start();
    Initiate();
    Tap("uraeus-revenge");
    Assert.True(app.enemyNameDialog.gameObject.activeSelf);
    NameAndBegin("Set");
    CastsFor(52, "URAEUS REVENGE", "HAAAAAA!");
    Assert.True(Logged("sound: RevengeAudio2") && Logged("particles: RevengeParticle"));
  }

  /// <summary>
  /// Needs no purchase and no initiation; the menu tap goes straight to the name dialog.
  /// </summary>
  [Fact]
  public void Horus_protection_is_free_and_casts_its_chant() {
    Start();
    Tap("horus-protection");
    NameAndBegin("Ra");
    CastsFor(20, "HORUS PROTECTION", "KEEP ALL HARM AWAY, SO MOTE IT BE");
    Assert.True(Logged("sound: HorusProtectionAudio") && Logged("particles: HorusProtectionParticle"));
  }

  [Fact]
  public void Horus_aura_cleansing_casts_once_bought() {
    BillingStore.purchases["spell.horusaura"] = true;
    Start();
    Tap("horus-aura");
    NameAndBegin("Ra");
    CastsFor(20, "HORUS AURA CLEANSING", "LEAVE ONLY LIGHT, SO MOTE IT BE");
    Assert.True(Logged("particles: HorusAuraCleansingParticle"));
  }

  [Fact]
  public void Horus_revenge_names_the_enemy_and_casts_once_bought() {
    BillingStore.purchases["spell.horusrevenge"] = true;
    Start();
    Tap("horus-revenge");
    Assert.True(app.enemyNameDialog.gameObject.activeSelf);
    NameAndBegin("Set");
    CastsFor(20, "HORUS REVENGE", "SO MOTE IT BE");
    Assert.True(Logged("particles: HorusRevengeParticle"));
  }

  [Fact]
  public void Buying_an_unpaid_spell_shows_its_price_then_Oops() {
    Start();
    Tap("horus-aura");
    Assert.True(Logged("SpellDescriptionTitle: \"Horus Aura Cleansing\"") && Logged("SpellDescriptionPrice: \"$1.99\""));
    Tap("buy");
    // The loading overlay is shown while buying and hidden again once the error comes back.
    Assert.True(Logged("shown: Loading") && !GlobalUI.shared().loading.activeSelf);
    Assert.True(Logged("analytics: InApp Purchase Status (os=Android-GooglePlay, spell=HorusAura, status=Error)"));
    Assert.Equal("Oops!", GlobalUI.shared().alertTitleLabel.text);
    Assert.Equal(AppBrain.PURCHASE_ERROR, GlobalUI.shared().alertMessageLabel.text);
    Tap("ok");
    Assert.False(GlobalUI.shared().alertDialog.activeSelf);
    Assert.False(Bought(SpellType.HorusAura));
  }

  [Fact]
  public void Purchases_that_are_unlisted_cancelled_or_approved() {
    Start();
    Tap("horus-revenge");
    // A product the store does not list has an empty price, and buying it reports unavailable
    // instead of trying a purchase.
    Assert.Equal("", app.spellDescriptionDialog.priceLabel.text);
    Tap("buy");
    Assert.Equal(AppBrain.PURCHASE_UNAVAILABLE, GlobalUI.shared().alertMessageLabel.text);
    Assert.True(Logged("analytics: InApp Purchase Unavailable (os=Android-GooglePlay, spell=HorusRevenge)"));
    Tap("ok");
    // A cancelled answer logs its status but raises no alert.
    BillingStore.nextAnswer = "User canceled";
    Tap("horus-aura", "buy");
    Assert.True(Logged("analytics: InApp Purchase Status (os=Android-GooglePlay, spell=HorusAura, status=Cancelled)"));
    Assert.False(GlobalUI.shared().alertDialog.activeSelf);
    BillingStore.nextAnswer = BillingStore.Approved;
    Tap("horus-aura", "buy");
    Assert.Equal(AppBrain.PURCHASE_SUCCESSFUL_TITLE, GlobalUI.shared().alertTitleLabel.text);
    Assert.True(Bought(SpellType.HorusAura));
    // Once bought, the same spell goes straight to the name dialog.
    Tap("ok", "horus-aura");
    Assert.True(app.usernameDialog.gameObject.activeSelf);
  }

  [Fact]
  public void Name_dialog_rejects_short_names_and_Name_and_hands_on_the_chosen_figure() {
    Start();
    Assert.True(scene.Tap("horus-protection"));
    // The man figure's animator gets no state until about a second after the tap, then plays Show.
    Engine.Run(0.9);
    Assert.Null(app.usernameDialog.manAnimator.state);
    Engine.Run(0.2);
    Assert.Equal("Show", app.usernameDialog.manAnimator.state);
    // An empty name, a single letter and the literal "NAME" are each refused: the dialog stays
    // open and plays its error animation, three times in all.
    foreach (string name in new[] { "", "R", "NAME" }) {
      scene.Type(name);
      Tap("ok");
      Assert.True(app.usernameDialog.gameObject.activeSelf);
    }
    Assert.Equal(3, Count("UserNameDialog plays Dialog-Error"));
    // Switching figures hides the man and shows the women figure, and the cast keeps that choice.
    Tap("women");
    Assert.Equal("Hide", app.usernameDialog.manAnimator.state);
    Assert.Equal("Show", app.usernameDialog.womenAnimator.state);
    NameAndBegin("Isis");
    Assert.True(Logged("SpellName: \"Isis\"") && SpellUIHelper.shared().women.activeSelf && !SpellUIHelper.shared().man.activeSelf);
  }

  // Through InAppShop as the scene joins it: the listed products and prices, each purchase answer,
  // and a restore that revokes a refunded purchase.
  void ShopAnswers(bool amazon, string cancelled) {
    // The cancelled text differs by store mode, yet both map to Cancelled; "Payment declined" maps
    // to Error and Approved to Done.
    Start(amazon);
    Assert.Equal("$3.99", scene.inAppShop.itemPrice(SpellType.UraeusRevenge));
    Assert.False(scene.inAppShop.itemAvailable(SpellType.HorusRevenge));
    List<PurchaseState> states = new List<PurchaseState>();
    foreach (string answer in new[] { cancelled, "Payment declined", BillingStore.Approved }) {
      BillingStore.nextAnswer = answer;
      scene.inAppShop.purchaseSpell(SpellType.UraeusRevenge, (state, spell) => states.Add(state));
      Engine.Run(0.1);
    }
    Assert.Equal(new[] { PurchaseState.Cancelled, PurchaseState.Error, PurchaseState.Done }, states);
    Assert.True(Bought(SpellType.UraeusRevenge));
    BillingStore.purchases["spell.uraeusrevenge"] = false;
    BillingStore.purchases["spell.uraeusprotection"] = true;
    // The store now reports the bought spell refunded and another spell bought, and the restore
    // must apply both.
    scene.inAppShop.restorePurchases();
    Engine.Run(0.1);
    Assert.False(Bought(SpellType.UraeusRevenge));
    Assert.True(Bought(SpellType.UraeusProtection));
  }

  [Fact]
  public void Google_play_shop_lists_sells_and_restores() { ShopAnswers(false, "User Canceled"); }

  [Fact]
  public void Amazon_shop_lists_sells_and_restores() { ShopAnswers(true, "Unknown Reason"); }

  [Fact]
  public void Back_key_twice_quits_on_Android_only() {
    Start();
    // A press followed by four seconds of waiting does not count toward the double press; only the
    // next two presses, 0.1 s apart, quit the app.
    Input.Release(KeyCode.Escape);
    Engine.Run(4);
    Input.Release(KeyCode.Escape);
    Engine.Run(0.1);
    Assert.False(Application.quit);
    Input.Release(KeyCode.Escape);
    Engine.Run(0.1);
    Assert.True(Application.quit && Logged("quit"));
    Engine.Reset();
    // With a non-Android platform three quick presses never quit.
    Application.platform = RuntimePlatform.LinuxPlayer;
    Start();
    for (int i = 0; i < 3; i++) { Input.Release(KeyCode.Escape); Engine.Run(0.1); }
    Assert.False(Application.quit);
  }

  [Fact]
  public void Energy_tints_and_scrolls_wrapping_and_restarts_when_re_enabled() {
    Start();
    EnergyBrain energy = app.uraeusSpellsBrain.energyBrain1;
    Material material = energy.renderer.material;
    // Toggling the object off and on restarts the tint at startColor.
    energy.gameObject.SetActive(false);
    energy.gameObject.SetActive(true);
    Assert.Equal(energy.startColor, material.GetColor("_TintColor"));
    Engine.Run(0.5);
    // Half a second in, red sits near the midpoint of the two colours, checked to one decimal
    // place.
    Assert.Equal(Color.Lerp(energy.startColor, energy.endColor, 0.5f).r, material.GetColor("_TintColor").r, 1);
    List<float> offsets = new List<float>();
    for (int i = 0; i < 30; i++) { Engine.Frame(); offsets.Add(material.GetTextureOffset("_MainTex").y); }
    // The texture offset never goes past 10 and returns to 0, so it wraps instead of growing.
    Assert.True(offsets.Max() <= 10f && offsets.Contains(0f));
    Assert.True(material.GetColor("_TintColor").r < Color.Lerp(energy.startColor, energy.endColor, 0.5f).r);
  }

  [Fact]
  public void Spline_animator_moves_and_turns_by_its_wrap_mode() {
    Start();
    Spline path = scene.spinPath;
    // Rotation follows the spline orientation at passedTime taken modulo 1.
    Assert.Equal(path.GetOrientationOnSpline(Mathf.Repeat(scene.spin.passedTime, 1)), scene.spin.transform.rotation);
    scene.spin.speed = 0;
    scene.spin.offSet = 0.25f;
    scene.spin.passedTime = 1.5f;
    // With speed 0 the position is passedTime plus offSet, 1.5 + 0.25 = 1.75. Loop keeps the
    // fraction, 0.75; PingPong folds it back to 2 - 1.75 = 0.25; Once clamps it to 1.
    foreach (var (mode, t) in new[] { (WrapMode.Loop, 0.75f), (WrapMode.PingPong, 0.25f), (WrapMode.Once, 1f) }) {
      scene.spin.wrapMode = mode;
      Engine.Frame();
      Assert.Equal(path.GetPositionOnSpline(t), scene.spin.transform.position);
    }
  }

  [Fact]
  public void Spline_followers_take_the_closest_point_the_custom_colour_and_the_pull() {
    Start();
    SplineAnimatorClosestPoint follower = new GameObject("Follower").AddComponent<SplineAnimatorClosestPoint>();
    follower.spline = scene.spinPath;
    follower.target = new GameObject("Target").transform;
    follower.target.position = new Vector3(0, 1, 3);
    follower.offset = 0.1f;
    Spline line = new GameObject("Line").AddComponent<Spline>();
    line.nodes.AddRange(new[] { new Vector3(-10, 0, 0), new Vector3(10, 0, 0) });
    // Custom values 0 and 1 at the two ends; at passedTime 0.5 the value is 0.5, and the test
    // expects the colour (0.5, 0, 0.5).
    line.customValues.AddRange(new[] { 0f, 1f });
    GameObject painted = new GameObject("Painted");
    painted.AddComponent<MeshRenderer>();
    SplineAnimatorCustomValue colours = painted.AddComponent<SplineAnimatorCustomValue>();
    colours.spline = line;
    colours.speed = 0;
    colours.passedTime = 0.5f;
    GameObject body = new GameObject("Body");
    // The body sits straight above the middle of the line, so the expected pull has no x part.
    body.transform.position = new Vector3(0, 2, 0);
    Rigidbody rigidbody = body.AddComponent<Rigidbody>();
    rigidbody.mass = 2;
    body.AddComponent<SplineGravitySimulator>().spline = line;
    Engine.Frame();
    Assert.Equal(-1.2f, follower.transform.position.x, 2);
    Assert.Equal(1.8f, follower.transform.position.z, 2);
    Assert.Equal(new Color(0.5f, 0, 0.5f), painted.GetComponent<MeshRenderer>().material.color);
    Assert.False(rigidbody.useGravity);
    // Expected downward speed after one step: 9.81 / 4 * 0.02 ≈ 0.049, negative, with gravity
    // switched off on the rigidbody.
    Assert.Equal(-9.81f / 4 * 0.02f, rigidbody.velocity.y, 4);
    Assert.Equal(0f, rigidbody.velocity.x, 4);
  }

  [Fact]
  public void Viewport_camera_takes_its_rect_and_size_from_two_transforms() {
    Start();
    GameObject viewportCamera = new GameObject("ViewportCamera");
    viewportCamera.AddComponent<Camera>();
    UIViewport viewport = viewportCamera.AddComponent<UIViewport>();
    viewport.topLeft = new GameObject("TopLeft").transform;
    // The corners sit on thirds of a unit, and the asserted rect and size are exact fractions,
    // compared to four decimal places.
    viewport.topLeft.position = new Vector3(-5, 5f / 3, 0);
    viewport.bottomRight = new GameObject("BottomRight").transform;
    viewport.bottomRight.position = new Vector3(-5f / 3, -5f / 3, 0);
    viewport.fullSize = 3;
    Engine.Frame();
    Rect rect = viewportCamera.GetComponent<Camera>().rect;
    Assert.Equal(0.125f, rect.x, 4);
    Assert.Equal(1f / 3, rect.y, 4);
    Assert.Equal(0.25f, rect.width, 4);
    Assert.Equal(1f, viewportCamera.GetComponent<Camera>().orthographicSize, 4);
  }
}
