/*
 * Tilts a light and deepens its shadows as the character travels, driven by distance moved rather
 * than by elapsed time. Start captures the light's rotation, its shadow strength and the
 * character's position. Update adds each frame's travel to a running total and maps that total to
 * a 0..1 progress value. Restart and OnDestroy put the captured values back.
 */
using UnityEngine;

public class LightTweaker : MonoBehaviour
{
    [SerializeField]
    private float lerpTime = 10f;
    [SerializeField]
    private float angleDiff = -30f;
    [SerializeField]
    private float shadowIntensity = 0.7f;
    [SerializeField]
    private Light light;
    [SerializeField]
    private Character character;
    /// <summary>
    /// Accumulated distance the character has moved, in world units, not seconds.
    /// </summary>
    private float time;
    private Quaternion initialRot;
    private float initialShadowIntensity;
    private Vector3 prevPos;

    void Start()
    {
        time = 0;
        initialRot = light.transform.rotation;
        initialShadowIntensity = light.shadowStrength;
        prevPos = character.transform.position;
    }

    public void Restart()
    {
        time = 0;
        light.transform.rotation = initialRot;
        light.shadowStrength = initialShadowIntensity;
        prevPos = character.transform.position;
    }

    void Update()
    {
        Vector3 movement = character.transform.position - prevPos;
        prevPos = character.transform.position;
        time += movement.magnitude;
        // Progress fraction: after 5 units with lerpTime 10, k is 0.5, which gives a -15 degree
        // tilt on X and shadow strength raised by 0.35.
        float k = Mathf.Clamp01(time / lerpTime);
        light.transform.rotation = Quaternion.Euler(initialRot.eulerAngles + new Vector3(angleDiff * k, 0, 0));
        light.shadowStrength = initialShadowIntensity + shadowIntensity * k;
    }

    /// <summary>
    /// Puts the light back to its captured rotation and shadow strength when this component goes
    /// away.
    /// </summary>
    void OnDestroy()
    {
        light.transform.rotation = initialRot;
        light.shadowStrength = initialShadowIntensity;
    }
}
