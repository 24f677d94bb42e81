/*
 * Base asset for a sound that plays on an AudioSource the caller supplies.
 */
using UnityEngine;

namespace GALMEZA.Reusable.Scriptable {
    public abstract class AudioEvent : ScriptableObject {
        public abstract void Play(AudioSource source);
    }
}
