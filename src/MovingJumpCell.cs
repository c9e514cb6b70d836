using UnityEngine;

/// <summary>
/// The fox jumps from here to whichever cell will lie under its landing point (see FieldBehavior.FindPointAtPosition).
/// </summary>
public class MovingJumpCell : MonoBehaviour
{
}
