using UnityEngine;

/// <summary>
/// Ice: the fox slides, and turns wait until it is off the ice.
/// </summary>
public class SlipperyCell : MonoBehaviour
{
}
