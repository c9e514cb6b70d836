using UnityEngine;

/// <summary>
/// What the engine does before the first frame: a fresh player loop, the scenes the game loads,
/// and the start scene's kept object that carries LevelGameManager with SaveSystem beside it.
/// </summary>
public static class Boot
{
    public static void Start(string dataPath)
    {
        Host.Reset(dataPath);
        Host.RegisterScene("MainMenu", MenuScene.Build);
        Host.RegisterScene("Loading", LoadingScene.Build);
        for (int id = 0; id <= 12; id++)
        {
            int level = id;
            Host.RegisterScene("Level" + level, () => LevelScene.Build(level));
        }
        Host.Build(() => new GameObject("LevelGameManager", typeof(LevelGameManager), typeof(SaveSystem)));
    }
}
