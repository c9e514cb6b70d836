using UnityEngine;

/// <summary>
/// The fox sinks while it crosses swamp cells.
/// </summary>
public class SwampCell : MonoBehaviour
{
}
