/*
 * Fades every child Light up from zero to the intensity it had at Awake, then keeps it flickering
 * around that level. Awake records each light's peak intensity. Each OnEnable restarts a ramp
 * coroutine that runs for period seconds and then sets isFiredUp. Update waits for that flag
 * before applying its small steady jitter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class LightFire : MonoBehaviour
{
    [SerializeField]
    bool flicker = false;
    [SerializeField]
    float period = 1f;

    /// <summary>
    /// Peak intensity per light, taken from the inspector value at Awake; both the ramp and the
    /// steady flicker scale from it.
    /// </summary>
    Dictionary<Light, float> maxIntensity;
    Coroutine updateCoroutine;
    List<Light> pointLight;

    bool isFiredUp;

    void Awake()
    {
        pointLight = new List<Light>(GetComponentsInChildren<Light>());
        maxIntensity = new Dictionary<Light, float>();
        foreach (Light npl in pointLight)
        {
            if (npl != null)
            {
                maxIntensity.Add(npl, npl.intensity);
                isFiredUp = false;
            }
        }
    }

    void OnEnable()
    {
        // A handle from an earlier enable is stopped before a fresh ramp starts, so each enable
        // replays the fade from zero.
        if (updateCoroutine == null)
        {
            updateCoroutine = StartCoroutine(UpdateLightIntensity());
        }
        else
        {
            StopCoroutine(updateCoroutine);
            updateCoroutine = StartCoroutine(UpdateLightIntensity());
        }
        // Cleared so Update leaves the lights to the new ramp until it finishes.
        isFiredUp = false;
    }

    IEnumerator UpdateLightIntensity()
    {
        float time = 0;
        while (time < period)
        {
            time += Time.deltaTime;
            foreach (Light npl in pointLight)
            {
                // Half-cosine ease: the first term is 0 at time 0, 0.5 at period/2 and 1 at
                // period, times the peak; the noise adds up to ±8% of the light's current
                // intensity.
                npl.intensity = (Mathf.Sin(time / period * Mathf.PI - Mathf.PI / 2) + 1f) / 2f * maxIntensity[npl] + Random.Range(-1f, 1f) * 0.08f * npl.intensity;
            }
            yield return 0;
        }
        isFiredUp = true;
    }
    void Update()
    {
        if (isFiredUp)
            foreach (Light npl in pointLight)
            {
                // Steady state is the peak plus up to ±2% of it, redrawn each frame; a peak of 2
                // gives 1.96 to 2.04.
                npl.intensity = maxIntensity[npl] + Random.Range(-1f, 1f) * 0.02f * maxIntensity[npl];
            }
    }
}
