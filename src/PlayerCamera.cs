/*
 * Each frame drives a chase camera's arm yaw toward the heading of the nearest reported spline,
 * using a damped spring whose pull grows when the character's movement direction strays far from
 * the arm, then places the camera on a sphere around the character. While the game is paused the
 * arm still integrates, but the transform and field of view stay put.
 */
using UnityEngine;

public class PlayerCamera : MonoBehaviour
{
    [SerializeField]
    Gameplay gameplay;
    
    [SerializeField]
    float FOVLandscape = 60f;
    
    [SerializeField]
    float FOVPortrait = 75f;

    [SerializeField]
    public float armLength = 7.5f;

    [SerializeField]
    float armPitch = 40f;

    [SerializeField]
    float cameraPitch = 40f;

    [SerializeField]
    float armElasticity = 15f;

    [SerializeField]
    float armYawMaxSpeed = 90f;

    [SerializeField]
    float movementViscocity = 10f;

    float armYaw;
    float armYawSpeed;
    float nonLinearFactor = 1f;

    void Start()
    {
        // Screens larger than 1920 in either dimension are set to 1920x1080 fullscreen at 60 Hz.
        if (Screen.currentResolution.width > 1920 || Screen.currentResolution.height > 1920)
        {
            Screen.SetResolution(1920, 1080, true, 60);
        }
    }

    void Update()
    {
        Camera camera = gameObject.GetComponent<Camera>();
        Character character = gameplay.character;

        Quaternion orientation = gameplay.pathSpline.GetOrientationOnSpline(gameplay.closestPointOnSplinePath);
        
        // A later spline overrides only when it exists and is nearer than the path spline; the
        // third must also be nearer than the second.
        if (gameplay.secondSpline && (gameplay.distanceToSecondarySpline < gameplay.distanceToPathSpline))
        {
            orientation = gameplay.secondSpline.GetOrientationOnSpline(gameplay.closestPointOnSecondarySpline);
        }

        if (gameplay.thirdSpline && (gameplay.distanceToThirdSpline < gameplay.distanceToPathSpline) && (gameplay.distanceToThirdSpline < gameplay.distanceToSecondarySpline))
        {
            orientation = gameplay.thirdSpline.GetOrientationOnSpline(gameplay.closestPointOnThirdSpline);
        }

        float yaw1 = 180f + orientation.eulerAngles.y;
        // The 180 offset puts the arm behind the character: moving along +z gives yaw 180 and a -z
        // offset.
        float yaw2 = 180f + Mathf.Rad2Deg * Mathf.Atan2(character.movingDirectionVector.x, character.movingDirectionVector.z);

        // The target stays the spline heading and yaw2 only scales the pull. Example: a 120-degree
        // gap gives (120/60)^2 = 4, gaps under 60 clamp to 1, and gaps near 170 or more hit the
        // cap of 8.
        float targetYaw = yaw1;
        float d = DegreeMinus(yaw2, armYaw);
        nonLinearFactor = Mathf.Clamp(Mathf.Abs(Mathf.Pow(d / 60f, 2)), 1f, 8f);

        // Viscosity bleeds off speed before the spring adds pull toward the target along the
        // shortest signed angle.
        armYawSpeed -= armYawSpeed * this.movementViscocity * Time.deltaTime;
        armYawSpeed += DegreeMinus(targetYaw, armYaw) * armElasticity * Time.deltaTime * nonLinearFactor;

        // The speed keeps its sign but is capped at armYawMaxSpeed, then integrated and wrapped
        // into 0..360.
        armYawSpeed = Mathf.Abs(armYawSpeed) <= armYawMaxSpeed ? armYawSpeed : armYawMaxSpeed * Mathf.Sign(armYawSpeed);
        armYaw += armYawSpeed * Time.deltaTime;
        armYaw = FormatDegree(armYaw);

        Vector3 targetPosition = character.transform.position;
        // This is a spherical offset. With length 7.5 and pitch 40, the camera sits about 4.82 up
        // and 5.75 back horizontally.
        targetPosition.x += armLength * Mathf.Cos(Mathf.Deg2Rad * armPitch) * Mathf.Sin(Mathf.Deg2Rad * armYaw);
        targetPosition.y += armLength * Mathf.Sin(Mathf.Deg2Rad * armPitch);
        targetPosition.z += armLength * Mathf.Cos(Mathf.Deg2Rad * armPitch) * Mathf.Cos(Mathf.Deg2Rad * armYaw);

        if (!gameplay.IsGamePaused())
        {
            transform.position = targetPosition;
            // Yaw 180 + armYaw turns the camera back toward the character it sits behind.
            transform.rotation = Quaternion.Euler(new Vector3(cameraPitch, 180f + armYaw, 0));

            camera.fieldOfView = Screen.orientation == ScreenOrientation.Portrait ? FOVPortrait : FOVLandscape;
        }
    }

    public void SetGrainActive(bool isActive)
    {
        UnityStandardAssets.ImageEffects.NoiseAndScratches grain = GetComponent<UnityStandardAssets.ImageEffects.NoiseAndScratches>();
        if (grain)
        {
            grain.enabled = isActive;
        }
    }

    public void ResetArmYaw(float yaw)
    {
        armYaw = yaw;
        // Zeroing the speed stops leftover spring momentum from swinging the arm away from the new
        // yaw.
        armYawSpeed = 0f;
    }

    public void StopCamRotation()
    {
        // Only the velocity is cleared; the spring still pulls toward the spline heading on the
        // next Update.
        armYawSpeed = 0f;
    }

    /// <summary>
    /// Returns the shortest signed difference a - b with one 360 wrap when the raw gap exceeds 180
    /// either way, e.g. a=350, b=10 gives -20.
    /// </summary>
    float DegreeMinus(float a, float b)
    {
        if (a - b > 180f)
            return a - b - 360f;
        else if (b - a > 180f)
            return 360f + a - b;
        else
            return a - b;
    }

    /// <summary>
    /// Wraps by repeated 360 steps into 0..360 inclusive; 360 itself stays 360 and -30 becomes 330.
    /// </summary>
    float FormatDegree(float a)
    {
        if (a < 0)
        {
            a += 360f;
            return FormatDegree(a);
        }
        else if (a > 360)
        {
            a -= 360f;
            return FormatDegree(a);
        }
        else
        {
            return a;
        }
    }
}
