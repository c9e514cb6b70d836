// Stands in for the native plugin's rate-us dialog and its result, MNDialogResult.
using System;
using UnityEngine;

public enum MNDialogResult { RATED, REMIND, DECLINED }

public static class MNRateUsPopup
{
    // The button the player presses; the host chooses it.
    public static MNDialogResult answer = MNDialogResult.REMIND;

    public static void Show(string title, string message, Action<MNDialogResult> onComplete) =>
        Host.Post(() => onComplete(answer));
}
