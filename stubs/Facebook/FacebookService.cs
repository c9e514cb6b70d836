// Stands in for the Facebook SDK: login state, login, logout and the share dialog.
using System;
using System.IO;
using UnityEngine;

public static class FacebookService
{
    // The answers of the login and share dialogs; the host chooses them.
    public static bool loginSucceeds = true, shareSucceeds = true;
    // Login holds for one data folder: its token is a file there, so a second run over the same
    // data keeps it, as the SDK keeps its token; a fresh data folder starts logged out.
    static string TokenPath => Path.Combine(Application.persistentDataPath, "FacebookToken");

    public static bool IsLoggedIn => File.Exists(TokenPath);
    public static void LogOut() => File.Delete(TokenPath);
    public static void LogIn(Action<bool> onDone) => Host.Post(() =>
    {
        if (loginSucceeds)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(TokenPath, "");
        }
        onDone(loginSucceeds);
    });
    public static void Share(string text, Action<bool> onDone) => Host.Post(() => onDone(shareSucceeds));
}
