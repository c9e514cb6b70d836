// Stands in for the Facebook SDK: login state, login, logout and the share dialog.
using System;
using UnityEngine;

public static class FacebookService
{
    // The answers of the login and share dialogs; the host chooses them.
    public static bool loginSucceeds = true, shareSucceeds = true;
    // Login holds for one data folder: a second run over the same data keeps it, as the SDK keeps
    // its token; a fresh data folder starts logged out.
    static string loggedInFor;

    public static bool IsLoggedIn => loggedInFor == Application.persistentDataPath;
    public static void LogOut() => loggedInFor = null;
    public static void LogIn(Action<bool> onDone) => Host.Post(() =>
    {
        if (loginSucceeds) loggedInFor = Application.persistentDataPath;
        onDone(loginSucceeds);
    });
    public static void Share(string text, Action<bool> onDone) => Host.Post(() => onDone(shareSucceeds));
}
