using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is one run of the game from its start over a fresh data folder; Rerun starts the
/// program again over the same folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "fox-" + Guid.NewGuid().ToString("N"));

    protected GameTest() { Boot.Start(DataPath); }

    protected static LevelGameManager Manager => LevelGameManager.GetInstance();
    protected static void Frames(int n = 1) => Host.Frames(n);
    protected static void Seconds(float s) => Host.Seconds(s);
    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    protected void Rerun()
    {
        Host.Quit();
        Boot.Start(DataPath);
    }

    public virtual void Dispose()
    {
        var errors = Host.Errors.ToArray();
        Host.Reset(DataPath);
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
        Assert.Empty(errors);
    }
}
