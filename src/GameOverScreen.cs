/*
 * Runs the game-over screen, where restart and rewind each cost one energy point. OnEnable resets
 * the state and plays GameOver, or GameOverWithRewind when rewind is on, from the start. Appeared
 * freezes it with SpeedMultiplier 0. Restart and Rewind try to take energy: on success Disappear
 * replays the clip from its midpoint, and Disappeared acts on buttonNumber. On failure ToEnergy
 * shows the energy panel, and BackButton closes it. Update refreshes the energy counters, the
 * refill countdown, the purchase prices and the video button every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverScreen : MonoBehaviour
{

	// for tutorial
	public bool hideMainMenu;
	public bool rewindEnabled;

    [SerializeField]
    public Text percentText;

    [SerializeField]
	private Image rewindImage;

	[SerializeField]
    public Text attempt;

    [SerializeField]
    public Text record;


	/// <summary>
	/// Set once a leaving action is under way; it blocks further taps and stops Appeared from
	/// freezing the exit animation.
	/// </summary>
	private bool blockTaps = false;

	// Energy block
	private bool inEnergy;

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

	[SerializeField]
	private Animator animator;

	[SerializeField]
	private Button mainMenuButton;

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

	/// <summary>
	/// -1 means no choice; 0 restarts, 1 loads the main menu and 2 revives.
	/// </summary>
	private int buttonNumber = -1;

	void OnEnable()
	{
		if (hideMainMenu) {
			this.mainMenuButton.gameObject.SetActive(false);	
		} else {
			this.mainMenuButton.gameObject.SetActive(true);	
		}

		if (!rewindEnabled) {
			this.animator.Play("Base Layer.GameOver", 0, 0.0f);
		} else {
			this.animator.Play("Base Layer.GameOverWithRewind", 0, 0.0f);
		}
		this.animator.SetFloat("SpeedMultiplier", 1.0f);
		this.buttonNumber = -1;
		this.inEnergy = false;
		this.blockTaps = false;

		// This runs after the hideMainMenu branch, so the tutorial-level check sets the button's
		// final visibility.
		this.mainMenuButton.gameObject.SetActive(
			BaseGameManager<LevelGameManager>.GetInstance().FindGameplay().levelID != (int)LevelGameManager.AllLevels.TUTORIAL
		);

		BaseGameManager<LevelGameManager>.GetInstance().ShowInterstitial();

		float energy = BaseGameManager<LevelGameManager>.GetInstance().UpdateEnergy(0f);
		// Seeds the bar text with a number, because UpdateEnergy parses it to detect energy gains.
		this.energyPoitnsInBar.text = Mathf.FloorToInt(energy).ToString();
	}

	void Update()
	{
			UpdateEnergy();
	}

	private void OnDisable()
	{
	}

	public void Restart()
	{
		if (!blockTaps) {
			// try to get energy
			if (BaseGameManager<LevelGameManager>.GetInstance().UpdateEnergy(-1f) == -1f)
			{
				this.energyBar.Play(() =>
				{
					this.ToEnergy();
				});
			}
			else
			{
				// Taps are blocked before the bar animation starts, so a second tap during it
				// can't spend energy again.
				blockTaps = true;
				this.energyBar.Play(() =>
				{
					this.Disappear(0);
				});
			}
		}
	}

	public void LoadMM()
	{
		if (!blockTaps) {
			blockTaps = true;
			this.Disappear(1);
		}
	}

	public void Rewind()
	{
		if (!blockTaps) {
			// try to get energy
			if (BaseGameManager<LevelGameManager>.GetInstance().UpdateEnergy(-1f) == -1f)
			{
				this.energyBar.Play(() =>
				{
					this.ToEnergy();
				});
			}
			else
			{
				blockTaps = true;
				this.energyBar.Play(() =>
				{
					this.Disappear(2);
				});
			}
		}
	}

	public void Disappear(int button)
	{
		if (!rewindEnabled) {
			// Playing from normalized time 0.5 starts the second half of the clip, which leads to
			// Disappeared.
			this.animator.Play("Base Layer.GameOver", 0, 0.5f);
		} else {
			this.animator.Play("Base Layer.GameOverWithRewind", 0, 0.5f);
		}
		buttonNumber = button;
		this.animator.SetFloat("SpeedMultiplier", 1.0f);
	}

	public void Appeared()
	{
		// Only freezes the clip when the screen has just appeared normally, not during an exit or
		// an energy-panel transition.
		if (!blockTaps && !inEnergy)
		{
			this.animator.SetFloat("SpeedMultiplier", 0.0f);
		}
	}

	public void Disappeared()
	{
		if (buttonNumber == 0)
		{
			BaseGameManager<LevelGameManager>.GetInstance().RestartLevel();
		}
		else if (buttonNumber == 1)
		{
			BaseGameManager<LevelGameManager>.GetInstance().LoadMainMenu();
		}
		else if (buttonNumber == 2)
		{
			BaseGameManager<LevelGameManager>.GetInstance().Revive();
		}
	}

	public void ToEnergy()
	{
		this.inEnergy = true;
		if (!rewindEnabled) {
			// Starts at the end of the transition clip with multiplier -1; BackButton starts the
			// same clip at 0 with +1, so the two run it in opposite directions.
			this.animator.Play("Base Layer.GameOverToEnergy", 0, 1f);
			this.animator.SetFloat("SpeedMultiplier", -1.0f);
		} else {
			this.animator.Play("Base Layer.GameOverWithRewindToEnergy", 0, 1f);
			this.animator.SetFloat("SpeedMultiplier", -1.0f);
		}
	}

	public void BackButton()
	{
		this.inEnergy = false;
		if (!rewindEnabled) {	
			this.animator.Play("Base Layer.GameOverToEnergy", 0, 0.0f);
			this.animator.SetFloat("SpeedMultiplier", 1.0f);
		} else {
			this.animator.Play("Base Layer.GameOverWithRewindToEnergy", 0, 0.0f);
			this.animator.SetFloat("SpeedMultiplier", 1.0f);
		}
	}

	public void Buy100Tries()
	{
		BaseGameManager<LevelGameManager>.GetInstance().Buy100Tries();
	}

	public void BuyInfiniteTries()
	{
		BaseGameManager<LevelGameManager>.GetInstance().BuyInfiniteTries();
	}

	private void UpdateEnergy()
	{
		if (BaseGameManager<LevelGameManager>.GetInstance().GetSave().premium)
		{
			this.energyBar.gameObject.SetActive(false);
			// For premium saves the energy bar is hidden and an open energy panel is closed.
			if (this.inEnergy)
			{
				this.BackButton();
			}
			return;
		}

		float energy = BaseGameManager<LevelGameManager>.GetInstance().UpdateEnergy(0f);

		// Plays the bar animation when the whole-number energy rises past what the bar shows, e.g.
		// bar "3" with energy 4.2.
		if (int.Parse(this.energyPoitnsInBar.text) < Mathf.FloorToInt(energy))
		{
			this.energyBar.Play(null);
		}

		this.energyPointsInCounter.text = Mathf.FloorToInt(energy).ToString();
		this.energyPoitnsInBar.text = Mathf.FloorToInt(energy).ToString();

		if (energy < LevelGameManager.kEnergyMaxByTime)
		{

			// The fractional part is the progress toward the next point. For energy 2.25 the fill
			// is 0.25 and the countdown is ceil(0.75 × kEnergyRefillTime), which is 45 with a
			// refill time of 60.
			this.energyClock.fillAmount = energy - Mathf.Floor(energy);
			this.countDown.gameObject.SetActive(true);
			this.countDown.text = Mathf.CeilToInt((1 - energy + Mathf.Floor(energy)) * LevelGameManager.kEnergyRefillTime).ToString()
				+ " " + BaseGameManager<LevelGameManager>.GetInstance().GetString("GC_SECONDS");
		}
		else
		{
			this.energyClock.fillAmount = 1.0f;
			this.countDown.gameObject.SetActive(false);
		}

		// An empty price text disables the purchase button and shows its offline image.
		if (BaseGameManager<LevelGameManager>.GetInstance().textOf100TriesCost != string.Empty)
		{
			this.tries100Button.interactable = true;
			this.offline100Tries.gameObject.SetActive(false);
			this.price100Tries.text = BaseGameManager<LevelGameManager>.GetInstance().textOf100TriesCost;
		}
		else
		{
			this.tries100Button.interactable = false;
			this.offline100Tries.gameObject.SetActive(true);
			this.price100Tries.text = string.Empty;
		}

		if (BaseGameManager<LevelGameManager>.GetInstance().textOfInfiniteTriesCost != string.Empty)
		{
			this.triesInfiniteButton.interactable = true;
			this.offlineInfiniteTries.gameObject.SetActive(false);
			this.priceInfiniteTries.text = BaseGameManager<LevelGameManager>.GetInstance().textOfInfiniteTriesCost;
		}
		else
		{
			this.triesInfiniteButton.interactable = false;
			this.offlineInfiniteTries.gameObject.SetActive(true);
			this.priceInfiniteTries.text = string.Empty;
		}

		// The video button stays usable only while the game manager reports a video ready.
		if (BaseGameManager<LevelGameManager>.GetInstance().IsVideoReady())
		{

			this.videoButton.interactable = true;
			this.cameraImage.gameObject.SetActive(true);
			this.offlineVideo.gameObject.SetActive(false);
		}
		else
		{
			this.videoButton.interactable = false;
			this.cameraImage.gameObject.SetActive(false);
			this.offlineVideo.gameObject.SetActive(true);
		}
	}

	public void ShowVideo()
	{
		BaseGameManager<LevelGameManager>.GetInstance().ShowVideo(-1);
	}
}
