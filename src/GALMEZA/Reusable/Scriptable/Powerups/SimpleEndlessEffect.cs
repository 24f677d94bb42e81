/*
 * Effect that registers with the shared controller when applied and reports itself as never
 * complete, so it runs until removed. Subclasses override Execute, Exit and IsComplete.
 */
using UnityEngine;

namespace GALMEZA.Reusable.Scriptable.Powerups {
    public abstract class SimpleEndlessEffect : PowerupEffect,IContiniousEffects {
        public virtual bool IsComplete {
            get { return false; }
        }

        public float ExecutionTime { get; private set; }

        public override void ApplyTo(GameObject go) {
            ContiniousEffectsController.Instance.AddEffect(this);
        }

        public virtual void Execute() {
        }

        public virtual void Exit() {
            Debug.Log("Effect Exit: "+this);
        }

    }
}
