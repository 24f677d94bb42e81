/*
 * Effect that runs for a set time. Applying it sets a countdown to ExecutionTime and registers it
 * with the shared controller. Each Execute subtracts the frame time, and the effect counts as
 * complete at zero or below.
 */
using UnityEngine;

namespace GALMEZA.Reusable.Scriptable.Powerups {
    public abstract class SimpleContiniousEffect : SimpleEndlessEffect {

        [SerializeField]
        private float _timer;
        public override bool IsComplete {
            get { return _timer <= 0; }
        }

        [SerializeField]
        private float _executionTime;
        public float ExecutionTime {
            get { return _executionTime; }
            private set { _executionTime = value; }
        }

        public override void ApplyTo(GameObject go) {
            _timer = _executionTime;
            ContiniousEffectsController.Instance.AddEffect(this);
        }

        public override void Execute() {
            _timer -= Time.deltaTime;
        }

        public override void Exit() {
            Debug.Log("Effect Exit: " + this);
            
        }
    }
}
