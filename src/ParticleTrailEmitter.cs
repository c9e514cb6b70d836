using UnityEngine;

/// <summary>
/// The boost trail: its particles play while isActive. CharacterMode is set once the fox carries it.
/// </summary>
public class ParticleTrailEmitter : MonoBehaviour
{
    public bool isActive = true;
    public bool CharacterMode;

    void Update()
    {
        ParticleSystem ps = GetComponent<ParticleSystem>();
        if (ps && ps.isPlaying != isActive)
        {
            if (isActive)
                ps.Play();
            else
                ps.Stop();
        }
    }
}
