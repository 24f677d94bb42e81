/*
 * Shared owner of FramesCounter objects that ticks each one once per frame, starting with 0.3 s
 * and 3 s periods. Because this is an auto singleton, reaching Instance creates the manager if
 * none exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GALMEZA.Reusable
{
    public class FramesCounterManager : AutoSingletonMonoBehaviour<FramesCounterManager>
    {
        private List<FramesCounter> _counters = new List<FramesCounter>
                                  {
                                      new FramesCounter(0.3f),
                                      new FramesCounter(3)
                                  };

        public FramesCounter GetCouner(float rate)
        {
            // Periods within 0.1 of each other share a counter: 0.35 returns the 0.3 one, while
            // 0.5 adds a new counter that is kept and updated from then on.
            FramesCounter result = _counters.FirstOrDefault(x => Math.Abs(x.FpsMeasurePeriod - rate) < 0.1f);
            if (result == null)
            {
                result = new FramesCounter(rate);
                _counters.Add(result);
            }
            return result;
        }

        private void Init()
        {
            _counters = new List<FramesCounter>
                        {
                          new FramesCounter(0.3f),
                          new FramesCounter(3)
                        };
        }
        
        private void Update()
        {
            if (_counters == null)
            {
                Init();
            }
            for (int i = 0; i < _counters.Count; i++)
            {
                _counters[i].Update();
            }
        }
    }
}
