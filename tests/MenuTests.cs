/*
 * Tests the main menu as the program opens it: the constructor waits three frames and keeps the
 * MainMenu it finds. Tests press menu methods, feed mouse and key input, and read private fields
 * through Host.Get to check panels, animators, sprites and texts. Energy, level starts and
 * language are checked through Manager and its save, and Rerun shows what the menu persisted.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The main menu's jobs, through MainMenu on the menu scene as the program opens it.
/// </summary>
public class MenuTests : GameTest
{
    readonly MainMenu menu;

    public MenuTests()
    {
        Frames(3);
        menu = Find<MainMenu>();
    }

    /// <summary>
    /// Reads a private field of the menu by name.
    /// </summary>
    T Field<T>(string name) => Host.Get<T>(menu, name);
    Animator Panels => menu.GetComponent<Animator>();

    [Fact]
    public void CarouselDraggedAndLetGoSpringsOntoTheNearestPlanetWithItsTitlesAndBrightness()
    {
        // The background gradient's colour gives the planet's brightness: about 0.5 for a locked
        // planet, near 1 for an open one.
        var gradient = Host.Get<Graphic>(Find<GradientMM>(), "graphic");
        // From planet 1, 300 px to the left is 0.15 of the loop: nearer planet 3 than planet 2.
        for (int i = 0; i <= 30; i++)
        {
            // 31 frames drag the mouse from x 800 to 500, 10 px each.
            Input.SetMouse(true, new Vector3(800 - 10 * i, 900));
            Frames(1);
        }
        Input.SetMouse(false, new Vector3(500, 900));
        Seconds(3);
        // The spring comes to rest a little short of the snap point (its damping outgrows it).
        Assert.InRange(Field<Animator>("planetsAnimator").normalizedTime, 2.5f / 12 - 0.005f, 2.5f / 12);
        Assert.Equal(Manager.GetString("PLANET_3"), Field<Text>("currentPlanetTitle").text);
        Assert.Equal(Manager.GetString("PERS_3"), Field<Text>("currentPersTitle").text);
        Assert.True(GameObject.Find("Planet3").transform.Find("lockIcon").gameObject.activeSelf);
        Assert.Equal(0.5f, gradient.color.r, 2);
        // Level 1 passed: planet 3 offers its unlock video while it is locked, and no longer once open.
        var unlock = GameObject.Find("Planet3").transform.Find("unlockButton").gameObject;
        Manager.GetSave().levelsData[1].passed = 100;
        Frames(2);
        // The unlock button needs level 1 passed and planet 3 still locked.
        Assert.True(unlock.activeSelf);

        Manager.GetSave().levelsData[3].locked = false;
        Frames(2);
        Assert.False(GameObject.Find("Planet3").transform.Find("lockIcon").gameObject.activeSelf);
        Assert.False(unlock.activeSelf);
        Assert.InRange(gradient.color.r, 0.95f, 1f);
    }

    [Fact]
    public void LevelStartedSpendsOneEnergyThenLoads()
    {
        float energy = Manager.UpdateEnergy(0);
        menu.LoadLevel(1);
        // A second tap is blocked.
        menu.LoadLevel(1);
        // The blocked second tap spends nothing, so energy drops by exactly one.
        Assert.Equal(energy - 1, Manager.UpdateEnergy(0), 2);
        Seconds(1.1f);
        Assert.Null(Find<MainMenu>());
        Assert.NotNull(Find<LoadingScreen>());
        // After 1.1 s the menu has handed over to the loading screen for level 1.
        Assert.Equal(1, Manager.LevelId);
    }

    [Fact]
    public void WithNoEnergyLeftTheEnergyPanelOpensInstead()
    {
        // Spends until the manager refuses, so energy is below one.
        while (Manager.UpdateEnergy(-1) != -1) { }
        menu.LoadLevel(1);
        Seconds(1.1f);
        Assert.NotNull(Find<MainMenu>());
        Assert.Equal("Base Layer.MainMenuToEnergy", Panels.state);
        Assert.True(Field<bool>("inEnergy"));
        // No start is counted when the energy panel opens instead.
        Assert.Equal(0, Manager.GetSave().levelsData[1].starts);
    }

    [Fact]
    public void MusicSoundsAndLanguageChangeTheSaveAndTheStrings()
    {
        var audio = Field<AudioSource>("audioSource");
        var flag = Host.Get<Image>(Field<LanguageSwitcher>("languageButton"), "image");
        // Music starts only when the Canvas is sent StartMusic.
        Host.Send("Canvas", "StartMusic");
        Assert.True(audio.isPlaying);
        menu.MMToOptions();
        menu.ClickMusicButton();
        menu.ClickShotsButton();
        menu.ClickLanguage();
        Assert.False(audio.isPlaying);
        Assert.Equal("Base Layer.Switcher", Field<Switcher>("shotsButton").GetComponent<Animator>().state);
        Assert.Equal(1, Field<Switcher>("shotsButton").GetComponent<Animator>().GetFloat("SpeedMP"));
        // Language 1 shows the second flag and the Russian strings.
        Assert.Same(Host.Get<Sprite[]>(Field<LanguageSwitcher>("languageButton"), "flags")[1], flag.sprite);
        Assert.Equal("Играть", Manager.GetString("MM_PLAY"));

        Rerun();
        Frames(3);
        var save = Manager.GetSave();
        Assert.False(save.musicEnabled);
        Assert.False(save.shotsEnabled);
        Assert.Equal(1, save.language);
        Assert.Equal("Играть", GameObject.Find("MM_PLAY").GetComponent<Text>().text);
        var again = Find<MainMenu>();
        Assert.False(Host.Get<Switcher>(again, "musicButton").currentState);
        Assert.False(Host.Get<AudioSource>(again, "audioSource").isPlaying);
        again.ClickMusicButton();
        Assert.True(Host.Get<AudioSource>(again, "audioSource").isPlaying);
        // The language cycles 0..9, then back to 0.
        for (int i = 0; i < 9; i++) again.ClickLanguage();
        Assert.Equal(0, Manager.GetSave().language);
        Assert.Equal("Play", Manager.GetString("MM_PLAY"));
    }

    [Fact]
    public void BackAndEscapeLeaveOptionsCreditsAndTheEnergyPanel()
    {
        var about = Field<Animator>("about");
        menu.MMToOptions();
        menu.OptionsToAbout();
        Assert.Equal(1, about.speed);
        menu.BackButton();
        // Back stops the credits animation and stays in the options.
        Assert.Equal(0, about.speed);
        Assert.True(Field<bool>("inOptions"));
        Input.Press(KeyCode.Escape);
        Frames(1);
        Assert.False(Field<bool>("inOptions"));
        Assert.Equal("Base Layer.MainMenuToOptionsNoAds", Panels.state);
        // Escape plays the options transition backwards at speed -1.
        Assert.Equal(-1, Panels.GetFloat("SpeedMultiplier"));

        menu.MMToEnergy();
        Input.Press(KeyCode.Escape);
        Frames(1);
        Assert.False(Field<bool>("inEnergy"));
        Assert.Equal("Base Layer.MainMenuToEnergy", Panels.state);
        // Leaving the energy panel plays its transition backwards from its end.
        Assert.Equal(1, Panels.normalizedTime);
        Assert.Equal(-1, Panels.GetFloat("SpeedMultiplier"));
        // On the menu itself Escape does nothing.
        Panels.SetFloat("SpeedMultiplier", 0);
        Input.Press(KeyCode.Escape);
        Frames(1);
        Assert.Equal(0, Panels.GetFloat("SpeedMultiplier"));
    }

    [Fact]
    public void FacebookButtonLogsInAndOutAndThePageLinkOpens()
    {
        var button = Field<Image>("facebookButton");
        var states = Field<Sprite[]>("facebookStates");
        Assert.Same(states[0], button.sprite);
        menu.LogInFb();
        Frames(2);
        Assert.True(Manager.IsFBLoggedIn());
        // The button's sprite follows the login: index 0 logged out, 1 logged in, and a second tap
        // logs out.
        Assert.Same(states[1], button.sprite);
        menu.LogInFb();
        Frames(1);
        Assert.False(Manager.IsFBLoggedIn());
        Assert.Same(states[0], button.sprite);

        menu.TapFB();
        // TapFB opens the studio page and nothing else.
        Assert.Equal(new[] { "https://www.facebook.com/ExampleGamesStudio/" }, Application.OpenedURLs);
    }
}
