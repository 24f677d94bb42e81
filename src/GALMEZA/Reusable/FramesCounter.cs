/*
 * Counts frames over a period of real time and publishes the rate, rounded down, through OnChange,
 * only when it differs from the last value. A caller must invoke Update once per frame.
 */
using System;
using UnityEngine;

namespace GALMEZA.Reusable
{
    [Serializable]
    public class FramesCounter
    {
        private int m_FpsAccumulator;
        private int m_CurrentFps;
        private float _fpsMeasurePeriod = float.MaxValue;
        /// <summary>
        /// Holds the start of the current period; starting at -MaxValue makes the first Update
        /// close a period at once.
        /// </summary>
        private float m_FpsNextPeriod = -float.MaxValue;
        
        public FramesCounter(float fpsMeasurePeriod)
        {
            _fpsMeasurePeriod = fpsMeasurePeriod;
        }

        public float FpsMeasurePeriod { get { return _fpsMeasurePeriod; } }
        
        public event Action<int> OnChange; 
        public int CurrentFps
        {
            get { return m_CurrentFps; }
            private set
            {
                if (m_CurrentFps != value)
                {
                    m_CurrentFps = value;
                    if (OnChange != null)
                    {
                        OnChange(value);
                    }    
                }
                
            } 
        }

        public void Update()
        {
            m_FpsAccumulator++;
            if (Time.realtimeSinceStartup > m_FpsNextPeriod + _fpsMeasurePeriod)
            {
                // Divides by the nominal period, not the exact elapsed time: 18 frames over 0.3 s
                // give 60.
                CurrentFps = (int) (m_FpsAccumulator/_fpsMeasurePeriod);
                m_FpsAccumulator = 0;
                m_FpsNextPeriod = Time.realtimeSinceStartup;
            }
        }
    }
}
