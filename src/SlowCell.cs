using UnityEngine;

/// <summary>
/// Slows the fox down for a few cells.
/// </summary>
public class SlowCell : MonoBehaviour
{
}
