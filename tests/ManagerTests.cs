using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>
/// The game manager's jobs: start, save and cloud save, energy, level loading, the outside
/// services and the strings.
/// </summary>
public class ManagerTests : GameTest
{
    /// <summary>
    /// Event names in the order they were logged; LastEvent gives the parameters of the latest
    /// event of one name and throws if none was logged.
    /// </summary>
    static IEnumerable<string> EventNames => Analytics.Events.Select(e => e.Key);
    static IDictionary<string, object> LastEvent(string name) => Analytics.Events.Last(e => e.Key == name).Value;
    GameSave Cloud(string name) => GameSave.FromByteArray(File.ReadAllBytes(Path.Combine(DataPath, "SavedGames", name)));

    public override void Dispose()
    {
        // Back to what the host starts with.
        Billing.paid = false;
        Ads.videoResult = AdResult.Finished;
        Ads.videoReady = true;
        MNRateUsPopup.answer = MNDialogResult.REMIND;
        FacebookService.shareSucceeds = FacebookService.loginSucceeds = true;
        PlayGamesPlatform.pickedSavedGame = SaveSystem.backupSaveFilename;
        PlayGamesPlatform.signInSucceeds = true;
        PlayGamesPlatform.offline = false;
        // The switches are static and outlive the test object, so they are reset before the base
        // teardown runs.
        base.Dispose();
    }

    [Fact]
    public void StartOpensTheMenuWithANewSaveThenWithTheSavedOne()
    {
        Frames(3);
        Assert.NotNull(Find<MainMenu>());
        Assert.True(Social.localUser.authenticated);
        var save = Manager.GetSave();
        // A new save opens level 1 only and holds 13 level entries.
        Assert.False(save.levelsData[1].locked);
        Assert.True(save.levelsData[2].locked);
        Assert.Equal(13, save.levelsData.Count);
        Assert.Equal("Play", Manager.GetString("MM_PLAY"));

        save.levelsData[2].locked = false;
        save.language = 2;
        // false sends no cloud copy; the change only has to survive Rerun through the local save.
        Manager.SetSave(save, false);
        Rerun();
        Frames(3);
        Assert.NotNull(Find<MainMenu>());
        Assert.False(Manager.GetSave().levelsData[2].locked);
        Assert.Equal("Spielen", Manager.GetString("MM_PLAY"));
    }

    [Fact]
    public void EnergyIsSpentRefusedAtNoneRefilledByTimeAndFreeForPremium()
    {
        Frames(3);
        var save = Manager.GetSave();
        // A fresh save starts full, so spending one leaves the maximum minus one; 3 is the decimal
        // precision.
        Assert.Equal(LevelGameManager.kEnergyMaxByTime - 1, Manager.UpdateEnergy(-1), 3);
        save.energyPoints = 0.5f;
        // Spending 1 from 0.5 would go below zero: the call returns -1 and leaves the points as
        // they were.
        Assert.Equal(-1f, Manager.UpdateEnergy(-1));
        Assert.Equal(0.5f, save.energyPoints, 2);
        save.energyLastUpdated = DateTime.Now.AddSeconds(-2 * LevelGameManager.kEnergyRefillTime);
        // Two refill periods since the last update add two points: 0.5 + 2 = 2.5.
        Assert.Equal(2.5f, Manager.UpdateEnergy(0), 2);
        save.energyLastUpdated = DateTime.Now.AddDays(-1);
        // A day of refill stops at the time-based maximum rather than growing past it.
        Assert.Equal(LevelGameManager.kEnergyMaxByTime, Manager.UpdateEnergy(0));
        save.premium = true;
        save.energyPoints = 0;
        // Premium spends nothing, so the call is not refused and the points stay at zero.
        Assert.NotEqual(-1f, Manager.UpdateEnergy(-1));
        Assert.Equal(0, save.energyPoints);
    }

    [Fact]
    public void LevelLoadsThroughTheLoadingScreenForTwoSeconds()
    {
        Frames(3);
        Manager.LoadLevel(1);
        Frames(1);
        Assert.Equal(Manager.GetString("QUOTE_1"), Host.Get<Text>(Find<LoadingScreen>(), "textField").text);
        // After one frame the loading screen already shows the first quote, the noise effect is on
        // and the start is counted.
        Assert.True(Camera.main.GetComponent<NoiseAndScratches>().enabled);
        Assert.Equal(1, Manager.GetSave().levelsData[1].starts);
        Assert.Equal("LEVEL_1", LastEvent("levelStarted")["level"]);
        // The gameplay scene is not there at 1.9 s but is by 2.1 s.
        Seconds(1.9f);
        Assert.Null(Find<Gameplay>());
        Seconds(0.2f);
        Assert.Equal(1, Find<Gameplay>().levelID);
    }

    [Fact]
    public void ReviveReturnsToTheCheckpointAndRestartToTheStart()
    {
        Frames(3);
        Manager.LoadLevel(1);
        Seconds(2.2f);
        var gameplay = Find<Gameplay>();
        var start = gameplay.character.currentCellPoint;
        // Turn at each corner until the checkpoint, then run off the next corner.
        var turned = new HashSet<Gamelogic.Grids.FlatHexPoint>();
        // 1200 frames caps the run if the game never pauses; turns are pressed only while no
        // revive is earned and only on the first visit to a corner, so after the checkpoint the
        // character runs straight off.
        for (int i = 0; i < 1200 && !gameplay.IsGamePaused(); i++)
        {
            var at = gameplay.character.currentCellPoint;
            if (gameplay.character.reviveCount == ReviveState.NoRevive && LevelScene.Corners.TryGetValue(at, out var key) && turned.Add(at))
                Input.Press(key);
            Frames(1);
        }
        Assert.Equal(ReviveState.Revive, gameplay.character.reviveCount);
        Assert.NotNull(Find<GameOverScreen>());

        Manager.Revive();
        // Revive puts both the cell and the level clock back to the values stored at the
        // checkpoint and unpauses.
        Assert.Equal(gameplay.character.lastRevivePoint, gameplay.character.currentCellPoint);
        Assert.Equal(gameplay.character.lastReviveTime, gameplay.levelTime);
        Assert.False(gameplay.IsGamePaused());

        Manager.RestartLevel();
        Assert.Equal("easy", LastEvent("levelRestarted")["difficulty"]);
        Assert.Equal(start, gameplay.character.currentCellPoint);
        Assert.Equal(0, gameplay.levelTime);
        Frames(2);
        // Restart sets the clock to zero, and it runs again only once frames pass.
        Assert.True(gameplay.levelTime > 0);
    }

    [Fact]
    public void PurchasesGiveNothingUnpaidAndTheirGoodsWhenPaid()
    {
        Frames(3);
        var menu = Find<MainMenu>();
        menu.Buy100Tries();
        menu.BuyInfiniteTries();
        Frames(2);
        // Unpaid purchases leave the full starting energy and no premium.
        Assert.Equal(LevelGameManager.kEnergyMaxByTime, Manager.UpdateEnergy(0), 3);
        Assert.False(Manager.GetSave().premium);

        Billing.paid = true;
        menu.Buy100Tries();
        Frames(2);
        // Paid tries add 100 on top of the time-based maximum, so energy can exceed it.
        Assert.Equal(LevelGameManager.kEnergyMaxByTime + 100, Manager.UpdateEnergy(0), 3);
        menu.BuyInfiniteTries();
        Frames(2);
        Assert.True(Manager.GetSave().premium);
    }

    [Fact]
    public void VideosGiveEnergyOrUnlockALevelOnlyWhenWatched()
    {
        Frames(3);
        var save = Manager.GetSave();
        save.energyPoints = 0;
        // Setting the update time to now keeps the refill from adding to the single point the
        // reward video gives.
        save.energyLastUpdated = DateTime.Now;
        var menu = Find<MainMenu>();
        menu.ShowRewardVideo();
        menu.ShowUnlockVideo(5);
        Frames(2);
        Assert.Equal(1f, Manager.UpdateEnergy(0), 2);
        Assert.False(save.levelsData[5].locked);

        Ads.videoResult = AdResult.Skipped;
        menu.ShowUnlockVideo(6);
        Frames(2);
        // A skipped video unlocks nothing.
        Assert.True(save.levelsData[6].locked);

        // With no video ready the menu shows it offline, and one shown anyway fails.
        Ads.videoResult = AdResult.Finished;
        Ads.videoReady = false;
        menu.ShowUnlockVideo(6);
        Frames(2);
        Assert.True(save.levelsData[6].locked);
        Assert.True(Host.Get<Image>(menu, "offlineVideo").gameObject.activeSelf);
    }

    [Fact]
    public void RatePopupShowsOnlyFromItsRemindTimeThenCallsBack()
    {
        Frames(3);
        var save = Manager.GetSave();
        int calls = 0;
        // Before the remind time the callback runs at once and no popup is logged.
        save.ratePopupRemindTime = DateTime.Now.AddHours(1);
        Manager.ShowRatePopup(() => calls++);
        Assert.Equal(1, calls);
        Assert.DoesNotContain("ratePopupShown", EventNames);

        save.ratePopupRemindTime = DateTime.Now.AddSeconds(-1);
        MNRateUsPopup.answer = MNDialogResult.RATED;
        Manager.ShowRatePopup(() => calls++);
        // With the popup shown, the callback waits for the answer, which comes a frame or more
        // later.
        Assert.Equal(1, calls);
        Frames(2);
        Assert.Equal(2, calls);
        Assert.Equal(new[] { "ratePopupShown", "ratePopupClosed" }, EventNames.Where(e => e.StartsWith("ratePopup")));
        Assert.Equal("RATED", LastEvent("ratePopupClosed")["result"]);

        // Only REMIND asks again, in three days; after RATED or DECLINED it is not shown again.
        foreach (var answer in new[] { MNDialogResult.RATED, MNDialogResult.DECLINED, MNDialogResult.REMIND })
        {
            MNRateUsPopup.answer = answer;
            Manager.ShowRatePopup(() => calls++);
            Frames(2);
            // A remind time past a hundred years from now stands for never again.
            Assert.Equal(answer != MNDialogResult.REMIND, save.ratePopupRemindTime > DateTime.Now.AddYears(100));
            save.ratePopupRemindTime = DateTime.Now.AddSeconds(-1);
        }
        Assert.Equal("REMIND", LastEvent("ratePopupClosed")["result"]);
        Assert.Equal(3, EventNames.Count(e => e == "ratePopupShown"));
    }

    [Fact]
    public void FacebookLogsInSharesAndLogsOut()
    {
        Frames(3);
        FacebookService.loginSucceeds = false;
        Manager.StartCoroutine(Manager.LoginFB());
        Frames(2);
        // A failed login still logs the event, with Success false.
        Assert.False(Manager.IsFBLoggedIn());
        Assert.Equal(false, LastEvent("loginToFacebook")["Success"]);
        FacebookService.loginSucceeds = true;
        Manager.StartCoroutine(Manager.LoginFB());
        Frames(2);
        Assert.True(Manager.IsFBLoggedIn());
        Assert.Equal(true, LastEvent("loginToFacebook")["Success"]);
        // The login holds for the next run over the same data.
        Rerun();
        Frames(3);
        Assert.True(Manager.IsFBLoggedIn());

        // The coroutine's last yielded value tells whether the share went through.
        IEnumerator share = Manager.TapFBInFinalScreen(3, 5, "0:42");
        Manager.StartCoroutine(share);
        Frames(3);
        Assert.Equal(true, share.Current);
        Assert.Equal("TUTORIAL", LastEvent("shareLevelCompleted")["level"]);

        FacebookService.shareSucceeds = false;
        share = Manager.TapFBInFinalScreen(3, 5, "0:42");
        Manager.StartCoroutine(share);
        Frames(3);
        Assert.Equal(false, share.Current);
        // A failed share logs no second completion event.
        Assert.Single(EventNames, "shareLevelCompleted");

        Manager.LogoutFB();
        Assert.False(Manager.IsFBLoggedIn());
    }

    [Fact]
    public void LanguageChangeReloadsTheStringsOfEachLanguage()
    {
        Frames(3);
        var menu = Find<MainMenu>();
        var names = new List<string>();
        for (int i = 0; i < 10; i++)
        {
            names.Add(Manager.GetString("LANG_NAME"));
            menu.ClickLanguage();
        }
        Assert.Equal(10, names.Distinct().Count());
        Assert.Equal("Русский", names[1]);
        Assert.Equal("English", Manager.GetString("LANG_NAME"));
    }

    [Fact]
    public void ForcedSaveSendsTheCloudCopyThatTheNextRunFindsMatching()
    {
        // Ten frames let the start-up cloud check end before the save is changed.
        Frames(10);
        var save = Manager.GetSave();
        save.jumps = 7;
        // true forces the cloud copy, which keeps the local timestamp.
        Manager.SetSave(save, true);
        Frames(3);
        Assert.Equal(7, Cloud("SaveGP").jumps);
        Assert.Equal(save.timestamp, Cloud("SaveGP").timestamp);

        Rerun();
        Frames(10);
        // With the cloud timestamp matching, the next start only opens and reads the main cloud
        // save: no backup, no picker.
        Assert.Equal(new[] { "open SaveGP", "read SaveGP" }, PlayGamesPlatform.Instance.calls);
        Assert.Equal(7, Manager.GetSave().jumps);

        // Signed out, the start reads no cloud save and a forced save sends none.
        PlayGamesPlatform.signInSucceeds = false;
        Rerun();
        Frames(10);
        save = Manager.GetSave();
        save.jumps = 8;
        Manager.SetSave(save, true);
        Frames(3);
        Assert.False(Social.localUser.authenticated);
        Assert.Empty(PlayGamesPlatform.Instance.calls);
        // The cloud copy still holds 7 from the signed-in run.
        Assert.Equal(7, Cloud("SaveGP").jumps);
    }

    [Fact]
    public void CloudCheckWithoutAMatchBacksUpTheLocalSaveAndAsksThePicker()
    {
        PlayGamesPlatform.pickedSavedGame = null;
        Frames(12);
        var calls = PlayGamesPlatform.Instance.calls;
        // With no matching cloud save the start backs the local save up to its own slot before
        // asking the picker, and asks again while nothing is picked.
        Assert.Equal(new[] { "open SaveGP", "read SaveGP", "open SaveBackup", "commit SaveBackup", "picker" }, calls.Take(5));
        Assert.True(calls.Skip(5).All(c => c == "picker") && calls.Count > 6);
        Assert.Equal(Manager.GetSave().timestamp, Cloud("SaveBackup").timestamp);

        PlayGamesPlatform.pickedSavedGame = "SaveBackup";
        Frames(4);
        // Once the picker returns the backup, that slot is opened and read.
        Assert.Equal(new[] { "picker", "open SaveBackup", "read SaveBackup" }, calls.Skip(calls.Count - 3));

        // Offline, the picker times out once and is not asked again.
        PlayGamesPlatform.offline = true;
        Rerun();
        Frames(12);
        Assert.Equal(new[] { "open SaveGP", "read SaveGP", "open SaveBackup", "commit SaveBackup", "picker" }, PlayGamesPlatform.Instance.calls);
    }

    [Fact]
    public void CloudSaveReadBeforeTheLocalOneIsAppliedWhenItsTimestampMatches()
    {
        Frames(10);
        var save = Manager.GetSave();
        save.jumps = 7;
        Manager.SetSave(save, true);
        Frames(3);
        PlayerPrefs.SetInt("jumps", 9);

        // A new SaveSystem opened straight on the cloud save loads its 7 over the 9 written to
        // PlayerPrefs, since the timestamps match.
        var saves = new GameObject("Saves").AddComponent<SaveSystem>();
        saves.OpenGPSave(SaveSystem.gpSaveFilename, saves.SavedGameOpenedForLoad);
        Frames(3);
        Assert.Equal(7, saves.GetSave().jumps);
    }

    [Fact]
    public void SaveSurvivesToByteArrayAndFromByteArray()
    {
        var save = new GameSave
        {
            timestamp = "1/2/2030 3:04:05 AM", steps = 1, stepsWithoutCrash = 2, stepsWithoutCrashMax = 3, jumps = 4,
            language = 5, musicEnabled = false, shotsEnabled = false, ratePopupRemindTime = new DateTime(2030, 1, 2),
            energyPoints = 6.5f, energyLastUpdated = new DateTime(2029, 3, 4, 5, 6, 7, DateTimeKind.Local), premium = true,
        };
        save.levelsData[12] = new LevelData { locked = false, dropGot = true, clockGot = true, passed = 100, time = 12.5f, drops = 9, starts = 3 };
        // Every field is set off its default, including one level entry, so a field the byte form
        // drops fails the strict comparison.
        Assert.Equivalent(save, GameSave.FromByteArray(GameSave.ToByteArray(save)), strict: true);
    }
}
