using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using GooglePlayGames;

/// <summary>
/// The game's manager, kept across scenes: save, strings, energy, level loading and the outside
/// services (Play Games, ads, billing, Facebook, the rate popup).
/// </summary>
public class LevelGameManager : BaseGameManager<LevelGameManager>
{
	public enum AllLevels
	{
		TUTORIAL, LEVEL_1, LEVEL_2, LEVEL_3, LEVEL_4, LEVEL_5, LEVEL_6,
		LEVEL_7, LEVEL_8, LEVEL_9, LEVEL_10, LEVEL_11, LEVEL_12
	}

	// Time refills energy up to this; purchases and videos may go past it.
	public const float kEnergyMaxByTime = 5f;
	// Seconds for one point to come back.
	public const float kEnergyRefillTime = 300f;
	private const int kRatePopupRemindDays = 3;

	[SerializeField]
	private string promoUrl = "https://play.google.com/store/apps/developer?id=ExampleGamesStudio";

	private int levelId;
	private Dictionary<string, string> strings;

	public int LevelId
	{
		get { return levelId; }
	}

	public string textOf100TriesCost
	{
		get { return Billing.Price(Billing.k100Tries); }
	}

	public string textOfInfiniteTriesCost
	{
		get { return Billing.Price(Billing.kInfiniteTries); }
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		// The local save is read first, so SaveSystem has its backup before the cloud answers.
		GetSave();
		LoadLocalization();
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate(success =>
		{
			if (success)
				GetComponent<SaveSystem>().OpenGPSave(SaveSystem.gpSaveFilename, GetComponent<SaveSystem>().SavedGameOpenedForLoad);
		});
		StartGame();
	}

	public void StartGame()
	{
		SceneManager.LoadScene("MainMenu");
	}

	public GameSave GetSave()
	{
		return GetComponent<SaveSystem>().GetSave();
	}

	public void SetSave(GameSave save, bool forceCloud)
	{
		GetComponent<SaveSystem>().SetSave(save, forceCloud);
		if (forceCloud && Social.localUser.authenticated)
			GetComponent<SaveSystem>().OpenGPSave(SaveSystem.gpSaveFilename, GetComponent<SaveSystem>().SavedGameOpenedForSave);
	}

	/// <summary>
	/// strings.csv: a header, then a key and its text in each language, separated by ';'.
	/// </summary>
	public void LoadLocalization()
	{
		strings = new Dictionary<string, string>();
		string[] lines = Resources.Load<TextAsset>("strings").text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 1; i < lines.Length; i++)
		{
			string[] cells = lines[i].Split(';');
			strings[cells[0]] = cells[1 + GetSave().language];
		}
	}

	public string GetString(string key)
	{
		return strings[key];
	}

	/// <summary>
	/// Refills by the time passed, then applies delta. Returns the points, or -1 when a spend
	/// can't be covered (nothing changes then). Premium spends nothing.
	/// </summary>
	public float UpdateEnergy(float delta)
	{
		var save = GetSave();
		if (save.premium)
			return save.energyPoints;
		DateTime now = DateTime.Now;
		if (save.energyPoints < kEnergyMaxByTime)
			save.energyPoints = Mathf.Min(save.energyPoints + (float)(now - save.energyLastUpdated).TotalSeconds / kEnergyRefillTime, kEnergyMaxByTime);
		save.energyLastUpdated = now;
		if (save.energyPoints + delta < 0)
			return -1f;
		if (delta != 0)
		{
			save.energyPoints += delta;
			SetSave(save, false);
		}
		return save.energyPoints;
	}

	public void LoadLevel(int i)
	{
		levelId = i;
		var save = GetSave();
		save.levelsData[i].starts++;
		SetSave(save, false);
		GameAnalytics.LevelStarted(((AllLevels)i).ToString());
		SceneManager.LoadScene("Loading");
	}

	/// <summary>
	/// Called by the loading screen.
	/// </summary>
	public AsyncOperation LoadLevelAsync()
	{
		return SceneManager.LoadSceneAsync("Level" + levelId);
	}

	public void LoadNextLevel()
	{
		LoadLevel(levelId + 1);
	}

	public void LoadMainMenu()
	{
		SceneManager.LoadScene("MainMenu");
	}

	public void RestartLevel()
	{
		Gameplay gameplay = FindGameplay();
		GameAnalytics.LevelRestarted(((AllLevels)gameplay.levelID).ToString(), gameplay.character.reviveCount == ReviveState.Revived);
		gameplay.Restart();
	}

	public void Revive()
	{
		FindGameplay().Revive();
	}

	public Gameplay FindGameplay()
	{
		return FindObjectOfType<Gameplay>();
	}

	public void GCStep()
	{
		var save = GetSave();
		save.steps++;
		save.stepsWithoutCrash++;
		if (save.stepsWithoutCrash > save.stepsWithoutCrashMax)
			save.stepsWithoutCrashMax = save.stepsWithoutCrash;
		SetSave(save, false);
	}

	public void GCJump()
	{
		var save = GetSave();
		save.jumps++;
		SetSave(save, false);
	}

	public void ShowAchievements()
	{
		Social.ShowAchievementsUI();
	}

	public void ShowLeaderboards()
	{
		Social.ShowLeaderboardUI();
	}

	/// <summary>
	/// Shows the popup once its remind time has come, then calls back.
	/// </summary>
	public void ShowRatePopup(Action callback)
	{
		StartCoroutine(RatePopup(callback));
	}

	IEnumerator RatePopup(Action callback)
	{
		var save = GetSave();
		if (DateTime.Now >= save.ratePopupRemindTime)
		{
			GameAnalytics.RatePopupOpened();
			var answer = new Promise<MNDialogResult>();
			MNRateUsPopup.Show(GetString("RATE_TITLE"), GetString("RATE_MESSAGE"), result => answer.Done(true, result));
			yield return new WaitForPromise<MNDialogResult>(answer);
			GameAnalytics.RatePopupClosed(answer.Result);
			// Only REMIND asks again later; after RATED or DECLINED the popup is not shown again.
			save.ratePopupRemindTime = answer.Result == MNDialogResult.REMIND ? DateTime.Now.AddDays(kRatePopupRemindDays) : DateTime.MaxValue;
			SetSave(save, false);
		}
		callback();
	}

	public void ShowInterstitial()
	{
		Ads.ShowInterstitial();
	}

	public bool IsVideoReady()
	{
		return Ads.IsVideoReady();
	}

	/// <summary>
	/// A watched video unlocks the level, or with -1 gives an energy point.
	/// </summary>
	public void ShowVideo(int level)
	{
		StartCoroutine(WatchVideo(level));
	}

	IEnumerator WatchVideo(int level)
	{
		var watched = new Promise<bool>();
		Ads.ShowVideo(result => watched.Done(result == AdResult.Finished));
		yield return new WaitForPromise<bool>(watched);
		if (!watched.IsSucceeded())
			yield break;
		if (level >= 0)
		{
			var save = GetSave();
			save.levelsData[level].locked = false;
			SetSave(save, false);
		}
		else
		{
			UpdateEnergy(1f);
		}
	}

	public void Buy100Tries()
	{
		StartCoroutine(Purchase(Billing.k100Tries));
	}

	public void BuyInfiniteTries()
	{
		StartCoroutine(Purchase(Billing.kInfiniteTries));
	}

	IEnumerator Purchase(string product)
	{
		var paid = new Promise<bool>();
		Billing.Purchase(product, success => paid.Done(success));
		yield return new WaitForPromise<bool>(paid);
		if (!paid.IsSucceeded())
			yield break;
		if (product == Billing.kInfiniteTries)
			GetSave().premium = true;
		else
			UpdateEnergy(100f);
		SetSave(GetSave(), true);
	}

	public bool IsFBLoggedIn()
	{
		return FacebookService.IsLoggedIn;
	}

	public IEnumerator LoginFB()
	{
		var login = new Promise<bool>();
		FacebookService.LogIn(success => login.Done(success));
		yield return new WaitForPromise<bool>(login);
		GameAnalytics.LoginToFacebook(login.IsSucceeded());
	}

	public void LogoutFB()
	{
		FacebookService.LogOut();
	}

	/// <summary>
	/// Shares the finished level; the last value yielded is whether the share went through.
	/// </summary>
	public IEnumerator TapFBInFinalScreen(int drops, int dropsMax, string clock)
	{
		var share = new Promise<bool>();
		FacebookService.Share(string.Format(GetString("FB_SHARE"), drops, dropsMax, clock), success => share.Done(success));
		yield return new WaitForPromise<bool>(share);
		if (share.IsSucceeded())
			GameAnalytics.ShareLevelCompleted(((AllLevels)levelId).ToString());
		yield return share.IsSucceeded();
	}

	public void ShowPromo()
	{
		Application.OpenURL(promoUrl);
	}
}
