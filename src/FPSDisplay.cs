/*
 * Keeps an exponential moving average of frame time and, when enabled, draws it as milliseconds
 * and frames per second in a thin strip across the top of the screen.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;

    [SerializeField]
    private bool isEnabled;

    void Update()
    {
        // Each frame the average moves a tenth of the way toward the new frame time, which damps
        // spikes.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        if (isEnabled)
            GUI.Label(new Rect(0, 0, Screen.width, Screen.height / 50), string.Format("{0:0.0} ms ({1:0.} fps)", deltaTime * 1000.0f, 1.0f / deltaTime));
    }
}
