// The main menu scene: what its scene file holds (art and sounds are blank placeholders).
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build makes the menu's camera and one canvas carrying MainMenu, then gives each MainMenu field
/// its own child object, mostly through Fields. Blank sprites and key lists fill the fields that
/// need arrays.
/// </summary>
public static class MenuScene
{
    /// <summary>
    /// Each label becomes a LocalizedText object that is both named and keyed by the label.
    /// </summary>
    static readonly string[] labels = { "MM_PLAY", "MM_OPTIONS", "MM_MUSIC", "MM_SOUNDS", "MM_LANGUAGE", "MM_CREDITS",
        "MM_BACK", "MM_ENERGY", "MM_VIDEO", "MM_100_TRIES", "MM_INFINITE_TRIES" };

    /// <summary>
    /// Unlike LevelScene's Obj, this sets no position, so the object stays at its parent's origin.
    /// </summary>
    static GameObject Obj(string name, Transform parent)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        return g;
    }

    static T Add<T>(string name, Transform parent) where T : Component => Obj(name, parent).AddComponent<T>();

    // One object per field, named after it, holding a T.
    static void Fields<T>(Object target, Transform parent, params string[] fields) where T : Component
    {
        foreach (var f in fields) Host.Set(target, f, Add<T>(f, parent));
    }

    /// <summary>
    /// These are n new blank sprites, for fields that need only the right count.
    /// </summary>
    static Sprite[] Sprites(int n) => Enumerable.Range(0, n).Select(_ => new Sprite()).ToArray();

    /// <summary>
    /// The keys run from prefix1 to prefix12, one per planet.
    /// </summary>
    static string[] Keys(string prefix) => Enumerable.Range(1, 12).Select(i => prefix + i).ToArray();

    // An object with an Animator and a T, for the Switchers and the EnergyBar.
    static T Animated<T>(string name, Transform parent) where T : Component
    {
        var a = Add<Animator>(name, parent);
        return a.gameObject.AddComponent<T>();
    }

    public static void Build()
    {
        // The MainCamera tag lets Camera.main find this camera.
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        var canvas = new GameObject("Canvas");
        var t = canvas.transform;
        canvas.AddComponent<Animator>();
        var menu = canvas.AddComponent<MainMenu>();
        Host.Set(menu, "audioSource", canvas.AddComponent<AudioSource>());

        // The carousel: its Animator is scrubbed to the position; planets show once Start reads the save.
        var planetsAnimator = Add<Animator>("Planets", t);
        // There are twelve planets, Planet1 to Planet12, as children of the carousel Animator.
        // Each gets plain icon objects, an unlockButton object with a Button and a percentText,
        // and starts inactive.
        var planets = new Planet[12];
        for (int i = 0; i < 12; i++)
        {
            var p = planets[i] = Add<Planet>("Planet" + (i + 1), planetsAnimator.transform);
            foreach (var f in new[] { "lockIcon", "clockIcon", "dropIcon" }) Host.Set(p, f, Obj(f, p.transform));
            // The field takes the button's GameObject, not the Button itself.
            Host.Set(p, "unlockButton", Add<Button>("unlockButton", p.transform).gameObject);
            Fields<Text>(p, p.transform, "percentText");
            p.gameObject.SetActive(false);
        }
        Host.Set(menu, "planetsAnimator", planetsAnimator);
        Host.Set(menu, "planets", planets);
        Host.Set(menu, "planetTitles", Keys("PLANET_"));
        Host.Set(menu, "persTitles", Keys("PERS_"));
        // [0] is the lower scroll bound, then the snap point of planet i at (i - 0.5) / 12.
        Host.Set(menu, "pointsOfAttachment", Enumerable.Range(0, 13).Select(i => i == 0 ? 0f : (i - 0.5f) / 12).ToArray());

        Fields<Text>(menu, t, "currentPlanetTitle", "currentPersTitle", "energyPoitnsInBar", "energyPointsInCounter",
            "countDown", "price100Tries", "priceInfiniteTries");
        Fields<Image>(menu, t, "facebookButton", "offline100Tries", "offlineInfiniteTries", "offlineVideo", "cameraImage");
        Fields<Button>(menu, t, "gameCenterButton", "videoButton", "tries100Button", "triesInfiniteButton");
        Fields<SkeletonGraphic>(menu, t, "logo");
        // The Facebook button gets two blank state sprites.
        Host.Set(menu, "facebookStates", Sprites(2));
        Host.Set(menu, "fade", Obj("fade", t));
        // The two Switchers and the EnergyBar each share their object with an Animator, which
        // EnergyBar.Play uses.
        Host.Set(menu, "musicButton", Animated<Switcher>("musicButton", t));
        Host.Set(menu, "shotsButton", Animated<Switcher>("shotsButton", t));
        Host.Set(menu, "energyBar", Animated<EnergyBar>("energyBar", t));

        var language = Add<LanguageSwitcher>("languageButton", t);
        Host.Set(language, "image", language.gameObject.AddComponent<Image>());
        // The language button gets ten blank flag sprites.
        Host.Set(language, "flags", Sprites(10));
        Host.Set(menu, "languageButton", language);

        var clock = Add<EnergyClock>("energyClock", t);
        Host.Set(clock, "image", clock.gameObject.AddComponent<Image>());
        Host.Set(menu, "energyClock", clock);

        var about = Obj("about", t);
        about.AddComponent<RectTransform>();
        Host.Set(menu, "about", about.AddComponent<Animator>());

        var gradient = Add<GradientMM>("Gradient", t);
        // GradientMM's graphic is an Image on the gradient's own object.
        Host.Set(gradient, "graphic", gradient.gameObject.AddComponent<Image>());

        foreach (var key in labels) Host.Set(Add<LocalizedText>(key, t), "key", key);
    }
}
