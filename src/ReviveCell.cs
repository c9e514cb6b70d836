using UnityEngine;

/// <summary>
/// A checkpoint: a revive brings the fox back here, heading in direction (a hex point).
/// </summary>
public class ReviveCell : MonoBehaviour
{
    public Vector2 direction;
}
