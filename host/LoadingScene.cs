// The loading scene: what its scene file holds (art is blank placeholders).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static class LoadingScene
{
    /// <summary>
    /// This builds a camera tagged MainCamera and a canvas carrying the LoadingScreen, with its
    /// background image and quote text as the canvas's children.
    /// </summary>
    public static void Build()
    {
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(NoiseAndScratches));
        camera.tag = "MainCamera";
        var canvas = new GameObject("Canvas");
        var background = new GameObject("TutorialBackground", typeof(Image));
        background.transform.SetParent(canvas.transform, false);
        var quote = new GameObject("Quote", typeof(Text));
        quote.transform.SetParent(canvas.transform, false);
        var screen = canvas.AddComponent<LoadingScreen>();
        // The quote keys run from QUOTE_0 to QUOTE_12, thirteen in all.
        Host.Set(screen, "quotes", Enumerable.Range(0, 13).Select(i => "QUOTE_" + i).ToArray());
        Host.Set(screen, "textField", quote.GetComponent<Text>());
        Host.Set(screen, "tutorialBackground", background);
    }
}
