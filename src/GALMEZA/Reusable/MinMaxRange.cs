/*
 * PropertyAttribute for fields that stores a min and a max and picks random values between them.
 */
using System;
using UnityEngine;

namespace GALMEZA.Reusable
{
    [Serializable,AttributeUsage(AttributeTargets.Field)]
    public class MinMaxRange : PropertyAttribute
    {
        public float MinValue;
        public float MaxValue;

        public MinMaxRange(float min, float max)
        {
            MaxValue = max;
            MinValue = min;
        }

        public float GetRandomValue()
        {
            // Unity's float Random.Range includes both ends.
            return UnityEngine.Random.Range(MinValue, MaxValue);
        }

        public override string ToString()
        {
            return string.Format(@"MinMaxRange: [MinValue = {0}; MaxValue = {1}]", MinValue,MaxValue);
        }
    }
}
