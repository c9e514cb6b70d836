/*
 * Property attribute carrying a float lower bound, min, used on fields such as
 * PredicationPreset.Threshold.
 */
using UnityEngine;

namespace Smaa
{
    public sealed class MinAttribute : PropertyAttribute
    {
        public readonly float min;

        public MinAttribute(float min)
        {
            this.min = min;
        }
    }
}
