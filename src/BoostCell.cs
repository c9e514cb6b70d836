using UnityEngine;

/// <summary>
/// Speeds the fox up for a few cells; a copy of its trail (with a ParticleTrailEmitter) goes with the fox.
/// </summary>
public class BoostCell : MonoBehaviour
{
    public GameObject trailPrefab;
}
