using UnityEngine;

namespace GALMEZA.Reusable.Scriptable.Powerups {
    /// <summary>
    ///     A scriptable object that is responsible for applying a powerup effect to a target.
    /// </summary>
    public abstract class PowerupEffect : ScriptableObject {
        
        /// <summary>
        ///     Applies this effect to the given target.
        /// </summary>
        /// <param name="go">The game object to apply this effect to.</param>
        public abstract void ApplyTo(GameObject go);
    }
}
