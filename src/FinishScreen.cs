/*
 * Runs the level-complete screen: an Animator show clip, a Spine fox, a Facebook share button and
 * restart, main-menu and next-level buttons. Appeared holds the Animator at speed 0. A button
 * handler records its choice in buttonNumber and sets the speed back to 1. LoadMM and LoadNext
 * first wait for the rate popup's callback. Disappeared then disables the Animator and acts on
 * buttonNumber. Sharing runs as a coroutine: it shows a progress icon and waits for the game
 * manager's share routine; on success it plays the fox's sharing animation and switches to the
 * FinishScreenNoFB state.
 */
using System.Collections;
using Spine;
using UnityEngine;
using UnityEngine.UI;

public class FinishScreen : MonoBehaviour
{

	[SerializeField]
	public Image dropsDisabled;
	[SerializeField]
	public Image dropsEnabled;

	[SerializeField]
	public Image clockDisabled;
	[SerializeField]
	public Image clockEnabled;

	[SerializeField]
	public Text dropsGot;
	[SerializeField]
	public Text dropsBest;
	[SerializeField]
	public Text dropsNeeded;

	[SerializeField]
	public Text clockGot;
	[SerializeField]
	public Text clockBest;
	[SerializeField]
	public Text clockNeeded;

	[SerializeField]
	private Spine.Unity.SkeletonGraphic fox;

	[SerializeField]
	private AudioSource sharing;

	[SerializeField]
	private AudioSource happy;

	[SerializeField]
	private Button facebook;
	[SerializeField]
	private Image facebookImage;
	[SerializeField]
	private Sprite[] facebookStates;

	[SerializeField]
	public Button next;

	public int dropsCount;
	public int dropsCountMax;

	/// <summary>
	/// -1 means no button chosen yet; Disappeared does nothing for it. 0 is restart, 1 is main menu
	/// and 2 is next level.
	/// </summary>
	private int buttonNumber = -1;

	void Start()
	{
		// Queues a looping idle on track 0 after whatever that track is already playing.
		this.fox.AnimationState.AddAnimation(0, "idle", true, 0f);
		this.fox.AnimationState.Event += HandleSpineEvent;

		this.SetFBState(0); // idle
	}

	private void SetFBState(int index)
	{
		// Index 0 is the idle icon and 1 is the progress icon; an index past the end of
		// facebookStates leaves the sprite unchanged.
		if (index < this.facebookStates.Length)
		{
			this.facebookImage.sprite = this.facebookStates[index];
		}
	}

	void OnEnable()
	{
		this.facebook.interactable = true;

		// Disappeared disables the Animator, so it is enabled again here before the show clip
		// replays.
		this.GetComponent<Animator>().enabled = true;
		this.GetComponent<Animator>().Play("Base Layer.FinishScreen");
	}


	void Update()
	{
	}


	public void Restart()
	{
		this.buttonNumber = 0;
		this.GetComponent<Animator>().speed = 1.0f;
	}

	public void LoadMM()
	{
		this.buttonNumber = 1;
		BaseGameManager<LevelGameManager>.GetInstance().ShowRatePopup(() =>
		{
			this.GetComponent<Animator>().speed = 1.0f;
		});
	}

	public void LoadNext()
	{
		this.buttonNumber = 2;
		BaseGameManager<LevelGameManager>.GetInstance().ShowRatePopup(() =>
		{
			this.GetComponent<Animator>().speed = 1.0f;
		});
	}

	public void ShowLeaderboards()
	{
		BaseGameManager<LevelGameManager>.GetInstance().ShowLeaderboards();
	}

	public void FB()
	{
		this.facebook.interactable = false;
		StartCoroutine(this.InternalFB());
	}
	IEnumerator InternalFB()
	{
		this.SetFBState(1); // progress
		var shareProgress = this.facebookImage.GetComponent<Animation>();
		shareProgress.Play();

		// The nested routine is run by yielding it. Its last yielded value is then read as the
		// share result, so that value has to be a bool or the cast throws.
		IEnumerator result = BaseGameManager<LevelGameManager>.GetInstance().TapFBInFinalScreen(this.dropsCount, this.dropsCountMax, this.clockGot.text);
		yield return result;
		bool succeeded = (bool)result.Current;

		shareProgress.Stop();
		this.SetFBState(0); // idle
		// Undoes any rotation the progress Animation left on the icon once it is stopped.
		this.facebookImage.transform.rotation = Quaternion.Euler(0, 0, 0);
		if (succeeded)
		{
			Debug.Log("Share succeeded!");

			// Clearing first makes sharing play immediately, and idle is queued again to loop
			// after it.
			this.fox.AnimationState.ClearTracks();
			this.fox.AnimationState.AddAnimation(0, "sharing", false, 0f);
			this.fox.AnimationState.AddAnimation(0, "idle", true, 0f);

			this.GetComponent<Animator>().Play("Base Layer.FinishScreenNoFB");
			this.GetComponent<Animator>().speed = 1.0f;
		}
		else
		{
			Debug.Log("Share failed!");
			// Only a failed share unlocks the button again, so a successful share can't be
			// repeated while the screen stays up.
			this.facebook.interactable = true;
		}
	}

	public void Appeared()
	{
		this.GetComponent<Animator>().speed = 0.0f;
	}

	public void Disappeared()
	{
		this.GetComponent<Animator>().enabled = false;
		if (this.buttonNumber == 0)
		{
			BaseGameManager<LevelGameManager>.GetInstance().RestartLevel();
		}
		else if (this.buttonNumber == 1)
		{
			BaseGameManager<LevelGameManager>.GetInstance().LoadMainMenu();
		}
		else if (this.buttonNumber == 2)
		{
			BaseGameManager<LevelGameManager>.GetInstance().LoadNextLevel();
		}
	}

	private void HandleSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.Data.Name == "happy")
		{
			// Both Spine sounds play only while the save's shotsEnabled flag is set.
			if (BaseGameManager<LevelGameManager>.GetInstance().GetSave().shotsEnabled)
			{
				this.happy.Play();
			}
		}
		else if (e.Data.Name == "sharing")
		{
			if (BaseGameManager<LevelGameManager>.GetInstance().GetSave().shotsEnabled)
			{
				this.sharing.Play();
			}
		}
	}

	public void OnFoxTapped()
	{
		var currentTrack = this.fox.AnimationState.GetCurrent(0);

		if (currentTrack.Animation.Name == "idle")
		{
			// Wraps the looping track time into one cycle, e.g. Time 13 with EndTime 6 gives 1.
			// That is below 1.5, so the tap jumps to 2.5; a time between 1.5 and 4 is left alone,
			// so repeated taps don't restart it.
			float time = currentTrack.Time % currentTrack.EndTime;
			if (time < 1.5f || time > 4f)
			{
				currentTrack.Time = 2.5f;
			}
		}
	}
}
