/*
 * Drives level scenes frame by frame through the LevelTest helpers and checks what the fox, the
 * cells, the scene's components and the game-over, finish and pause screens do. Load leaves the
 * menu, asks the manager for a level, and caches the Gameplay and its character. Every other
 * helper reads or moves that cached pair, so Load comes first, and after a scene change both must
 * be found again. Run is the one loop all movement goes through: it presses a corner's arrow as
 * the fox enters that corner and advances one frame at a time until its condition holds. Screens
 * are moved on by sending their animation messages through Host.Send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;
using GooglePlayGames;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A level loaded from the menu through the manager, the fox run by the arrows at the course's corners.
/// </summary>
public abstract class LevelTest : GameTest
{
    /// <summary>
    /// Set by Load and read by every helper below. A new scene brings a new Gameplay, so after a
    /// level change both fields must be looked up again, as the finish test does after LoadNext.
    /// </summary>
    protected Gameplay game;
    protected Character fox;

    protected void Load(int level)
    {
        Frames(3);
        Manager.LoadLevel(level);
        // Polls one frame at a time until a Gameplay exists, failing after 300 frames instead of
        // hanging.
        for (int i = 0; (game = Find<Gameplay>()) == null; i++) { Assert.True(i < 300); Frames(); }
        fox = game.character;
        Frames();
    }

    /// <summary>Runs until the condition holds, pressing the arrow of the first `turns` corners as the fox enters each.</summary>
    protected void Run(Func<bool> until, int turns = 99)
    {
        // Starts from a point the course does not use, so the fox's first cell counts as newly
        // entered and a corner there is pressed at once.
        var last = new FlatHexPoint(int.MinValue, 0);
        for (int i = 0; ; i++)
        {
            // Presses only on entering a cell, so each corner's arrow goes once per visit.
            // Take(turns) limits this to the first turns corners in the order Corners gives them:
            // turns 0 never presses, and turns 2 presses only the first two.
            if (fox.currentCellPoint != last && LevelScene.Corners.Keys.Take(turns).Contains(fox.currentCellPoint))
                Input.Press(LevelScene.Corners[fox.currentCellPoint]);
            last = fox.currentCellPoint;
            // The condition is checked after any press and before the frame, so a condition that
            // already holds returns without a frame passing.
            if (until()) return;
            Assert.True(i < 2000, "never came");
            Frames();
        }
    }

    /// <summary>
    /// Uses the default of 99 turns, so the fox is steered at every corner up to the 99th while it
    /// follows the course to p.
    /// </summary>
    protected void RunTo(FlatHexPoint p) => Run(() => fox.currentCellPoint == p);

    /// <summary>The next cell the fox reaches, without pressing.</summary>
    protected FlatHexPoint Next()
    {
        var p = fox.currentCellPoint;
        // With turns 0 nothing is pressed and the fox keeps its heading. The first cell that
        // differs from the starting one is returned.
        Run(() => fox.currentCellPoint != p, 0);
        return fox.currentCellPoint;
    }

    /// <summary>
    /// The n-th grid cell carrying component T, in the grid's own order. ElementAt throws when the
    /// level has fewer such cells.
    /// </summary>
    protected FlatHexPoint Point<T>(int n = 0) where T : Component => game.field.Grid.WhereCell(c => c.GetComponent<T>() != null).ElementAt(n);
    protected FlatHexPoint Corner(int n) => LevelScene.Corners.Keys.ElementAt(n);
    /// <summary>
    /// Half the world distance between two cell centres. The tests expect neighbouring cells to
    /// come out as 1, so a three-cell jump reads 3.
    /// </summary>
    protected float Cells(FlatHexPoint a, FlatHexPoint b) => (game.field.Grid[a].transform.position - game.field.Grid[b].transform.position).magnitude / 2;
    /// <summary>
    /// Reads the fox's private nextDirections list: the turns held back until a corner or until ice
    /// and rotate cells allow them.
    /// </summary>
    protected List<Turn> Queued => Host.Get<List<Turn>>(fox, "nextDirections");
    /// <summary>
    /// The data of the latest analytics event with that name. Last throws if none was sent.
    /// </summary>
    protected static IDictionary<string, object> Last(string e) => Analytics.Events.Last(x => x.Key == e).Value;
    protected static string TextOf(string name) => GameObject.Find(name).GetComponent<Text>().text;
}

public class LevelTests : LevelTest
{
    [Fact]
    public void TheFoxRunsAndTurnsAtOnceOrQueuedWithTheCameraFollowing()
    {
        Load(1);
        // Nothing is pressed on the way, so the turn below is the test's own press, made with the
        // fox already on the first corner.
        Run(() => fox.currentCellPoint == Corner(0), 0);
        Input.Press(KeyCode.LeftArrow);
        Frames();
        // A press on the corner cell turns the fox at once, so nothing waits in the queue.
        Assert.Empty(Queued);
        var left = Next();
        // The cell after the corner is one step away, compared to two decimals.
        Assert.Equal(1, Cells(Corner(0), left), 2);
        // Past the middle of the cell the touch on the right half waits for the corner.
        Run(() => Host.Get<float>(fox, "currentDistance") > 1.2f, 0);
        Input.SetTouches(new Touch { position = new Vector2(900, 960), phase = TouchPhase.Began });
        Frames();
        // Too late in the cell, the touch is queued rather than taken, and the fox next reaches
        // the second corner, where the queued turn applies.
        Assert.Single(Queued);
        Assert.Equal(Corner(1), Next());
        Assert.Equal(Point<ReviveCell>(), Next());
        Assert.False(game.IsGamePaused());

        // The camera keeps about 7.5 units from the fox.
        Assert.InRange((Camera.main.transform.position - fox.transform.position).magnitude, 7.4f, 7.6f);
        Assert.InRange(game.GetLevelPercent(), 10, 20);
        // Two corners and the revive cell into level 1 lie between 10 and 20 percent of the course
        // and 2 to 3 seconds of level time.
        Assert.InRange(game.levelTime, 2, 3);
        Assert.Contains(GUI.Labels, l => l.EndsWith(" ms (60 fps)"));
    }

    [Fact]
    public void EachCellDoesItsWork()
    {
        Load(1);
        var sounds = fox.foxSounds;
        // Counts live instances of a prefab by the (Clone) suffix that Unity gives instantiated
        // objects.
        int Active(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == name + "(Clone)");
        RunTo(Point<ReviveCell>());
        Assert.Equal(ReviveState.Revive, fox.reviveCount);
        // Entering the revive cell makes it the checkpoint, plays the taDam sound and spawns one
        // checkpoint effect.
        Assert.Equal(fox.currentCellPoint, fox.lastRevivePoint);
        Assert.True(Host.Get<AudioSource>(sounds, "taDam").isPlaying);
        Assert.Equal(1, Active("saveCheckpointPS"));
        Next();
        // The cell after the revive cell brings gold to 3, with three bonus effects alive.
        Assert.Equal(3, game.gold);
        Assert.Equal(3, Active("bonusPS"));

        var jump = Point<JumpCell>();
        RunTo(jump);
        Run(fox.IsJumping);
        // With the starting modifier the jump is 3 cells long, and the fox lands three cells from
        // the jump cell.
        Assert.Equal(3, fox.jumpLength);
        Assert.Equal(3, Cells(jump, Next()), 2);
        Next();
        // Two cells on, the speed modifier reads 3.
        Assert.Equal(3, fox.speedModifier);
        Assert.True(fox.GetComponentInChildren<ParticleTrailEmitter>().CharacterMode);

        RunTo(Point<MovingJumpCell>());
        Run(fox.IsJumping);
        Assert.True(Host.Get<bool>(fox, "isInMovementJump"));
        var moving = Next();
        Assert.Equal(Point<MovingCell>(), moving);
        var place = game.field.Grid[moving].transform.position;
        Run(fox.IsJumping);
        // The moving cell has shifted from where it was when the fox landed. The next jump leaves
        // from it and lands 3 cells from its new place, compared to whole units.
        Assert.NotEqual(place, game.field.Grid[moving].transform.position);
        Assert.Equal(3, Cells(moving, Next()), 0);

        RunTo(Point<ShiftGravityCell>());
        Run(fox.IsJumping);
        var heights = new List<float>();
        // Samples the height on each frame of the shift-gravity jump, starting with the frame
        // already in the air.
        Run(() => { heights.Add(fox.transform.position.y); return !fox.IsJumping(); }, 0);
        // Every sample stays at height 1 to three decimals, so this jump has no arc, yet it still
        // covers three cells.
        Assert.All(heights, y => Assert.Equal(1, y, 3));
        Assert.Equal(3, Cells(Point<ShiftGravityCell>(), fox.currentCellPoint), 2);
        // Four jumps: the jump cell, on and off the moving cell, the shift-gravity cell.
        Assert.Equal(4, Manager.GetSave().jumps);

        RunTo(Point<SlipperyCell>());
        // After 15 frames on the ice the slide flag is set and the ice sound plays.
        Frames(15);
        Assert.True(fox.GetComponentInChildren<Animator>().GetBool("isSlide"));
        Assert.True(Host.Get<AudioSource>(sounds, "ice").isPlaying);
        // The swamps one after the other sink the fox down to its deepest.
        Host.Set(fox, "sinkMaxDepth", -0.3f);
        RunTo(Point<SwampCell>(1));
        var sink = fox.transform.position.y;
        Next();
        Assert.True(fox.transform.position.y < sink && sink < 1);
        // The deepest point is the height of 1 plus the -0.3 set above: 1 - 0.3 = 0.7. The ice
        // sound has stopped by then.
        Assert.Equal(0.7f, fox.transform.position.y, 3);
        Assert.False(Host.Get<AudioSource>(sounds, "ice").isPlaying);

        var heading = fox.movingDirectionVector;
        RunTo(Point<RotateCell>());
        Frames();
        // A dot product of -0.5 means a 120-degree turn if both headings are unit-length.
        Assert.Equal(-0.5f, Vector3.Dot(heading, fox.movingDirectionVector), 1);
        RunTo(Point<SlowCell>());
        Assert.Equal(-3, fox.speedModifier);

        var teleport = Point<TeleportCell>();
        RunTo(teleport);
        Frames();
        // The fox is hidden on the teleport cell, comes out 4 cells away, and is shown again.
        Assert.False(fox.GetComponentInChildren<Renderer>().enabled);
        Assert.Equal(4, Cells(teleport, Next()), 2);
        Assert.True(fox.GetComponentInChildren<Renderer>().enabled);
        Assert.False(game.IsGamePaused());
    }

    [Fact]
    public void DeathShowsTheGameOverScreenWhoseRestartCountsAnAttemptAndSpendsEnergyOrOpensItsPanel()
    {
        // Interstitials are counted against the value before the level, so earlier shows do not
        // matter.
        int ads = Ads.interstitialsShown;
        Load(1);
        // With no presses the fox dies at the first corner and the game pauses under the game-over
        // screen.
        Run(game.IsGamePaused, 0);
        Assert.Equal(Corner(0), fox.currentCellPoint);
        var over = Find<GameOverScreen>();
        var percent = (int)Last("playerDied")["progress"];
        Assert.InRange(percent, 5, 10);
        Assert.Equal(percent + "%", over.percentText.text);
        Assert.Equal("Attempt 1", over.attempt.text);
        Assert.Equal("Record " + percent + "%", over.record.text);
        // Rewind is off because the revive cell lies past the second corner.
        Assert.False(over.rewindEnabled);
        var save = Manager.GetSave();
        Assert.Equal(percent, save.levelsData[1].passed);
        Assert.True(save.steps > 0);
        // The crash resets stepsWithoutCrash to 0, while the maximum keeps the first attempt's
        // full step count.
        Assert.Equal(0, save.stepsWithoutCrash);
        int steps = save.steps;
        Assert.Equal(steps, save.stepsWithoutCrashMax);
        Assert.Equal(ads + 1, Ads.interstitialsShown);

        // A zero change reads the energy without spending it, giving the value the restart must
        // lower by one.
        var energy = Manager.UpdateEnergy(0);
        over.Restart();
        Seconds(1.1f);
        // The restart completes after 1.1 seconds and the screen's Disappeared message, sent here
        // by hand.
        Host.Send("GameOverScreen", "Disappeared");
        Assert.Equal(energy - 1, Manager.UpdateEnergy(0), 2);
        Assert.Null(Find<GameOverScreen>());
        // Presses only at the first corner, so this attempt dies at the second corner.
        Run(game.IsGamePaused, 1);
        Assert.Equal(Corner(1), fox.currentCellPoint);
        var d = Corner(1) - Corner(0);
        // Checks the cell half the last leg beyond the second corner, in the same direction. For
        // example, a leg d of (4, 0) checks Corner(1) plus (2, 0), which must be a hole.
        Assert.True(game.field[Corner(1).MoveBy(new FlatHexPoint(d.X / 2, d.Y / 2))].HasFeature<HoleCell>());
        Assert.Equal("Attempt 2", over.attempt.text);
        Assert.Equal("Record " + over.percentText.text, over.record.text);
        // The maximum is now the second attempt's steps, and it beats the first attempt's.
        Assert.Equal(save.steps - steps, save.stepsWithoutCrashMax);
        Assert.True(save.stepsWithoutCrashMax > steps);
        Assert.Equal(ads + 2, Ads.interstitialsShown);

        // With no energy left the restart opens the energy panel; Back leaves it; the menu button loads the menu.
        while (Manager.UpdateEnergy(-1) != -1) { }
        over.Restart();
        Seconds(1.1f);
        var panels = over.GetComponent<Animator>();
        // The animator is in GameOverToEnergy with SpeedMultiplier at -1. BackButton sets it back
        // to 1 and clears inEnergy.
        Assert.Equal("Base Layer.GameOverToEnergy", panels.state);
        Assert.Equal(-1, panels.GetFloat("SpeedMultiplier"));
        over.BackButton();
        Assert.Equal(1, panels.GetFloat("SpeedMultiplier"));
        Assert.False(Host.Get<bool>(over, "inEnergy"));
        over.LoadMM();
        Host.Send("GameOverScreen", "Disappeared");
        Frames();
        Assert.NotNull(Find<MainMenu>());
        // Two starts: the load and the first restart. The restart that opened the energy panel did
        // not count.
        Assert.Equal(2, save.levelsData[1].starts);
    }

    [Fact]
    public void FinishFillsItsScreenSavesTheLevelAndItsButtonsRestartGoNextOrToTheMenu()
    {
        Load(1);
        // With every corner pressed the fox reaches the finish cell, which pauses the game under
        // the finish screen.
        Run(game.IsGamePaused);
        Assert.Equal(game.field.FinishCellPoint, fox.currentCellPoint);
        var finish = Find<FinishScreen>();
        // Level 1 finished with all 4 drops at 0:16, against a target of 0:30, so both rewards and
        // the next button show.
        Assert.Equal(new[] { "4", "4", "4", "0:16", "0:16", "0:30" },
            new[] { finish.dropsGot, finish.dropsBest, finish.dropsNeeded, finish.clockGot, finish.clockBest, finish.clockNeeded }.Select(t => t.text));
        Assert.True(finish.dropsEnabled.gameObject.activeSelf && finish.clockEnabled.gameObject.activeSelf && finish.next.gameObject.activeSelf);
        Assert.False(finish.dropsDisabled.gameObject.activeSelf || finish.clockDisabled.gameObject.activeSelf);
        Assert.Equal(4, Last("levelCompleted")["drops"]);
        // Far past the dust, it emits none again.
        Assert.Equal(0, Find<SlowParticlesController>().GetComponent<ParticleSystem>().emission.rate.constant);

        var screen = finish.GetComponent<Animator>();
        Frames();
        Host.Send("FinishScreen", "Appeared");
        // Once Appeared arrives, the screen's animator holds at speed 0.
        Assert.Equal(0, screen.speed);
        finish.ShowLeaderboards();
        var idle = Host.Get<SkeletonGraphic>(finish, "fox").AnimationState.GetCurrent(0);
        finish.OnFoxTapped();
        Assert.InRange(idle.Time, 1.5f, 4f);
        finish.FB();
        Frames(2);
        // Two frames after FB the screen is in FinishScreenNoFB and the fox's track plays sharing.
        Assert.Equal("Base Layer.FinishScreenNoFB", screen.state);
        Assert.Equal("sharing", Host.Get<SkeletonGraphic>(finish, "fox").AnimationState.GetCurrent(0).Animation.Name);
        Host.Send("FinishScreen", "Appeared");
        finish.Restart();
        Host.Send("FinishScreen", "Disappeared");
        Assert.Equal(game.field.StartCellPoint, fox.currentCellPoint);
        // Restart puts the fox back on the start cell and counts a second start of level 1.
        Assert.Equal(2, Manager.GetSave().levelsData[1].starts);

        // Next, and the main menu, leave once the rate popup is answered (not due again for three days).
        Run(game.IsGamePaused);
        Host.Send("FinishScreen", "Appeared");
        finish.LoadNext();
        Assert.Equal(0, screen.speed);
        Frames();
        // LoadNext leaves the animator still for one frame, then sets speed 1.
        Assert.Equal(1, screen.speed);
        Host.Send("FinishScreen", "Disappeared");
        Frames();
        Assert.NotNull(Find<LoadingScreen>());
        Assert.Equal(2, Manager.LevelId);
        // After 2.1 seconds on the loading screen, level 2's Gameplay replaces the cached one, so
        // game and fox are read again.
        Seconds(2.1f);
        game = Find<Gameplay>();
        fox = game.character;
        Run(game.IsGamePaused);
        Frames();
        Host.Send("FinishScreen", "Appeared");
        Find<FinishScreen>().LoadMM();
        Assert.Equal(1, Find<FinishScreen>().GetComponent<Animator>().speed);
        // From the second finish the menu button plays at once, and only one ratePopupShown event
        // exists in the whole run.
        Assert.Single(Analytics.Events, e => e.Key == "ratePopupShown");
        Host.Send("FinishScreen", "Disappeared");
        Frames();
        Find<MainMenu>().ShowAchievements();
        // The fake Play Games client's call log, filtered to entries ending in s, holds the finish
        // screen's leaderboards call and then the menu's achievements call, in that order.
        Assert.Equal(new[] { "leaderboards", "achievements" }, PlayGamesPlatform.Instance.calls.Where(c => c.EndsWith("s")));

        // Rerun boots over the same data folder, so the checks below read what the save stored.
        Rerun();
        var level = Manager.GetSave().levelsData[1];
        Assert.True(level.dropGot && level.clockGot && level.passed == 100 && level.drops == 4);
        // The saved best time is 16.4 seconds, compared to one decimal. Level 2 is unlocked.
        Assert.Equal(16.4f, level.time, 1);
        Assert.False(Manager.GetSave().levelsData[2].locked);
    }

    [Fact]
    public void RewindGoesBackToTheCheckpointWithItsDropsAndTime()
    {
        Load(1);
        // Two corners pressed: the fox passes the revive cell, gets a third drop and dies further
        // on, so rewind is offered.
        Run(game.IsGamePaused, 2);
        Assert.Equal(3, game.gold);
        var over = Find<GameOverScreen>();
        Assert.True(over.rewindEnabled);
        var energy = Manager.UpdateEnergy(0);
        over.Rewind();
        Seconds(1.1f);
        Host.Send("GameOverScreen", "Disappeared");
        // Rewind costs one energy, like a restart.
        Assert.Equal(energy - 1, Manager.UpdateEnergy(0), 2);

        Assert.Equal(Point<ReviveCell>(), fox.currentCellPoint);
        // The fox is back on the revive cell with the 2 drops and the level time it had there, and
        // its revive state is Revived.
        Assert.Equal(2, game.gold);
        Assert.Equal(fox.lastReviveTime, game.levelTime);
        Assert.Equal(ReviveState.Revived, fox.reviveCount);
        Run(() => game.gold == 3, 0);
        Run(game.IsGamePaused, 0);
        // Running on without presses, it picks up the third drop again and dies once more. Rewind
        // is not offered a second time.
        Assert.False(Find<GameOverScreen>().rewindEnabled);
        Assert.Equal("easy", Last("playerDied")["difficulty"]);
    }

    [Fact]
    public void RestartResetsTheFoxAndEveryPartOfTheLevel()
    {
        Load(0);
        var sky = Find<SkyRotator>().transform;
        var sun = Find<LightTweaker>().GetComponent<Light>();
        var sunStrength = sun.shadowStrength;
        var colors = Host.Get<List<Material>>(Find<MaterialColorSwitcher>(), "matList");
        var tree = Find<MaterialChanger>().GetComponentInChildren<Renderer>();
        var winter = tree.sharedMaterial;
        Assert.Equal("Winter", winter.name);
        // In level 0 the tutorial slows the fox to a stop, and the circle has to be dismissed
        // before it runs on.
        Run(() => fox.tutorialSpeedMP == 0);
        Find<TutorialCircle>().Disappear();
        Run(() => GameObject.Find("WhalePS") != null);
        var whale = GameObject.Find("WhalePS");
        Frames(5);
        // The whale effect is one object that stays over five frames, not one spawned each frame.
        Assert.Same(whale, GameObject.Find("WhalePS"));
        Assert.NotEqual(Quaternion.identity, sky.rotation);
        // The tree's material is swapped by hand so the restart's restore can be checked.
        tree.sharedMaterial = Find<MaterialChanger>().materialPairs[0].oldMat;

        Manager.RestartLevel();
        Assert.Equal(game.field.StartCellPoint, fox.currentCellPoint);
        Assert.Equal(0, game.gold + game.levelTime);
        // The restart puts the sky, the sun's shadow and each material colour back to their
        // starting values.
        Assert.Equal(Quaternion.identity, sky.rotation);
        Assert.Equal(sunStrength, sun.shadowStrength);
        // Each material gets its own starting colours back.
        Assert.Equal(new Color(0, 0, 0, 0), colors[0].GetColor("_MidColor"));
        Assert.Equal(new Color(1, 0, 0), colors[1].GetColor("_MidColor"));
        Assert.Same(winter, tree.sharedMaterial);
        // A second start of level 0 is counted.
        Assert.Equal(2, Manager.GetSave().levelsData[0].starts);
        Run(() => fox.tutorialSpeedMP == 0);
        Find<TutorialCircle>().Disappear();
        // A new whale object spawns after the restart.
        Run(() => GameObject.Find("WhalePS") != whale);
    }

    [Fact]
    public void SceneComponentsEachDoTheirWorkAsTheFoxRuns()
    {
        Load(1);
        var sun = Find<LightTweaker>().GetComponent<Light>();
        var shadow = sun.shadowStrength;
        var fire = Find<LightFire>().GetComponentInChildren<Light>();
        var shot = Find<SoundCollider>().GetComponent<AudioSource>();
        var title = Find<Title>().GetComponent<Animator>();
        var spin = Find<Spinner>().transform;
        var dust = Find<SlowParticlesController>().GetComponent<ParticleSystem>();
        Assert.True(fire.intensity < 0.1f);
        float dustAtStart = dust.emission.rate.constant;
        Host.Send("Title", "Appeared");
        title.normalizedTime = 0.25f;
        // A single moved touch, 50 pixels to the left, turns the spinner over the next frames.
        Input.SetTouches(new Touch { deltaPosition = new Vector2(-50, 0), phase = TouchPhase.Moved });
        Frames(10);
        // The title holds still after its Appeared message.
        Assert.Equal(0, title.speed);
        // Two lights, and the fire fades in over its one second: a fifth of the way up the half-sine.
        Assert.InRange(fire.intensity, 0.08f, 0.12f);
        // Frozen on its clip's first quarter, the 2-second title resumes when 1.5 of its 3 seconds are left.
        var turned = spin.eulerAngles.y;
        Assert.NotEqual(0, turned);
        // The spinner's first child keeps facing world forward while the parent turns.
        Assert.Equal(Vector3.forward, spin.GetChild(0).rotation * Vector3.forward);
        // The gravity spline animator's body is falling.
        Assert.True(Find<SplineAnimatorGravity>().GetComponent<Rigidbody>().velocity.y < 0);
        var spring = GameObject.Find("Spring").GetComponent<Animator>();
        spring.SetBool("TakeOff", true);
        Host.Send("SpringTop", "ResetAnimState");
        // Sending ResetAnimState to SpringTop clears the Spring animator's TakeOff flag.
        Assert.False(spring.GetBool("TakeOff"));

        float resumedAt = 0;
        // Records the title's currentPosition on the first frame its speed is back to 1, and stops
        // once the shot's sound plays.
        Run(() => { if (resumedAt == 0 && title.speed == 1) resumedAt = Host.Get<float>(Find<Title>(), "currentPosition"); return shot.isPlaying; }, 2);
        Assert.Equal(1.5f, resumedAt, 1);
        Assert.Equal(ReviveState.Revive, fox.reviveCount);
        Run(game.IsGamePaused, 2);
        Assert.False(shot.isPlaying);
        // At the second death the sun has gained 0.7 shadow strength and tilted to 330 degrees,
        // and the first material's mid colour is white.
        Assert.Equal(shadow + 0.7f, sun.shadowStrength, 3);
        Assert.Equal(330, sun.transform.eulerAngles.x, 1);
        Assert.Equal(Color.white, Host.Get<List<Material>>(Find<MaterialColorSwitcher>(), "matList")[0].GetColor("_MidColor"));
        Assert.InRange(fire.intensity, 0.98f, 1.02f);
        // The Rotator turns one degree per second of level time.
        Assert.Equal(game.levelTime, Find<Rotator>().transform.localRotation.eulerAngles.y, 1);
        Assert.Equal(0.5f * Mathf.Sin(game.levelTime), Find<YAnimator>().transform.position.y, 1);
        // The spline animator moves 0.05 of the path per second, so it covers the whole path in 20
        // seconds.
        Assert.Equal(game.pathSpline.GetPositionOnSpline(0.05f * game.levelTime), Find<SplineAnimator>().transform.position);
        Assert.NotEqual(turned, spin.eulerAngles.y);
        // The dust by the course, none at the start, emits more as the fox comes nearer.
        Assert.Equal(0, dustAtStart);
        Frames();
        Assert.InRange(dust.emission.rate.constant, 0.5f, 1.5f);
        // The rate is 1.5 × (1 − squared distance / 700). A squared distance of 350 gives 0.75.
        // The 0.5 to 1.5 range above means a squared distance of at most about 467.
        Assert.Equal(1.5f * (1 - (dust.transform.position - fox.transform.position).sqrMagnitude / 700), dust.emission.rate.constant, 3);
        Assert.Equal(1, title.speed);
        Host.Send("Title", "Finished");
        Frames();
        // After its Finished message the title is gone from the scene.
        Assert.Null(GameObject.Find("Title"));
    }

    [Fact]
    public void PauseOpensOnEscapeAndResumeGoesOn()
    {
        Load(1);
        // Thirty frames let the fox start running before the pause.
        Frames(30);
        Input.Press(KeyCode.Escape);
        Frames();
        var pause = Find<Pause>();
        Assert.True(game.IsGamePaused());
        Assert.Equal("Attempt 1", pause.attempt.text);
        var at = fox.transform.position;
        var time = game.levelTime;
        Frames(30);
        // While paused, neither the fox nor the level clock moves over 30 frames.
        Assert.Equal(at, fox.transform.position);
        Assert.Equal(time, game.levelTime);

        Input.Press(KeyCode.Escape);
        Frames();
        // A second Escape closes the pause once its Disappeared message arrives, and the fox and
        // clock run again.
        Host.Send("Pause", "Disappeared");
        Assert.Null(Find<Pause>());
        Frames(10);
        Assert.NotEqual(at, fox.transform.position);
        Assert.True(game.levelTime > time);
    }

    [Fact]
    public void TutorialSlowsTheFoxForTheCircleThenShowsItsHints()
    {
        Load(0);
        Run(() => fox.isTutorialSlowActive);
        // Input is off while the tutorial slows the fox for the circle.
        Assert.False(fox.isInputEnabled);
        Assert.Equal("Base Layer.TutorialCircle", Find<TutorialCircle>().GetComponent<Animator>().state);
        Run(() => fox.tutorialSpeedMP == 0, 0);
        Assert.Equal("Tap to turn", TextOf("TUT_TURN"));
        // The fox stops on the first corner with the turn hint shown.
        Assert.Equal(Corner(0), fox.currentCellPoint);
        var at = fox.transform.position;
        Input.Press(KeyCode.RightArrow);
        Frames(10);
        Assert.Equal(at, fox.transform.position);
        // While the circle is up, an arrow neither moves the fox nor queues a turn.
        Assert.Empty(Queued);

        Find<TutorialCircle>().Disappear();
        Assert.Null(GameObject.Find("TUT_TURN"));
        // Dismissing the circle removes the hint, and the fox goes on to a cell one step away.
        Assert.Equal(1, Cells(Corner(0), Next()), 2);
        // The hole ahead of the next corner turns the fox by itself.
        Run(() => fox.currentCellPoint == Point<ReviveCell>(), 0);
        Run(() => GameObject.Find("TUT_JUMP") != null, 0);
        Frames();
        Assert.Equal("Jump over gaps", TextOf("TUT_JUMP"));
        Seconds(1.1f);
        // The jump hint shows once the fox nears the gap and is gone after 1.1 seconds, without
        // pausing the game.
        Assert.Null(GameObject.Find("TUT_JUMP"));
        Assert.False(game.IsGamePaused());
    }
}
