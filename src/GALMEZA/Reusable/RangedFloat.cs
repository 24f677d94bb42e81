/*
 * Serializable float interval, by default from 0 to infinity, with random picking, inclusive
 * membership tests and a clamped 0-to-1 position.
 */
using System;
using UnityEngine;

namespace GALMEZA.Reusable
{
    [Serializable]
    public class RangedFloat
    {
        public float MinValue;
        public float MaxValue = Mathf.Infinity;

        public RangedFloat()
        {
            
        }

        public RangedFloat(float minValue, float maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        [ContextMenu("Get Random Value")]
        public float GetRandomValue()
        {
            return UnityEngine.Random.Range(MinValue, MaxValue);
        }

        public bool RangeContains(float value)
        {
            return !(value < MinValue) && !(value > MaxValue);
        }

        public float Percents(float value)
        {
            // With bounds 10 and 20, a value of 15 gives 0.5 and 25 clamps to 1; an infinite
            // MaxValue gives 0 for finite values.
            return Mathf.Clamp((value - MinValue)/(MaxValue - MinValue), 0, 1);
        }
    }
}
