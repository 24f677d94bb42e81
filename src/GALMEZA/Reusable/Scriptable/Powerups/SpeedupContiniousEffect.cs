using UnityEngine;

namespace GALMEZA.Reusable.Scriptable.Powerups {
    public class SpeedupContiniousEffect : SimpleContiniousEffect {
        public float SpeedFactor;

        public override void ApplyTo(GameObject go) {
            var speed = go.GetComponent<GALMEZA.Interfaces.Survival.ISpeed>();
            if(speed!=null) speed.Speed.CurrentValue*=SpeedFactor;
        }
    }
}
