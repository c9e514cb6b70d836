using UnityEngine;

/// <summary>
/// The fox jumps from here, defaultJumpLength cells (more with a boost, fewer when slowed).
/// </summary>
public class JumpCell : MonoBehaviour
{
    public bool slowJump;
}
