/*
 * Multiplies a target's speed while the effect runs and restores the saved speed on Exit; for
 * example, 5 with SpeedFactor 2 becomes 10, then 5. While a target is held, reapplying skips the
 * multiply but still restarts the timer.
 */
using UnityEngine;

namespace GALMEZA.Reusable.Scriptable.Powerups {
    public class SpeedupContiniousEffect : SimpleContiniousEffect {
        public float SpeedFactor;

        private GALMEZA.Interfaces.Survival.ISpeed _target;
        private float _speedBefore;

        public override void ApplyTo(GameObject go) {
            var speed = go.GetComponent<GALMEZA.Interfaces.Survival.ISpeed>();
            if(speed!=null && _target == null) { _target = speed; _speedBefore = speed.Speed.CurrentValue; speed.Speed.CurrentValue*=SpeedFactor; }
            base.ApplyTo(go);
        }

        public override void Exit() {
            if (_target != null) _target.Speed.CurrentValue = _speedBefore;
            _target = null;
            base.Exit();
        }
    }
}
