/*
 * Plays one clip chosen at random, with volume and pitch drawn from set ranges, and does nothing
 * if there are no clips.
 */
using UnityEngine;

namespace GALMEZA.Reusable.Scriptable {
    [CreateAssetMenu(menuName = "Audio Events/Simple")]
    public class SimpleAudioEvent : AudioEvent {
        public AudioClip[] Clips;

        [MinMaxRange(0, 1)]
        public RangedFloat Volume = new RangedFloat(0.9f, 1f);

        [MinMaxRange(0, 2)]
        public RangedFloat Pitch = new RangedFloat(0.9f, 1.1f);

        public override void Play(AudioSource source) {
            if (Clips.Length == 0) return;
            // The int overload of Random.Range excludes its upper bound, so any index from 0 to
            // Length-1 can be picked.
            source.clip = Clips[Random.Range(0, Clips.Length)];
            source.volume = Volume.GetRandomValue();
            source.pitch = Pitch.GetRandomValue();
            source.Play();
        }
        
    }
}
