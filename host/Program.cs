/*
 * Runs the game without the engine: Main boots the scenes through Boot.Start, then reads standard
 * input one line at a time. Each line becomes simulated input, stepped frames, a method call by
 * reflection or a switch on the platform services' answers. After every command, whether it worked
 * or threw, Report prints the analytics events, opened URLs, Play Games calls and interstitials
 * that appeared since the last report, using four counters kept across commands. Show and
 * ShowObject print the scene's state on request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The console host: plays the engine's part. It starts the game, then reads one command a line
/// from standard input (see README) and steps the player loop.
/// </summary>
public static class Program
{
    /// <summary>
    /// These count how many analytics events, opened URLs, Play Games calls and interstitials have
    /// already been printed, and Report starts from each count.
    /// </summary>
    static int events, urls, platformCalls, interstitials;

    public static void Main(string[] args)
    {
        string dataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
        Boot.Start(dataPath);
        // events, urls and platformCalls start at 0, so anything recorded during boot comes out
        // after the first command, while interstitials skips those already shown.
        events = urls = platformCalls = 0;
        interstitials = Ads.interstitialsShown;
        Console.WriteLine("Started, data in " + dataPath);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without a report.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            if (words[0] == "quit") break;
            // A failing command prints its message after "? " and the loop goes on, and Report
            // still runs afterwards.
            try { Run(words); }
            catch (Exception e) { Console.WriteLine("? " + e.Message); }
            Report();
        }
        Host.Quit();
    }

    static void Run(string[] w)
    {
        // The numeric argument is the last word when it parses as a float, otherwise 1. For
        // example, "run 30" steps 30 frames and a bare "run" steps one.
        float number = w.Length > 1 && float.TryParse(w[w.Length - 1], out var n) ? n : 1;
        switch (w[0])
        {
            case "run": Host.Frames((int)number); break;
            case "wait": Host.Seconds(number); break;
            case "key": Input.Press(Enum.Parse<KeyCode>(w[1])); Host.Frame(); break;
            case "touch":
                // This is one touch that begins at x = number, half way up the screen, lasting one
                // frame.
                Input.SetTouches(new Touch { position = new Vector2(number, Screen.height / 2), phase = TouchPhase.Began });
                Host.Frame();
                break;
            case "swipe":
                // This takes twelve frames: Began at the centre, ten Moved frames each adding
                // number / 10, then Ended at the full offset. For example, swipe 200 moves 20 a
                // frame up to +200.
                for (int i = 0; i <= 11; i++)
                {
                    var phase = i == 0 ? TouchPhase.Began : i == 11 ? TouchPhase.Ended : TouchPhase.Moved;
                    Input.SetTouches(new Touch { position = new Vector2(Screen.width / 2 + number * Mathf.Min(i, 10) / 10, Screen.height / 2),
                        deltaPosition = new Vector2(phase == TouchPhase.Moved ? number / 10 : 0, 0), phase = phase });
                    Host.Frame();
                }
                break;
            case "drag":
                var start = new Vector3(Screen.width / 2, Screen.height / 2, 0);
                // The mouse is held for 11 frames moving by tenths of number, then released at the
                // full offset in one more frame.
                for (int i = 0; i <= 10; i++) { Input.SetMouse(true, start + new Vector3(number * i / 10, 0, 0)); Host.Frame(); }
                Input.SetMouse(false, start + new Vector3(number, 0, 0));
                Host.Frame();
                break;
            case "call":
                var parts = w[1].Split('.');
                // This takes the first MonoBehaviour whose type name matches. "call Type.Method"
                // passes (int)number as the only argument when the method has parameters, and an
                // unknown method name ends in the "? " line.
                var target = UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)).FirstOrDefault(o => o.GetType().Name == parts[0])
                    ?? throw new ArgumentException("no " + parts[0] + " in the scene");
                var method = target.GetType().GetMethod(parts[1], BindingFlags.Public | BindingFlags.Instance);
                method.Invoke(target, method.GetParameters().Length > 0 ? new object[] { (int)number } : null);
                Host.Frame();
                break;
            case "send":
                Host.Send(w[1], w[2]);
                // The named object's SkeletonGraphic, if there is one, also gets the event on
                // track 0.
                GameObject.Find(w[1])?.GetComponent<SkeletonGraphic>()?.AnimationState.RaiseEvent(0, w[2]);
                Host.Frame();
                break;
            case "picker":
                // offline is set only for the word "offline". The word "none" picks no saved game,
                // and any other word is taken as the picked saved game's name.
                PlayGamesPlatform.offline = w[1] == "offline";
                PlayGamesPlatform.pickedSavedGame = w[1] == "none" ? null : w[1];
                break;
            case "rate": MNRateUsPopup.answer = Enum.Parse<MNDialogResult>(w[1]); break;
            case "video":
                // "none" makes no video ready; otherwise the word is parsed as the AdResult the
                // video gives.
                Ads.videoReady = w[1] != "none";
                if (Ads.videoReady) Ads.videoResult = Enum.Parse<AdResult>(w[1]);
                break;
            case "login": FacebookService.loginSucceeds = w[1] == "yes"; break;
            case "share": FacebookService.shareSucceeds = w[1] == "yes"; break;
            case "signin": PlayGamesPlatform.signInSucceeds = w[1] == "yes"; break;
            case "show": if (w.Length > 1) ShowObject(w[1]); else Show(); break;
            default: throw new ArgumentException("unknown command " + w[0]);
        }
    }

    static void Show()
    {
        var manager = LevelGameManager.GetInstance();
        // This prints the scene, the energy (UpdateEnergy given 0), sign-in and Facebook state. It
        // then prints every non-empty Text, each GUI label and, in a level, the fox's cell, gold,
        // time and percent.
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name + ", energy " + manager.UpdateEnergy(0).ToString("F2") +
            (Social.localUser.authenticated ? ", signed in" : ", signed out") + (manager.IsFBLoggedIn() ? ", Facebook logged in" : ""));
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != ""))
            Console.WriteLine("  " + t.name + ": " + t.text);
        foreach (var label in GUI.Labels) Console.WriteLine("  label: " + label);
        var gameplay = UnityEngine.Object.FindObjectOfType<Gameplay>();
        if (gameplay)
            Console.WriteLine($"  fox at ({gameplay.character.currentCellPoint.X}, {gameplay.character.currentCellPoint.Y}), gold {gameplay.gold}, time {gameplay.levelTime:F1}, {gameplay.GetLevelPercent()}%");
    }

    static void ShowObject(string name)
    {
        var t = (GameObject.Find(name) ?? throw new ArgumentException("no " + name + " in the scene")).transform;
        string state = $"{name} at {t.position}, turned {t.eulerAngles}";
        if (t.GetComponent<ParticleSystem>() is ParticleSystem particles) state += ", emission " + particles.emission.rate.constant.ToString("F2");
        if (t.GetComponent<Light>() is Light light) state += ", intensity " + light.intensity.ToString("F2");
        if (t.GetComponent<Animator>() is Animator animator) state += ", animator speed " + animator.speed;
        if (t.GetComponent<AudioSource>() is AudioSource sound) state += sound.isPlaying ? ", playing" : ", silent";
        // This lists the names of the direct children that are active themselves.
        var shown = Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.gameObject.activeSelf).Select(c => c.name).ToList();
        Console.WriteLine(state + (shown.Count > 0 ? "; shows " + string.Join(", ", shown) : ""));
    }

    static void Report()
    {
        for (; events < Analytics.Events.Count; events++)
        {
            var e = Analytics.Events[events];
            Console.WriteLine("analytics " + e.Key + " " + string.Join(", ", e.Value.Select(p => p.Key + "=" + p.Value)));
        }
        for (; urls < Application.OpenedURLs.Count; urls++) Console.WriteLine("opened " + Application.OpenedURLs[urls]);
        // With no PlayGamesPlatform active the list is empty and nothing is printed.
        var calls = (Social.Active as PlayGamesPlatform)?.calls ?? new List<string>();
        for (; platformCalls < calls.Count; platformCalls++) Console.WriteLine("play games " + calls[platformCalls]);
        for (; interstitials < Ads.interstitialsShown; interstitials++) Console.WriteLine("interstitial shown");
    }
}
