/*
 * RangedFloat with a current value held inside its bounds. Every assignment to CurrentValue clamps
 * it, including through Percents, SetValues and SetCurrentToMax. It raises OnValueChange when the
 * value actually changes, and OnBecomeMin or OnBecomeMax when it lands on a bound.
 */
using System;
using UnityEngine;

namespace GALMEZA.Reusable
{
    [Serializable]
    public class RangedFloatValue : RangedFloat
    {
        [SerializeField]
        private float _currentValue;

        /// <summary>
        /// Both bound events start with an empty handler, so they can be invoked without a null
        /// check.
        /// </summary>
        public event Action OnBecomeMax = () => { };
        public event Action OnBecomeMin = () => { };
        public event Action<float> OnValueChange;

        public RangedFloatValue()
        {
            
        }

        public RangedFloatValue(float minValue, float maxValue, float currentValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            CurrentValue = currentValue;
        }

        public float CurrentValue
        {
            get
            {
                return _currentValue;
            }
            set
            {
                float newValue = Mathf.Clamp(value, MinValue, MaxValue);
                if (_currentValue != newValue)
                {
                    _currentValue = newValue;
                    if (OnValueChange != null)
                    {
                        OnValueChange(_currentValue);
                    }
                }
                // These checks run on every set, even when the value did not change, and Min wins
                // when the two bounds are equal.
                if (_currentValue == MinValue)
                {
                    OnBecomeMin();
                }
                else if (_currentValue == MaxValue)
                {
                    OnBecomeMax();
                }
            }
        }

        public void SetValues(float minValue = 0, float maxValue = Mathf.Infinity, float currentValue = 0)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            CurrentValue = currentValue;
        }

        public float Percents
        {
            get
            {
                return (_currentValue - MinValue) / (MaxValue - MinValue);
            }
            set
            {
                // With bounds 0 and 200, Percents = 0.25 sets 50, while 1.5 clamps to 200 and
                // raises OnBecomeMax.
                CurrentValue = MinValue + (MaxValue - MinValue) * value;
            }
        }

        public void SetCurrentToMax()
        {
            CurrentValue = MaxValue;
        }
    }
}
