/*
 * Runs the main menu. It shows a swipeable planet carousel that springs to fixed stops and titles
 * for the planet nearest the current position. It also keeps settings toggles in the save,
 * refreshes the energy counter and shop buttons, and animates moves between the menu, options,
 * credits and energy screens. Start copies level data from the save into the planets and picks the
 * furthest unlocked stop; Update then handles input, carousel physics, titles, background
 * luminance, the back key, energy and planet refresh every frame. The in* flags record which
 * screen is open and decide what BackButton undoes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;

public class MainMenu : MonoBehaviour {
  /// <summary>
  /// Divides mouse motion in pixels to turn it into carousel units; androidDragScale does the same
  /// for touch motion.
  /// </summary>
  [SerializeField]
  private float mouseDragScale = 2000f;
  [SerializeField]
  private float touchDragScale = 2000f;
  [SerializeField]
  private float androidDragScale = 2000f;
  /// <summary>
  /// Spring constant pulling the carousel toward the nearest stop; planetsViscosity below is the
  /// damping against its speed.
  /// </summary>
  [SerializeField]
  private float planetsElastsity = 200f;
  [SerializeField]
  private float planetsViscosity = 20f;
  [SerializeField]
  private AudioSource audioSource;

  /// <summary>
  /// True until the first frame of a mouse press, when the pointer's x is stored as the reference
  /// for later deltas.
  /// </summary>
  private bool firstTouch;
  private float pickerPositionX;
  [SerializeField]
  private List<Planet> planets;
  [SerializeField]
  private List<string> planetTitles;
  [SerializeField]
  private List<string> persTitles;
  [SerializeField]
  private Text currentPlanetTitle;
  [SerializeField]
  private Text currentPersTitle;
  /// <summary>
  /// Carousel position in the PlanetsLoop animation's normalized time, held between
  /// pointsOfAttachment[0] and 0.9999; planetsSpeed is its rate per second.
  /// </summary>
  private float planetsPosition;
  private float planetsSpeed;
  /// <summary>
  /// Stop positions in the same units as planetsPosition; index 0 is only the lower bound and never
  /// a snap target, while index n is the stop for level key n and planets[n-1].
  /// </summary>
  [SerializeField]
  private List<float> pointsOfAttachment;
  [SerializeField]
  private Animator planetsAnimator;
  [SerializeField]
  private Switcher musicButton;
  [SerializeField]
  private Switcher shotsButton;
  [SerializeField]
  private LanguageSwitcher languageButton;
  [SerializeField]
  private Animator about;
  [SerializeField]
  private Image facebookButton;
  [SerializeField]
  private Sprite[] facebookStates;
  [SerializeField]
  private GameObject fade;
  [SerializeField]
  private Button gameCenterButton;

  /// <summary>
  /// Static, so it keeps its value when this scene is loaded again and the logo intro plays only on
  /// the first Start.
  /// </summary>
  private static bool logoShown = false;
  /// <summary>
  /// Every screen transition sets all three of these flags, so at most one of them is true at a
  /// time.
  /// </summary>
  private bool inCredits;
  private bool inEnergy;
  private bool inOptions;
  [SerializeField]
  private SkeletonGraphic logo;

  [SerializeField]
  private Text energyPoitnsInBar;
  [SerializeField]
  private Text energyPointsInCounter;
  [SerializeField]
  private EnergyClock energyClock;
  [SerializeField]
  private Text countDown;
  [SerializeField]
  private Text price100Tries;
  [SerializeField]
  private Text priceInfiniteTries;
  /// <summary>
  /// Set once a level load is under way, so further taps can no longer spend energy or queue
  /// another load.
  /// </summary>
  private bool blockTaps;

  [SerializeField]
  private Button videoButton;
  [SerializeField]
  private Button tries100Button;
  [SerializeField]
  private Button triesInfiniteButton;
  [SerializeField]
  private EnergyBar energyBar;

  [SerializeField]
  private Image offline100Tries;
  [SerializeField]
  private Image offlineInfiniteTries;
  [SerializeField]
  private Image offlineVideo;
  [SerializeField]
  private Image cameraImage;

  void Start() {
    var save = BaseGameManager<LevelGameManager>.GetInstance().GetSave();
    firstTouch = true;
    blockTaps = false;
    pickerPositionX = 0;
    planetsSpeed = 0;
    planetsPosition = 0;
    // Level key 0 has no planet and is skipped; key n fills planets[n-1] and only levels present
    // in the save get their planet activated.
    foreach (var ld in save.levelsData) {
      if (ld.Key != 0) {
        var l = ld.Value;
        planets[ld.Key - 1].gameObject.SetActive(true);
        planets[ld.Key - 1].isLocked = l.locked;
        planets[ld.Key - 1].clock = l.clockGot;
        planets[ld.Key - 1].drop = l.dropGot;
        planets[ld.Key - 1].percentPassed = l.passed;
        // The carousel opens at the stop of the furthest unlocked level: with levels 1 and 2
        // unlocked at stops 0.1 and 0.3, it starts at 0.3.
        if (!l.locked && pointsOfAttachment[ld.Key] > planetsPosition) {
          planetsPosition = pointsOfAttachment[ld.Key];
        }
      }
    }
    // Each switcher's state is set from the save before Clicked is called on it, the same order
    // ClickMusicButton uses.
    musicButton.currentState = save.musicEnabled;
    musicButton.Clicked();
    shotsButton.currentState = save.shotsEnabled;
    shotsButton.Clicked();
    languageButton.SetLanguage(save.language);
    UpdateFacebookButton();

    // The credits animator is frozen on the first frame of its clip and its RectTransform
    // stretched to fill the parent, ready for OptionsToAbout to set speed 1.
    about.speed = 0;
    about.Play("Base Layer.Credits", 0, 0);
    about.gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
    about.gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
    about.gameObject.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
    about.gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
    about.gameObject.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
    about.gameObject.GetComponent<RectTransform>().localRotation = Quaternion.identity;
    about.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
    // On the first visit the menu intro plays from the start, with the logo's appear and looping
    // idle queued but paused at timeScale 0 until StartLogo. On later visits the intro is held at
    // its final frame with multiplier 0 and music starts here.
    if (!logoShown) {
      GetComponent<Animator>().Play("Base Layer.MainMenu", 0, 0);
      GetComponent<Animator>().SetFloat("SpeedMultiplier", 1);
      logo.AnimationState.ClearTracks();
      logo.AnimationState.AddAnimation(0, "appear", false, 0);
      logo.AnimationState.AddAnimation(0, "idle", true, 0);
      logo.timeScale = 0;
      logoShown = true;
    }
    else {
      GetComponent<Animator>().Play("Base Layer.MainMenu", 0, 1);
      GetComponent<Animator>().SetFloat("SpeedMultiplier", 0);
      logo.AnimationState.ClearTracks();
      logo.AnimationState.AddAnimation(0, "idle", true, 0);
      StartMusic();
    }
    // With a delta of 0 the call is used as a read; the bar text is seeded so the int.Parse
    // comparison in UpdateEnergy has a number to start from.
    float energy = BaseGameManager<LevelGameManager>.GetInstance().UpdateEnergy(0);
    energyPoitnsInBar.text = Mathf.FloorToInt(energy).ToString();
  }

  public void StartMusic() {
    if (BaseGameManager<LevelGameManager>.GetInstance().GetSave().musicEnabled) {
      audioSource.Play();
    }
  }
  public void StartLogo() {
    logo.timeScale = 1;
  }

  private void UpdateFacebookButton() {
    // Sprite index 0 is used when logged out and 1 when logged in.
    int i = BaseGameManager<LevelGameManager>.GetInstance().IsFBLoggedIn() ? 1 : 0;
    facebookButton.sprite = facebookStates[i];
  }

  void Update() {
    // Read every frame, not just while touched, so GetDeltaTouch also sees the mouse release and
    // resets its reference.
    float dtouch = GetDeltaTouch();
    if (IsTouched()) {
      // While dragging, speed chases the drag: it grows by 10 times the gap between this frame's
      // drag delta and the distance the current speed covers this frame.
      planetsSpeed += 10f * (dtouch - planetsSpeed * Time.deltaTime);
      planetsPosition += planetsSpeed * Time.deltaTime;
    }
    else {
      // Signed distance to the nearest stop with index 1 or more, starting from stop 1: at
      // position 0.32 with stops 0.1, 0.3 and 0.5 the result is -0.02.
      float nearest = 0;
      nearest = pointsOfAttachment[1] - planetsPosition;
      foreach (var p in pointsOfAttachment) {
        if (Mathf.Abs(p - planetsPosition) < Mathf.Abs(nearest) && pointsOfAttachment.IndexOf(p) != 0) {
          nearest = p - planetsPosition;
        }
      }
      // The spring force is elasticity times the distance and is skipped only when the position
      // sits exactly on a stop.
      if (nearest != 0) {
        planetsSpeed += planetsElastsity * nearest * Time.deltaTime;
      }
      // Damping opposes the motion with strength proportional to |speed|^0.75, so relative to
      // linear drag it is stronger below a speed of 1 and weaker above it.
      planetsSpeed -= planetsViscosity * Mathf.Pow(Mathf.Abs(planetsSpeed), 0.75f) * Mathf.Sign(planetsSpeed) * Time.deltaTime;
      planetsPosition += planetsSpeed * Time.deltaTime;
    }
    // Hard limits: at the lower bound or the 0.9999 cap the position is pinned and the speed
    // zeroed.
    if (planetsPosition < pointsOfAttachment[0]) {
      planetsPosition = pointsOfAttachment[0];
      planetsSpeed = 0;
    }
    if (planetsPosition > 0.9999f) {
      planetsPosition = 0.9999f;
      planetsSpeed = 0;
    }
    int currentPlanet = 1;
    // The carousel is drawn by scrubbing the PlanetsLoop state to planetsPosition as its
    // normalized time.
    planetsAnimator.Play("Base Layer.PlanetsLoop", 0, planetsPosition);
    // currentPlanet ends as the index of the stop closest to the position, ignoring index 0; the
    // title lists are read at currentPlanet - 1.
    foreach (var p in pointsOfAttachment) {
      if (Mathf.Abs(planetsPosition - p) < Mathf.Abs(planetsPosition - pointsOfAttachment[currentPlanet]) && pointsOfAttachment.IndexOf(p) != 0) {
        currentPlanet = pointsOfAttachment.IndexOf(p);
      }
    }
    currentPlanetTitle.text = BaseGameManager<LevelGameManager>.GetInstance().GetString(planetTitles[currentPlanet - 1]);
    currentPersTitle.text = BaseGameManager<LevelGameManager>.GetInstance().GetString(persTitles[currentPlanet - 1]);
    foreach (var p in pointsOfAttachment) {
      var i = pointsOfAttachment.IndexOf(p);
      // Stop i ends the current segment when the position lies strictly between stops i-1 and i,
      // which makes the product of the two differences negative.
      if (i != 0 && Mathf.Sign((planetsPosition - p) * (planetsPosition - pointsOfAttachment[i - 1])) == -1) {
        // Luminance is 0.5 for a locked planet and 0 otherwise, blended across the segment; a
        // quarter of the way from the stop for planets[0] to the one for planets[1], with only
        // planets[1] locked, k is 0.125.
        float s = planets[Mathf.Clamp(i - 2, 0, planets.Count() - 1)].isLocked ? 0.5f : 0;
        float st = planets[Mathf.Clamp(i - 1, 0, planets.Count() - 1)].isLocked ? 0.5f : 0;
        float k = Mathf.Lerp(s, st, (planetsPosition - pointsOfAttachment[i - 1]) / (p - pointsOfAttachment[i - 1]));
        GradientMM gradientMM = this.GetComponentInChildren<GradientMM>();
        if (gradientMM) {
          gradientMM.luminance = k;
        }
      }
    }
    // Escape, which is also the Android back key, only acts while a sub-screen is open.
    if (inOptions || inEnergy || inCredits) {
      if (Input.GetKeyDown(KeyCode.Escape)) {
        BackButton();
      }
    }
    UpdateEnergy();
    UpdatePlanets();
  }

  /// <summary>
  /// Returns this frame's horizontal drag in carousel units, positive when the pointer moves left:
  /// 40 pixels left with scale 2000 gives 0.02. The mouse gives 0 on the press frame, and a moving
  /// touch overrides the mouse value.
  /// </summary>
  private float GetDeltaTouch() {
    float delta = 0;
    if (Input.GetMouseButton(0)) {
      if (firstTouch) {
        firstTouch = false;
        pickerPositionX = Input.mousePosition.x;
      }
      else {
        delta = (pickerPositionX - Input.mousePosition.x) / mouseDragScale;
        pickerPositionX = Input.mousePosition.x;
      }
    }

    if (Input.touchCount > 0) {
      if (Input.GetTouch(0).phase == TouchPhase.Moved) {
        delta = -Input.GetTouch(0).deltaPosition.x / androidDragScale;
      }
    }

    // Releasing the mouse re-arms firstTouch, so the next press starts from its own x instead of
    // jumping from the old one.
    if (Input.GetMouseButtonUp(0)) {
      firstTouch = true;
      pickerPositionX = 0;
    }
    return delta;
  }

  private bool IsTouched() {
    return Input.touchCount > 0 || Input.GetMouseButton(0);
  }

  /// <summary>
  /// Spends one energy; a return of -1 is taken as not enough energy, and the bar then plays and
  /// opens the energy screen instead of loading.
  /// </summary>
  public void LoadLevel(int i) {
    if (!blockTaps) {
      if (BaseGameManager<LevelGameManager>.GetInstance().UpdateEnergy(-1f) != -1f) {
        energyBar.Play(() => {
          BaseGameManager<LevelGameManager>.GetInstance().LoadLevel(i);
        });
        // Set at once, before the bar animation ends and the load runs, so taps during the
        // animation are ignored.
        blockTaps = true;
      }
      else {
        energyBar.Play(() => {
          MMToEnergy();
        });
      }
    }
  }

  public void ShowAchievements() {
    BaseGameManager<LevelGameManager>.GetInstance().ShowAchievements();
  }

  public void ClickMusicButton() {
    var save = BaseGameManager<LevelGameManager>.GetInstance().GetSave();
    save.musicEnabled = !save.musicEnabled;
    musicButton.currentState = save.musicEnabled;
    musicButton.Clicked();
    // The save is written first and then re-read to choose between play and stop, leaving a source
    // that already matches untouched.
    BaseGameManager<LevelGameManager>.GetInstance().SetSave(save, false);
    if (BaseGameManager<LevelGameManager>.GetInstance().GetSave().musicEnabled) {
      if (!audioSource.isPlaying)
        audioSource.Play();
    }
    else {
      if (audioSource.isPlaying)
        audioSource.Stop();
    }
  }

  public void ClickShotsButton() {
    var save = BaseGameManager<LevelGameManager>.GetInstance().GetSave();
    save.shotsEnabled = !save.shotsEnabled;
    BaseGameManager<LevelGameManager>.GetInstance().SetSave(save, false);
    shotsButton.currentState = save.shotsEnabled;
    shotsButton.Clicked();
  }

  public void ClickLanguage() {
    var save = BaseGameManager<LevelGameManager>.GetInstance().GetSave();
    // Steps through language indices 0 to 9 and wraps 9 back to 0; the save is written before
    // LoadLocalization is called.
    if (save.language != 9)
      ++save.language;
    else
      save.language = 0;
    languageButton.SetLanguage(save.language);
    BaseGameManager<LevelGameManager>.GetInstance().SetSave(save, false);
    BaseGameManager<LevelGameManager>.GetInstance().LoadLocalization();
  }

  /// <summary>
  /// Each forward transition plays its state from normalized time 0 at multiplier 1; BackButton
  /// plays the same state from time 1 with multiplier -1 to run it in reverse.
  /// </summary>
  public void MMToOptions() {
    GetComponent<Animator>().Play("Base Layer.MainMenuToOptionsNoAds", 0, 0);
    GetComponent<Animator>().SetFloat("SpeedMultiplier", 1);
    inEnergy = false;
    inCredits = false;
    inOptions = true;
  }

  public void OptionsToAbout() {
    GetComponent<Animator>().Play("Base Layer.OptionsToAboutNoAds", 0, 0);
    GetComponent<Animator>().SetFloat("SpeedMultiplier", 1);
    about.speed = 1;
    about.Play("Base Layer.Credits", 0, 0);
    inEnergy = false;
    inCredits = true;
    inOptions = false;
  }

  public void MMToEnergy() {
    GetComponent<Animator>().Play("Base Layer.MainMenuToEnergy", 0, 0);
    GetComponent<Animator>().SetFloat("SpeedMultiplier", 1);
    inEnergy = true;
    inCredits = false;
    inOptions = false;
  }

  /// <summary>
  /// Undoes only the innermost screen: credits go back to options, while energy and options go back
  /// to the main menu.
  /// </summary>
  public void BackButton() {
    if (inCredits) {
      GetComponent<Animator>().Play("Base Layer.OptionsToAboutNoAds", 0, 1);
      // The credits clip is frozen back on its first frame, so it replays from the start on the
      // next visit.
      about.speed = 0;
      about.Play("Base Layer.Credits", 0, 0);
      inOptions = true;
      inEnergy = false;
      inCredits = false;
    }
    else if (inEnergy) {
      GetComponent<Animator>().Play("Base Layer.MainMenuToEnergy", 0, 1);
      inOptions = false;
      inEnergy = false;
      inCredits = false;
    }
    else if (inOptions) {
      GetComponent<Animator>().Play("Base Layer.MainMenuToOptionsNoAds", 0, 1);
      inOptions = false;
      inEnergy = false;
      inCredits = false;
    }
    GetComponent<Animator>().SetFloat("SpeedMultiplier", -1);
  }

  public void GoToTutorial() {
    BaseGameManager<LevelGameManager>.GetInstance().LoadLevel(0);
  }

  public void TapFB() {

    // The page is opened only in a built player, not in the editor.
    if (!Application.isEditor) {
      Application.OpenURL("https://www.facebook.com/ExampleGamesStudio/");
    }
  }

  public void LogInFb() { StartCoroutine(PrivateLogInFb()); }

  /// <summary>
  /// Logs out when logged in, otherwise waits for the login coroutine to finish; in both cases the
  /// button sprite is refreshed afterwards.
  /// </summary>
  IEnumerator PrivateLogInFb() {
    if (BaseGameManager<LevelGameManager>.GetInstance().IsFBLoggedIn()) {
      BaseGameManager<LevelGameManager>.GetInstance().LogoutFB();
    }
    else {
      yield return BaseGameManager<LevelGameManager>.GetInstance().LoginFB();
    }
    UpdateFacebookButton();
    yield break;
  }

  public void Buy100Tries() {
    BaseGameManager<LevelGameManager>.GetInstance().Buy100Tries();
  }

  public void BuyInfiniteTries() {
    BaseGameManager<LevelGameManager>.GetInstance().BuyInfiniteTries();
  }

  /// <summary>
  /// Premium saves hide the energy bar and leave the energy screen; otherwise the counters, the
  /// refill clock and the shop buttons are refreshed every frame.
  /// </summary>
  void UpdateEnergy() {
    if (BaseGameManager<LevelGameManager>.GetInstance().GetSave().premium) {
      energyBar.gameObject.SetActive(false);
      if (inEnergy) {
        BackButton();
      }
      return;
    }
    float savedEnergy = BaseGameManager<LevelGameManager>.GetInstance().UpdateEnergy(0);
    // The bar animation plays when the whole energy count has risen since the last frame's text,
    // such as text 3 against energy 4.2.
    if (int.Parse(energyPoitnsInBar.text) < Mathf.FloorToInt(savedEnergy)) {
      energyBar.Play(null);
    }
    energyPointsInCounter.text = Mathf.FloorToInt(savedEnergy).ToString();
    energyPoitnsInBar.text = Mathf.FloorToInt(savedEnergy).ToString();
    // Below the time-refill cap, the fractional part fills the clock and the rest of one refill is
    // shown: energy 3.25 with a refill time of 60 gives fill 0.25 and 45 seconds.
    if (savedEnergy < LevelGameManager.kEnergyMaxByTime) {
      energyClock.fillAmount = savedEnergy - Mathf.Floor(savedEnergy);
      countDown.gameObject.SetActive(true);
      countDown.text = Mathf.CeilToInt((1f - savedEnergy + Mathf.Floor(savedEnergy)) * LevelGameManager.kEnergyRefillTime).ToString() + " " + BaseGameManager<LevelGameManager>.GetInstance().GetString("GC_SECONDS");
    }
    else {
      energyClock.fillAmount = 1;
      countDown.gameObject.SetActive(false);
    }
    // An empty price string disables that purchase and shows its offline image; both tiers follow
    // this rule.
    if (BaseGameManager<LevelGameManager>.GetInstance().textOf100TriesCost != string.Empty) {
      tries100Button.interactable = true;
      offline100Tries.gameObject.SetActive(false);
      price100Tries.text = BaseGameManager<LevelGameManager>.GetInstance().textOf100TriesCost;
    }
    else {
      tries100Button.interactable = false;
      offline100Tries.gameObject.SetActive(true);
      price100Tries.text = string.Empty;
    }

    if (BaseGameManager<LevelGameManager>.GetInstance().textOfInfiniteTriesCost != string.Empty) {
      triesInfiniteButton.interactable = true;
      offlineInfiniteTries.gameObject.SetActive(false);
      priceInfiniteTries.text = BaseGameManager<LevelGameManager>.GetInstance().textOfInfiniteTriesCost;
    }
    else {
      triesInfiniteButton.interactable = false;
      offlineInfiniteTries.gameObject.SetActive(true);
      priceInfiniteTries.text = string.Empty;
    }

    // The video button and its camera image are shown only while a video is ready; otherwise the
    // offline image replaces them.
    if (BaseGameManager<LevelGameManager>.GetInstance().IsVideoReady()) {
      videoButton.interactable = true;
      cameraImage.gameObject.SetActive(true);
      offlineVideo.gameObject.SetActive(false);
    }
    else {
      videoButton.interactable = false;
      cameraImage.gameObject.SetActive(false);
      offlineVideo.gameObject.SetActive(true);
    }

  }

  /// <summary>
  /// Re-syncs planets from the save every frame, as Start does. The planet for level key n offers a
  /// video unlock only when key n-2 exists with passed equal to 100 and a video is ready; key 3,
  /// for example, checks key 1.
  /// </summary>
  void UpdatePlanets() {
    var gameSave = BaseGameManager<LevelGameManager>.GetInstance().GetSave();
    foreach (var ld in gameSave.levelsData) {
      if (ld.Key != 0) {
        var l = ld.Value;
        planets[ld.Key - 1].gameObject.SetActive(true);
        planets[ld.Key - 1].isLocked = l.locked;
        planets[ld.Key - 1].clock = l.clockGot;
        planets[ld.Key - 1].drop = l.dropGot;
        planets[ld.Key - 1].percentPassed = l.passed;
        if (gameSave.levelsData.ContainsKey(ld.Key - 2) && gameSave.levelsData[ld.Key - 2].passed == 100) {
          planets[ld.Key - 1].unlockEnabled = BaseGameManager<LevelGameManager>.GetInstance().IsVideoReady();
        }
        else {
          planets[ld.Key - 1].unlockEnabled = false;
        }
      }
    }
  }

  public void ShowUnlockVideo(int level) {
    BaseGameManager<LevelGameManager>.GetInstance().ShowVideo(level);
  }

  public void ShowRewardVideo() {
    // -1 is passed where ShowUnlockVideo would pass a level number.
    BaseGameManager<LevelGameManager>.GetInstance().ShowVideo(-1);
  }

  public void ShowPromo() {
    BaseGameManager<LevelGameManager>.GetInstance().ShowPromo();
  }
}
