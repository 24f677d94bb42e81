using System.Reflection;
using GALMEZA.Reusable;
using GALMEZA.Reusable.Scriptable;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Section K: the object pool, ranged values, audio events, particle clean-up, the free-space check and the free camera.</summary>
    public class MiscTests : GameTest
    {
        class CoroutineHost : MonoBehaviour { }

        public override void Dispose()
        {
            Input.ResetInput();
            base.Dispose();
        }

        [Fact]
        public void PoolReusesDespawnedObjectsAndDespawnsLater()
        {
            var pool = new GameObject("SmartPool").AddComponent<SmartPool>();
            var prefab = new GameObject("Sack");

            var sack = pool.Spawn(prefab, new Vector3(1, 2, 3));
            Assert.Equal(("Sack", new Vector3(1, 2, 3), true), (sack.name, sack.transform.position, pool.IsSpawned(sack)));
            pool.Despawn(sack);
            Assert.False(sack.activeSelf);
            Assert.Same(sack, pool.Spawn(prefab));
            Assert.True(sack.activeSelf);
            Assert.NotSame(sack, pool.Spawn(prefab));

            pool.Despawn(sack, 1f);
            Engine.RunFor(0.9f);
            Assert.True(sack.activeSelf);
            Engine.RunFor(0.2f);
            Assert.False(sack.activeSelf);
        }

        [Fact]
        public void RangedValueClampsAndReportsItsEnds()
        {
            var value = new RangedFloatValue(0, 100, 50);
            int max = 0, min = 0;
            float changed = -1;
            value.OnBecomeMax += () => max++;
            value.OnBecomeMin += () => min++;
            value.OnValueChange += v => changed = v;

            value.CurrentValue += 80;
            Assert.Equal((100f, 1, 100f), (value.CurrentValue, max, changed));
            value.CurrentValue = -5;
            Assert.Equal((0f, 1), (value.CurrentValue, min));
            value.Percents = 0.25f;
            Assert.Equal((25f, 1, 1), (value.CurrentValue, max, min));
        }

        [Fact]
        public void AudioEventsPlayARandomClipAndFadeToTheLastTarget()
        {
            var sound = ScriptableObject.CreateInstance<FadingAudioEvent>();
            sound.Clips = new[] { new AudioClip(), new AudioClip() };
            sound.FadeSpeed = 5;
            var source = new GameObject("Ambient").AddComponent<AudioSource>();

            sound.Play(source);
            Assert.Contains(source.clip, sound.Clips);
            Assert.InRange(source.volume, 0.9f, 1f);
            Assert.InRange(source.pitch, 0.9f, 1.1f);
            Assert.True(source.isPlaying);

            var handler = source.gameObject.AddComponent<CoroutineHost>();
            sound.Fade(0f, source, handler);
            Engine.RunFor(0.1f);
            Assert.InRange(source.volume, 0.2f, 0.8f);
            sound.Fade(1f, source, handler);   // replaces the fade still running
            Engine.RunFor(3f);
            Assert.InRange(source.volume, 0.95f, 1f);
        }

        [Fact]
        public void FinishedParticlesAreDestroyedOrDeactivated()
        {
            var hit = new GameObject("Hit");
            var particles = hit.AddComponent<ParticleSystem>();
            particles.Play();
            hit.AddComponent<WFX_AutoDestructShuriken>();
            var smoke = new GameObject("Smoke");
            smoke.AddComponent<ParticleSystem>();
            smoke.AddComponent<WFX_AutoDestructShuriken>().OnlyDeactivate = true;

            Engine.RunFor(1f);
            Assert.True(hit);
            Assert.False(smoke.activeSelf);
            Assert.True(smoke);
            particles.Stop();
            Engine.RunFor(0.6f);
            Assert.False(hit);
        }

        [Fact]
        public void FreeSpaceCheckShowsItsRootOnlyWhileTheBoxIsEmpty()
        {
            var check = new GameObject("Place").AddComponent<CheckCollider>();
            var root = new GameObject("Marker");
            foreach (var (field, value) in new (string, object)[] { ("_root", root), ("_bounds", new Vector3(2, 2, 2)) })
                typeof(CheckCollider).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(check, value);
            var rock = new GameObject("Rock") { layer = 31 };
            rock.transform.position = new Vector3(1, 1, 1);
            rock.AddComponent<BoxCollider>();

            Engine.RunFor(1.1f);
            Assert.False(root.activeSelf);
            rock.transform.position = new Vector3(10, 0, 0);
            Engine.RunFor(1.1f);
            Assert.True(root.activeSelf);
        }

        [Fact]
        public void FreeCameraMovesWithAxesAndTurnsWhileRightMouseHeld()
        {
            var camera = new GameObject("Camera").AddComponent<FirstPersonCameraMove>().transform;
            Input.SetAxis("Vertical", 1);
            Input.SetAxis("Mouse X", 10);
            Engine.RunFor(0.1f);
            Assert.Equal((0f, 0f), (camera.position.x, camera.eulerAngles.y));
            Assert.True(camera.position.z >= 1);

            Input.SetAxis("Vertical", 0);
            Input.SetMouseButton(1, true);
            var at = camera.position;
            Engine.RunFor(0.1f);
            Assert.Equal(at, camera.position);
            Assert.InRange(camera.eulerAngles.y, 10f, 80f);
        }
    }
}
