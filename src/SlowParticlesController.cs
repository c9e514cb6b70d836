/*
 * Each physics step sets particle emission from the character's squared distance: 1.5 at zero,
 * about 0.64 at 20 units, and zero beyond about 26.5 units.
 */
using UnityEngine;

public class SlowParticlesController : MonoBehaviour
{
    [SerializeField]
    Character character;

    void Start()
    {
    }

    void FixedUpdate()
    {
        if (character && GetComponent<ParticleSystem>())
        {
            float resRate = 1.5f * Mathf.Clamp(1f - (transform.position - character.gameObject.transform.position).sqrMagnitude / 700f, 0f, 1f);
            ParticleSystem.EmissionModule em = GetComponent<ParticleSystem>().emission;
            em.rate = new ParticleSystem.MinMaxCurve()
            {
                constant = resRate
            };
        }
    }
}
