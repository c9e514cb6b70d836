/*
 * Serializable predication settings: a threshold with a lower bound, plus a scale and a strength
 * whose inspector sliders are limited by Range.
 */
using UnityEngine;

namespace Smaa
{
    [System.Serializable]
    public class PredicationPreset
    {
        [Min(1e-4f)]
        public float Threshold = 0.01f;

        [Range(1f, 5f)]
        public float Scale = 2f;

        [Range(0f, 1f)]
        public float Strength = 0.4f;
    }
}
