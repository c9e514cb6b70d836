using UnityEngine;

/// <summary>
/// Turns the fox by 120 degrees as it arrives: to its right when clockwise, else to its left.
/// </summary>
public class RotateCell : MonoBehaviour
{
    public bool clockwise;
}
