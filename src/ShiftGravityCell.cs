using UnityEngine;

/// <summary>
/// The fox jumps from here jumpShiftLength cells, flying level.
/// </summary>
public class ShiftGravityCell : MonoBehaviour
{
}
