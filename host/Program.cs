using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
    static int events, urls;

    public static void Main(string[] args)
    {
        string dataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
        Boot.Start(dataPath);
        Console.WriteLine("Started, data in " + dataPath);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            if (words[0] == "quit") break;
            try { Run(words); }
            catch (Exception e) { Console.WriteLine("? " + e.Message); }
            Report();
        }
        Host.Quit();
    }

    static void Run(string[] w)
    {
        float number = w.Length > 1 && float.TryParse(w[1], out var n) ? n : 1;
        switch (w[0])
        {
            case "run": Host.Frames((int)number); break;
            case "wait": Host.Seconds(number); break;
            case "key": Input.Press(Enum.Parse<KeyCode>(w[1])); Host.Frame(); break;
            case "touch":
                Input.SetTouches(new Touch { position = new Vector2(number, Screen.height / 2), phase = TouchPhase.Began });
                Host.Frame();
                break;
            case "drag":
                var start = new Vector3(Screen.width / 2, Screen.height / 2, 0);
                for (int i = 0; i <= 10; i++) { Input.SetMouse(true, start + new Vector3(number * i / 10, 0, 0)); Host.Frame(); }
                Input.SetMouse(false, start + new Vector3(number, 0, 0));
                Host.Frame();
                break;
            case "call":
                var parts = w[1].Split('.');
                var target = UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)).FirstOrDefault(o => o.GetType().Name == parts[0])
                    ?? throw new ArgumentException("no " + parts[0] + " in the scene");
                var method = target.GetType().GetMethod(parts[1], BindingFlags.Public | BindingFlags.Instance);
                method.Invoke(target, method.GetParameters().Length > 0 ? new object[] { (int)number } : null);
                Host.Frame();
                break;
            case "send": Host.Send(w[1], w[2]); Host.Frame(); break;
            case "picker": GooglePlayGames.PlayGamesPlatform.pickedSavedGame = w[1] == "none" ? null : w[1]; break;
            case "rate": MNRateUsPopup.answer = Enum.Parse<MNDialogResult>(w[1]); break;
            case "show": Show(); break;
            default: throw new ArgumentException("unknown command " + w[0]);
        }
    }

    static void Show()
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name + ", energy " + LevelGameManager.GetInstance().UpdateEnergy(0).ToString("F2"));
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != ""))
            Console.WriteLine("  " + t.name + ": " + t.text);
        foreach (var label in GUI.Labels) Console.WriteLine("  label: " + label);
        var gameplay = UnityEngine.Object.FindObjectOfType<Gameplay>();
        if (gameplay)
            Console.WriteLine($"  fox at ({gameplay.character.currentCellPoint.X}, {gameplay.character.currentCellPoint.Y}), gold {gameplay.gold}, time {gameplay.levelTime:F1}, {gameplay.GetLevelPercent()}%");
    }

    static void Report()
    {
        for (; events < Analytics.Events.Count; events++)
        {
            var e = Analytics.Events[events];
            Console.WriteLine("analytics " + e.Key + " " + string.Join(", ", e.Value.Select(p => p.Key + "=" + p.Value)));
        }
        for (; urls < Application.OpenedURLs.Count; urls++) Console.WriteLine("opened " + Application.OpenedURLs[urls]);
    }
}
