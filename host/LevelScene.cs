// A level's scene: what its scene file holds. One course for every level (art and sounds are
// blank placeholders); level 0, the tutorial, adds its colliders and screens.
using System;
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Object = UnityEngine.Object;

/// <summary>
/// Build lays the Course string out as hex cells, moves the whole course so its M cell sits at (18,
/// 8) and rings it with hole cells. It then adds the fox, the camera, the screens, the tutorial
/// parts for level 0 and the scene's decorations. Corners is static and shared between builds: each
/// Build clears it before filling it with the shifted corners.
/// </summary>
public static class LevelScene
{
    // From the start, heading north, a letter a cell: S start, . plain, o a drop, F a corner with a
    // fail trigger straight on, C checkpoint, J jump, B boost, W slow, M moving-jump cell (put at
    // (18, 8)), m moving cell, G shift-gravity jump, I ice, Z swamp, R rotate clockwise,
    // T teleport (to the next cell), E finish. l / r: the cell before is a corner turning left / right.
    const string Course = "SooFl..rCo.lJ.B...Mm.G.II.lZZ.R.lW.T.oE";

    /// <summary>The course's corners and the arrow that turns there.</summary>
    public static readonly Dictionary<FlatHexPoint, KeyCode> Corners = new Dictionary<FlatHexPoint, KeyCode>();

    /// <summary>
    /// The parent is set with worldPositionStays false, then the world position is set to at, so at
    /// is in world space; Cell overrides it with a local position afterwards.
    /// </summary>
    static GameObject Obj(string name, Transform parent, Vector3 at = default(Vector3))
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.position = at;
        return g;
    }

    static T Add<T>(string name, Transform parent) where T : Component => Obj(name, parent).AddComponent<T>();

    // One object a field, named after it, holding a T.
    static void Fields<T>(object target, Transform parent, params string[] fields) where T : Component
    {
        // Each name is used twice: as the new child's name and as the field name given to
        // Host.Set. So transform.Find can reach the child by that name, as the finish screen's
        // facebookImage is reached.
        foreach (var f in fields) Host.Set(target, f, Add<T>(f, parent));
    }

    static void Set(object target, params object[] pairs)
    {
        // pairs alternate field name and value, as in Set(x, "a", 1, "b", 2). Each name must be a
        // string or the cast throws, and an odd count throws when the last name has no value.
        for (int i = 0; i < pairs.Length; i += 2) Host.Set(target, (string)pairs[i], pairs[i + 1]);
    }

    static GameObject Effect(string name)
    {
        // This is used for every particle effect the scene hands to a field; the boost trail also
        // gets a ParticleTrailEmitter on top.
        var g = Host.Prefab(name);
        g.AddComponent<ParticleSystem>();
        return g;
    }

    static BoxCollider Trigger(string name, Vector3 at, Vector3 size)
    {
        // Triggers sit at the scene root at a world position; isTrigger makes the box report
        // overlaps instead of blocking the fox.
        var box = Obj(name, null, at).AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        return box;
    }

    // An overlay, off until the game opens it.
    static T Screen<T>(string name, Transform canvas) where T : Component
    {
        // T shares its object with the Animator, and the object is switched off right after, so
        // nothing shows until the game activates it.
        var screen = Add<Animator>(name, canvas).gameObject.AddComponent<T>();
        screen.gameObject.SetActive(false);
        return screen;
    }

    static HexCell Cell(Transform field, FlatHexPoint p, GameObject drop, params Type[] features)
    {
        // Each cell is named by its point and placed by PointToLocal in the field's space.
        // FieldBehavior.Awake later reads the Block's localPosition back into the same point,
        // which holds because the cell's parent is the field itself. Every cell gets the drop as
        // bonusPrefab, whether or not it starts with one.
        var g = Obj("Cell " + p, field);
        g.transform.localPosition = FieldBehavior.PointToLocal(p);
        g.AddComponent<Block>();
        var cell = g.AddComponent<HexCell>();
        cell.bonusPrefab = drop;
        foreach (var f in features) g.AddComponent(f);
        return cell;
    }

    public static void Build(int levelId)
    {
        var gameplay = new GameObject("Gameplay").AddComponent<Gameplay>();
        gameplay.levelID = levelId;
        var field = gameplay.field = new GameObject("Field").AddComponent<FieldBehavior>();
        // Turned so that the moving jump's heading (its vector turned by -90) points along the field.
        field.transform.rotation = Quaternion.Euler(0, 90, 0);
        // One drop prefab is shared by every cell, holes included.
        var drop = Host.Prefab("Drop");

        // The course's cells with their headings, the moving-jump cell at (18, 8).
        var course = new List<(char c, FlatHexPoint p, FlatHexPoint d)>();
        // The walk starts at the origin heading (0, 1), with step 0 so the S cell lands on the
        // origin itself.
        FlatHexPoint at = new FlatHexPoint(), dir = new FlatHexPoint(0, 1);
        int step = 0;
        var turns = new Dictionary<FlatHexPoint, KeyCode>();
        foreach (char c in Course)
        {
            // A turn letter places no cell. It turns the heading for the cells after it and
            // records the corner at the cell just placed: left by Rotate60 (a left turn, as
            // FieldBehavior notes) and right by Rotate300.
            if (c == 'l' || c == 'r')
            {
                dir = c == 'l' ? dir.Rotate60() : dir.Rotate300();
                turns[at] = c == 'l' ? KeyCode.LeftArrow : KeyCode.RightArrow;
                continue;
            }
            // step is how far the previous cell's letter sends the fox. It is 1 for plain cells,
            // so the course is contiguous except after jumps and the teleport.
            at = at.MoveBy(dir * step);
            course.Add((c, at, dir));
            // After J, M, m or G the next cell is 3 steps on, matching the fox's jumpShiftLength
            // of 3; after T it is 4 steps on, the cell the teleport sends to. For example, a J at
            // p puts the next '.' at p + 3 * heading, leaving the two cells between to become
            // holes.
            step = "JMmG".IndexOf(c) >= 0 ? 3 : c == 'T' ? 4 : 1;
            // R turns the heading by 240 only after its own cell is placed and its step chosen, so
            // the change shows from the next cell on.
            if (c == 'R') dir = dir.Rotate240();
        }
        // This is the offset that moves the first M cell to (18, 8); every course point, corner
        // and teleport lookup is moved by it. First throws if Course has no M.
        var shift = new FlatHexPoint(18, 8) - course.First(x => x.c == 'M').p;
        Corners.Clear();
        // Corners are stored shifted, on the same points as the built cells.
        foreach (var turn in turns) Corners[turn.Key.MoveBy(shift)] = turn.Value;

        var cells = new Dictionary<FlatHexPoint, HexCell>();
        var spline = new GameObject("PathSpline").AddComponent<Spline>();
        // letters and types pair by index: J JumpCell, M MovingJumpCell, m MovingCell, G
        // ShiftGravityCell, I SlipperyCell, Z SwampCell, R RotateCell, T TeleportCell, B
        // BoostCell, W SlowCell. Every other letter keeps only NormalCell.
        var letters = "JMmGIZRTBW";
        var types = new[] { typeof(JumpCell), typeof(MovingJumpCell), typeof(MovingCell), typeof(ShiftGravityCell), typeof(SlipperyCell),
            typeof(SwampCell), typeof(RotateCell), typeof(TeleportCell), typeof(BoostCell), typeof(SlowCell) };
        foreach (var (c, point, d) in course)
        {
            var p = point.MoveBy(shift);
            var cell = cells[p] = Cell(field.transform, p, drop, typeof(NormalCell));
            if (letters.IndexOf(c) >= 0) cell.gameObject.AddComponent(types[letters.IndexOf(c)]);
            // Each course cell gets one spline node, in course order, at the cell's world position
            // after the field's 90-degree turn. So node i is course cell i, which Place relies on;
            // F's extra lane cell and the holes get no node.
            Obj("Node", spline.transform, cell.transform.position);
            // Only 'o' cells start with a drop; dropsNeeded below counts the same letter, 4 in
            // Course.
            if (c == 'o') Set(cell, "hasBonus", true);
            // The checkpoint's direction is the course heading at that cell, as the X and Y of the
            // hex step.
            if (c == 'C') cell.gameObject.AddComponent<ReviveCell>().direction = new Vector2(d.X, d.Y);
            if (c == 'R') cell.GetComponent<RotateCell>().clockwise = true;
            // The trail object is stored on the BoostCell and given a ParticleTrailEmitter.
            if (c == 'B') (cell.GetComponent<BoostCell>().trailPrefab = Effect("BoostTrail")).AddComponent<ParticleTrailEmitter>();
            if (c == 'm')
            {
                // An m cell holds both a MovingCell, from types, and this MovingJumpCell.
                cell.gameObject.AddComponent<MovingJumpCell>();
                // Sideways to the course, so the fox can jump on and off it.
                var way = FieldBehavior.PointToLocal(d);
                // (z, 0, -x) is perpendicular to the heading in the ground plane. For example,
                // heading (0, 1) gives local (0, 0, 2), so movingDirection is (0.3, 0, 0).
                Set(cell.GetComponent<MovingCell>(), "movingDirection", new Vector3(way.z, 0, -way.x).normalized * 0.3f);
            }
            if (c == 'F')
            {
                // d is still the heading before the following turn letter, so p + d is the cell
                // straight on past the corner, off the course. It gets a normal cell, so no hole
                // goes there, and a one-unit trigger sits one unit above it.
                var lane = cells[p.MoveBy(d)] = Cell(field.transform, p.MoveBy(d), drop, typeof(NormalCell));
                Trigger("FailTrigger", lane.transform.position + Vector3.up, Vector3.one);
            }
            // Both are Blocks, which FieldBehavior.Awake matches to set StartCellPoint and
            // FinishCellPoint.
            if (c == 'S') Set(field, "startCell", cell.GetComponent<Block>());
            if (c == 'E') Set(field, "finishCell", cell.GetComponent<Block>());
        }
        // This gives the first index of a letter in course, or -1 if the letter is absent; every
        // letter looked up here occurs in Course.
        int Index(char c) => course.FindIndex(x => x.c == c);
        // The teleport's target is the course cell right after T, placed 4 steps on.
        Set(cells[course[Index('T')].p.MoveBy(shift)].GetComponent<TeleportCell>(), "target", cells[course[Index('T') + 1].p.MoveBy(shift)]);
        // Holes around the course.
        foreach (var p in cells.Keys.ToList())
            for (var d = new FlatHexPoint(0, 1); ; )
            {
                var n = p.MoveBy(d);
                // Each empty neighbour becomes a HoleCell; a neighbour already in cells is left as
                // it is.
                if (!cells.ContainsKey(n)) cells[n] = Cell(field.transform, n, drop, typeof(HoleCell));
                // Turning (0, 1) by Rotate60 visits all six neighbours and ends the loop when it
                // comes back to (0, 1).
                if ((d = d.Rotate60()) == new FlatHexPoint(0, 1)) break;
            }
        gameplay.pathSpline = spline;
        // Where the fox runs past the course's i-th cell.
        Vector3 Place(int i) => spline.transform.GetChild(i).position + Vector3.up;
        // dropsNeeded is the count of 'o' letters, 4, and timeNeeded is 30 for every level.
        Set(gameplay, "dropsNeeded", Course.Count(c => c == 'o'), "timeNeeded", 30f);

        // The fox.
        var fox = new GameObject("Fox");
        var character = gameplay.character = fox.AddComponent<Character>();
        fox.AddComponent<BoxCollider>().size = Vector3.one * 0.6f;
        var model = Obj("Model", fox.transform);
        model.AddComponent<Animator>();
        model.AddComponent<MeshRenderer>();
        Obj("Shadow", fox.transform);
        var sounds = character.foxSounds = fox.AddComponent<FoxSounds>();
        Fields<AudioSource>(sounds, fox.transform, "ice", "jump", "fall", "teleport", "taDam", "turn", "fast", "slow");
        character.jumpShiftLength = 3;
        // startDirection (0, 1) matches the course's first heading, since the shift moves the
        // course without turning it.
        Set(character, "gameplay", gameplay, "startDirection", new Vector2(0, 1), "skrPS", Add<ParticleSystem>("Skr", fox.transform));
        foreach (var f in new[] { "bonusPS", "boostPickupPS", "saveCheckpointPS", "teleportStart", "teleportEnd" }) Set(character, f, Effect(f));

        // The MainCamera tag lets Camera.main find this camera.
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(PlayerCamera), typeof(NoiseAndScratches));
        camera.tag = "MainCamera";
        Set(gameplay.playerCamera = camera.GetComponent<PlayerCamera>(), "gameplay", gameplay);

        // The screens.
        var canvas = new GameObject("Canvas").transform;
        var over = Screen<GameOverScreen>("GameOverScreen", canvas);
        var t = over.transform;
        Fields<Text>(over, t, "percentText", "attempt", "record", "energyPoitnsInBar", "energyPointsInCounter", "countDown", "price100Tries", "priceInfiniteTries");
        Fields<Image>(over, t, "rewindImage", "offline100Tries", "offlineInfiniteTries", "offlineVideo", "cameraImage");
        Fields<Button>(over, t, "mainMenuButton", "videoButton", "tries100Button", "triesInfiniteButton");
        // EnergyClock writes its fillAmount into this Image, so the Image must be set here.
        var clock = Add<EnergyClock>("energyClock", t);
        Set(clock, "image", clock.gameObject.AddComponent<Image>());
        // EnergyBar.Play plays the Animator on its own object, so the Animator and the bar share
        // one object.
        var bar = Add<Animator>("energyBar", t).gameObject.AddComponent<EnergyBar>();
        Set(over, "energyClock", clock, "energyBar", bar, "animator", over.GetComponent<Animator>());

        var finish = Screen<FinishScreen>("FinishScreen", canvas);
        t = finish.transform;
        Fields<Image>(finish, t, "dropsDisabled", "dropsEnabled", "clockDisabled", "clockEnabled", "facebookImage");
        // The image is found by the child name Fields gave it.
        finish.transform.Find("facebookImage").gameObject.AddComponent<Animation>();
        Fields<Text>(finish, t, "dropsGot", "dropsBest", "dropsNeeded", "clockGot", "clockBest", "clockNeeded");
        Fields<SkeletonGraphic>(finish, t, "fox");
        Fields<AudioSource>(finish, t, "sharing", "happy");
        Fields<Button>(finish, t, "facebook", "next");
        Set(finish, "facebookStates", new[] { new Sprite(), new Sprite() });

        var pause = Screen<Pause>("Pause", canvas);
        Fields<Text>(pause, pause.transform, "percentText", "attempt", "record");
        Fields<Button>(pause, pause.transform, "mainMenuButton");
        Set(gameplay, "gameOverScreen", over, "finishScreen", finish, "pause", pause);

        if (levelId == 0)
        {
            // On the second drop, so the slowdown stops the fox on the first corner, where the circle turns it left.
            var slow = Trigger("TutorialSlowdown", Place(2), Vector3.one).gameObject.AddComponent<TutorialCollider>();
            Set(slow, "gameplay", gameplay, "Slowdown", true);
            // This trigger fires the jump hint on the cell just before the first J.
            Set(Trigger("TutorialJump", Place(Index('J') - 1), Vector3.one).gameObject.AddComponent<TutorialCollider>(), "gameplay", gameplay);
            // Each hint is a LocalizedText keyed by its own name, off until the tutorial shows it.
            var screens = new[] { "TUT_TURN", "TUT_JUMP" }.Select(key =>
            {
                var text = Add<LocalizedText>(key, canvas);
                Set(text, "key", key);
                text.gameObject.SetActive(false);
                return text.gameObject;
            }).ToArray();
            // The turning circle sits inside the TUT_TURN screen and points left, as the first
            // corner of Course turns.
            Set(Add<Animator>("TutorialCircle", screens[0].transform).gameObject.AddComponent<TutorialCircle>(), "gameplay", gameplay, "left", true);
            Set(gameplay, "tutorialScreens", screens);
        }

        // The scene's own parts.
        var sound = Trigger("SoundCollider", Place(Index('C') + 1), Vector3.one).gameObject.AddComponent<SoundCollider>();
        Set(sound, "gameplay", gameplay, "shot", sound.gameObject.AddComponent<AudioSource>());
        var sun = Add<Light>("Sun", null);
        Set(sun.gameObject.AddComponent<LightTweaker>(), "light", sun, "character", character);
        var fire = Obj("Fire", null).transform;
        Add<Light>("FireLight", fire);
        Add<Light>("FireLight", fire);
        fire.gameObject.AddComponent<LightFire>();
        var tinted = new Material();
        tinted.SetColor("_MidColor", new Color(1, 0, 0));
        Color[] from = { Color.black, Color.black, Color.black }, to = { Color.white, Color.white, Color.white };
        // The switcher gets a plain material and a red-tinted one, with three black start colours
        // and three white end colours.
        Set(Obj("Colors", null).AddComponent<MaterialColorSwitcher>(), "matList", new[] { new Material(), tinted }, "colorFrom", from, "colorTo", to, "character", character);
        var changer = Obj("Trees", null).AddComponent<MaterialChanger>();
        var oldMat = new Material { name = "Summer" };
        // The tree renderer shares oldMat, which the changer's only pair maps to the Winter
        // material.
        Add<MeshRenderer>("Tree", changer.transform).sharedMaterial = oldMat;
        changer.materialPairs.Add(new MaterialChanger.MaterialPair { oldMat = oldMat, newMat = new Material { name = "Winter" } });
        var sky = Add<MeshRenderer>("Sky", null);
        sky.sharedMaterial = new Material();
        Set(sky.gameObject.AddComponent<SkyRotator>(), "character", character, "isGradientRotator", true);
        Obj("Planet", null).AddComponent<Rotator>();
        Set(Obj("Cloud", null).AddComponent<YAnimator>(), "yOffset", 0.5f, "speed", 1f);
        // Spinner is Stone's parent: .transform.parent climbs from the new Stone to it.
        Obj("Stone", Obj("Spinner", null).transform).transform.parent.gameObject.AddComponent<Spinner>();
        // The bird follows the course spline in a loop.
        Set(Obj("Bird", null).AddComponent<SplineAnimator>(), "spline", spline, "speed", 0.05f, "wrapMode", WrapMode.Loop);
        // Circling the course's start.
        var comet = Obj("Comet", null, Place(1) + new Vector3(0, 5, 0));
        // The comet starts 5 units above the second course cell, moving along +z at 1.4.
        comet.AddComponent<Rigidbody>().velocity = new Vector3(0, 0, 1.4f);
        Set(comet.AddComponent<SplineAnimatorGravity>(), "spline", spline);
        // By the moving jump, farther than its 26.5 units from the start and the finish: it thickens as the fox comes and thins out as it goes on.
        Set(Obj("Dust", null, Place(Index('M'))).AddComponent<ParticleSystem>().gameObject.AddComponent<SlowParticlesController>(), "character", character);
        Set(Obj("Whale", null, Place(Index('J'))).AddComponent<StartPS>(), "mainChar", character, "radius", 6f, "psPrefab", Effect("WhalePS"));
        var title = Add<Animator>("Title", null).gameObject.AddComponent<Title>();
        title.textField = Add<Text>("Text", title.transform);
        title.lifetime = 3;
        // The title stays up for 3 while its clip lasts 2.
        title.GetComponent<Animator>().clip.length = 2;
        Set(Obj("FPS", null).AddComponent<FPSDisplay>(), "isEnabled", true);
        Add<ResetSpring>("SpringTop", Add<Animator>("Spring", null).transform);
        Add<Animator>("Switch", null).gameObject.AddComponent<Switcher>();
    }
}
