using UnityEngine;

/// <summary>
/// A hole; in the tutorial the fox turns away from a hole ahead by itself.
/// </summary>
public class HoleCell : MonoBehaviour
{
}
