using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level in play: the fox, the field and the path splines, the level's time and drops, and the
/// screens of death, finish, pause and the tutorial.
/// </summary>
public class Gameplay : MonoBehaviour
{
    public int levelID;
    public Character character;
    public FieldBehavior field;
    public PlayerCamera playerCamera;
    public Spline pathSpline;
    public Spline secondSpline;
    public Spline thirdSpline;

    // Kept current from the fox each frame; the camera follows the nearest spline.
    public float closestPointOnSplinePath;
    public float closestPointOnSecondarySpline;
    public float closestPointOnThirdSpline;
    public float distanceToPathSpline;
    public float distanceToSecondarySpline;
    public float distanceToThirdSpline;

    public float levelTime;
    public int gold;
    // Character skips its first frame after the level starts, restarts or revives.
    public bool firstFrame = true;

    [SerializeField]
    private GameOverScreen gameOverScreen;
    [SerializeField]
    private FinishScreen finishScreen;
    [SerializeField]
    private Pause pause;
    // The screen shown with the slowdown (it holds the TutorialCircle), then the one shown for a time.
    [SerializeField]
    private GameObject[] tutorialScreens = new GameObject[0];
    [SerializeField]
    private int dropsNeeded;
    [SerializeField]
    private float timeNeeded;

    private bool isPaused;
    // The drops taken when the fox reached the last checkpoint; a revive leaves them taken.
    private List<HexCell> takenDrops = new List<HexCell>();

    private LevelGameManager Manager
    {
        get { return BaseGameManager<LevelGameManager>.GetInstance(); }
    }

    void Update()
    {
        UpdateSpline(pathSpline, ref closestPointOnSplinePath, ref distanceToPathSpline);
        UpdateSpline(secondSpline, ref closestPointOnSecondarySpline, ref distanceToSecondarySpline);
        UpdateSpline(thirdSpline, ref closestPointOnThirdSpline, ref distanceToThirdSpline);
        if (isPaused)
            return;
        levelTime += Time.deltaTime;
        // Escape, the Android back key, opens the pause overlay; Pause leaves it on Escape.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SetGamePaused(true);
            ShowResult(pause.percentText, pause.attempt, pause.record);
            pause.gameObject.SetActive(true);
        }
    }

    private void UpdateSpline(Spline spline, ref float closestPoint, ref float distance)
    {
        distance = float.MaxValue;
        if (spline)
        {
            closestPoint = spline.GetClosestPoint(character.transform.position, 5);
            distance = spline.GetShortestConnection(character.transform.position, 5).magnitude;
        }
    }

    public bool IsGamePaused()
    {
        return isPaused;
    }

    public void SetGamePaused(bool paused)
    {
        isPaused = paused;
    }

    /// <summary>
    /// Progress along the path spline, 0..100.
    /// </summary>
    public int GetLevelPercent()
    {
        return Mathf.FloorToInt(pathSpline.GetClosestPoint(character.transform.position, 5) * 100);
    }

    public void Die()
    {
        if (isPaused)
            return;
        SetGamePaused(true);
        int percent = GetLevelPercent();
        GameSave save = Manager.GetSave();
        save.levelsData[levelID].passed = Mathf.Max(save.levelsData[levelID].passed, percent);
        save.stepsWithoutCrash = 0;
        Manager.SetSave(save, false);
        GameAnalytics.PlayerDied(((LevelGameManager.AllLevels)levelID).ToString(), percent, character.reviveCount == ReviveState.Revived);

        ShowResult(gameOverScreen.percentText, gameOverScreen.attempt, gameOverScreen.record);
        // The rewind is offered once a checkpoint is reached, and only until it is used.
        gameOverScreen.rewindEnabled = character.reviveCount == ReviveState.Revive;
        gameOverScreen.hideMainMenu = levelID == (int)LevelGameManager.AllLevels.TUTORIAL;
        gameOverScreen.gameObject.SetActive(true);
    }

    private void ShowResult(Text percentText, Text attempt, Text record)
    {
        LevelData data = Manager.GetSave().levelsData[levelID];
        percentText.text = GetLevelPercent() + "%";
        attempt.text = Manager.GetString("GC_ATTEMPT") + " " + data.starts;
        record.text = Manager.GetString("GC_RECORD") + " " + data.passed + "%";
    }

    public void Finish()
    {
        if (isPaused)
            return;
        SetGamePaused(true);
        character.isFinished = true;
        bool dropGot = gold >= dropsNeeded;
        bool clockGot = levelTime <= timeNeeded;
        GameSave save = Manager.GetSave();
        LevelData data = save.levelsData[levelID];
        data.passed = 100;
        data.time = data.time == 0 ? levelTime : Mathf.Min(data.time, levelTime);
        data.drops = Mathf.Max(data.drops, gold);
        data.dropGot |= dropGot;
        data.clockGot |= clockGot;
        if (save.levelsData.ContainsKey(levelID + 1))
            save.levelsData[levelID + 1].locked = false;
        Manager.SetSave(save, true);
        GameAnalytics.LevelCompleted(((LevelGameManager.AllLevels)levelID).ToString(), levelTime, gold, data.starts, character.reviveCount == ReviveState.Revived);

        finishScreen.dropsCount = gold;
        finishScreen.dropsCountMax = dropsNeeded;
        finishScreen.dropsGot.text = gold.ToString();
        finishScreen.dropsBest.text = data.drops.ToString();
        finishScreen.dropsNeeded.text = dropsNeeded.ToString();
        finishScreen.clockGot.text = Clock(levelTime);
        finishScreen.clockBest.text = Clock(data.time);
        finishScreen.clockNeeded.text = Clock(timeNeeded);
        finishScreen.dropsEnabled.gameObject.SetActive(dropGot);
        finishScreen.dropsDisabled.gameObject.SetActive(!dropGot);
        finishScreen.clockEnabled.gameObject.SetActive(clockGot);
        finishScreen.clockDisabled.gameObject.SetActive(!clockGot);
        finishScreen.next.gameObject.SetActive(levelID < (int)LevelGameManager.AllLevels.LEVEL_12);
        finishScreen.gameObject.SetActive(true);
    }

    private static string Clock(float seconds)
    {
        return string.Format("{0}:{1:00}", (int)seconds / 60, (int)seconds % 60);
    }

    /// <summary>
    /// At a checkpoint (the fox keeps the time and drops count itself).
    /// </summary>
    public void Snapshot()
    {
        takenDrops = new List<HexCell>(field.GetComponentsInChildren<HexCell>()).FindAll(cell => cell.BonusTaken);
    }

    public void ShowTutorialScreen(bool slowdown)
    {
        tutorialScreens[slowdown ? 0 : 1].SetActive(true);
    }

    public void CloseTutorialScreen()
    {
        foreach (GameObject screen in tutorialScreens)
            screen.SetActive(false);
    }

    public void Resume()
    {
        pause.gameObject.SetActive(false);
        SetGamePaused(false);
    }

    /// <summary>
    /// A new attempt from the start.
    /// </summary>
    public void Restart()
    {
        GameSave save = Manager.GetSave();
        save.levelsData[levelID].starts++;
        Manager.SetSave(save, false);
        character.Restart();
        levelTime = 0;
        gold = 0;
        takenDrops.Clear();
        ResetLevel();
    }

    /// <summary>
    /// Back to the last checkpoint, with the time and drops the fox had there.
    /// </summary>
    public void Revive()
    {
        character.Revive();
        character.reviveCount = ReviveState.Revived;
        levelTime = character.lastReviveTime;
        gold = character.LastReviveDrops;
        ResetLevel();
    }

    private void ResetLevel()
    {
        foreach (HexCell cell in field.GetComponentsInChildren<HexCell>())
            cell.BonusTaken = takenDrops.Contains(cell);
        gameOverScreen.gameObject.SetActive(false);
        finishScreen.gameObject.SetActive(false);
        pause.gameObject.SetActive(false);
        CloseTutorialScreen();
        character.isFinished = false;
        firstFrame = true;
        SetGamePaused(false);
        // After the fox is placed, as these measure its travel from where it stands.
        foreach (LightTweaker c in FindObjectsOfType<LightTweaker>())
            c.Restart();
        foreach (SkyRotator c in FindObjectsOfType<SkyRotator>())
            c.Restart();
        foreach (MaterialColorSwitcher c in FindObjectsOfType<MaterialColorSwitcher>())
            c.Restart();
        foreach (MaterialChanger c in FindObjectsOfType<MaterialChanger>())
            c.Restart();
        foreach (StartPS c in FindObjectsOfType<StartPS>())
            c.Restart();
        foreach (TutorialCollider c in FindObjectsOfType<TutorialCollider>())
            c.Restart();
    }
}
