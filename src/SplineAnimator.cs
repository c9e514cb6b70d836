/*
 * Moves and rotates the object along a spline on each physics step. It advances a time parameter
 * by speed and maps time plus offSet into the 0 to 1 range according to wrapMode.
 */
using UnityEngine;

public class SplineAnimator : MonoBehaviour
{

    public Spline spline;
    public float offSet;
    public float passedTime;

    public float speed = 1.0f;
    public WrapMode wrapMode = WrapMode.Once;

    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
        passedTime += Time.deltaTime * speed;
        transform.position = spline.GetPositionOnSpline(WrapValue(passedTime + offSet, 0.0f, 1.0f, wrapMode));

        transform.rotation = spline.GetOrientationOnSpline(WrapValue(passedTime + offSet, 0.0f, 1.0f, wrapMode));
    }

    /// <summary>
    /// Maps v into start to end. For example, with v = 1.25 over 0 to 1, Loop gives 0.25, PingPong
    /// gives 0.75 and Clamp gives 1. Modes not listed return v unchanged.
    /// </summary>
    float WrapValue(float v, float start, float end, WrapMode wMode)
    {
        switch (wMode)
        {
            case WrapMode.ClampForever:
            case WrapMode.Clamp:
                return Mathf.Clamp(v, start, end);
            case WrapMode.Default:
            case WrapMode.Loop:
                return (Mathf.Repeat(v, end - start) + start);
            case WrapMode.PingPong:
                return (Mathf.PingPong(v, end - start) + start);
            default:
                return v;
        }
    }
}
