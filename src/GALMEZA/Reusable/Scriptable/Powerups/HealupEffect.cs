/*
 * Adds HealValue once to the health of a target that has IHealth, and ignores any other target.
 */
using UnityEngine;

namespace GALMEZA.Reusable.Scriptable.Powerups {
    public class HealupEffect : PowerupEffect {
        public float HealValue;
        
        public override void ApplyTo(GameObject go) {
            var health = go.GetComponent<GALMEZA.Interfaces.Survival.IHealth>();
            if(health != null) health.Health.CurrentValue += HealValue;
        } 

        
    }
}
