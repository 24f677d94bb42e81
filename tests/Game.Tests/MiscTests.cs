using System.Reflection;
using GALMEZA.Reusable;
using GALMEZA.Reusable.Scriptable;
using GALMEZA.Reusable.Scriptable.Powerups;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Section K: the object pool, power-ups, ranged values, audio events, particle clean-up, the free-space check and the free camera.</summary>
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
        public void PowerupsHealAndSpeedUpUntilTheirTimeEnds()
        {
            var tree = new GameObject("Tree").AddComponent<EnvironmentObject>();
            tree.Health.CurrentValue = 40;
            var heal = ScriptableObject.CreateInstance<HealupEffect>();
            heal.HealValue = 25;
            heal.ApplyTo(tree.gameObject);
            Assert.Equal(65f, tree.Health.CurrentValue);

            var runner = new GameObject("Player").AddComponent<GALMEZA.Game.Person.PersonController>();
            var speedup = ScriptableObject.CreateInstance<SpeedupContiniousEffect>();
            speedup.SpeedFactor = 2;
            typeof(SimpleContiniousEffect).GetField("_executionTime", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(speedup, 1f);
            int completed = 0;
            ContiniousEffectsController.Instance.OnCompleteEffect += e => completed++;
            speedup.ApplyTo(runner.gameObject);
            Engine.RunFor(0.5f);
            speedup.ApplyTo(runner.gameObject);   // taken again while it runs: its time starts over
            runner.Move(new Vector2(0, 1), GALMEZA.Game.Person.PersonInput.PersonMoveState.None);
            Assert.Equal(2 * 3 * Time.deltaTime, runner.transform.position.z, 4);   // twice the walk speed
            Engine.RunFor(0.6f);
            Assert.Equal((2f, 0), (runner.Speed.CurrentValue, completed));
            Engine.RunFor(0.5f);
            Assert.Equal((1f, 1), (runner.Speed.CurrentValue, completed));
            Assert.Empty(ContiniousEffectsController.Instance.GetEffects(speedup.GetInstanceID()));
        }

        [Fact]
        public void SingletonsCreateOneInstanceAndDropDuplicates()
        {
            var pool = SmartPool.Instance;   // auto-created on first use
            Assert.Equal("~SmartPool", pool.name);
            var second = new GameObject("Second").AddComponent<SmartPool>();
            Engine.Frame();
            Assert.False(second);
            Assert.Same(pool, SmartPool.Instance);
            Object.Destroy(pool.gameObject);   // as a scene change does
            Engine.Frame();
            Assert.True(SmartPool.Instance);
            Assert.NotSame(pool, SmartPool.Instance);

            Assert.Null(GALMEZA.Game.GlobalMap.MapGameEvents.Instance);   // found, never created
            var events = new GameObject("Events").AddComponent<GALMEZA.Game.GlobalMap.MapGameEvents>();
            new GameObject("Copy").AddComponent<GALMEZA.Game.GlobalMap.MapGameEvents>();
            Engine.Frame();
            Assert.True(GALMEZA.Game.GlobalMap.MapGameEvents.HasInstance);
            Assert.Same(events, GALMEZA.Game.GlobalMap.MapGameEvents.Instance);

            var panel = GALMEZA.Patterns.Singleton<QuestionPanel>.Instance;
            Assert.Equal("QuestionPanel", panel.name);
            Assert.Same(panel, QuestionPanel.Instance);

            Object.Destroy(Kept.Instance.gameObject);   // as a scene change does: the next use makes another
            Engine.Frame();
            Assert.True(Kept.Instance);
        }

        class Kept : GALMEZA.Patterns.Portable<Kept> { }

        public class Box { public string Name; public int Size; }

        [Fact]
        public void BaseReadsXmlAndVectors()
        {
            var path = System.IO.Path.Combine(DataPath, "box.xml");
            GALMEZA.Patterns.Base.XmlSerial.WriteXml(path, new Box { Name = "Chest", Size = 3 });
            Assert.Equal(("Chest", 3), (GALMEZA.Patterns.Base.XmlSerial.ReadXml<Box>(path).Name, GALMEZA.Patterns.Base.XmlSerial.ReadXml<Box>(path).Size));
            Assert.Null(GALMEZA.Patterns.Base.XmlSerial.ReadXml<Box>(path + ".missing"));
            var xml = GALMEZA.Patterns.Base.XmlSerial.GetXML(new Box { Name = "Sack", Size = 1 });
            Assert.Equal("Sack", GALMEZA.Patterns.Base.XmlSerial.GetObjectFromXML<Box>(xml).Name);
            Assert.Null(GALMEZA.Patterns.Base.XmlSerial.GetObjectFromXML<Box>(""));
            Assert.Null(GALMEZA.Patterns.Base.XmlSerial.GetObjectFromXML<Box>("<Box>").Name);   // broken: an empty object

            Assert.Equal(new Vector3(1, 2.5f, -3), GALMEZA.Patterns.Base.ToVector("(1, 2.5, -3)"));
            Assert.Equal(new Vector3(4, 5, 6), GALMEZA.Patterns.Base.ToVector("4,5,6"));
            Assert.Equal(Vector3.one, GALMEZA.Patterns.Base.ToVector("", Vector3.one));
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");   // a device whose decimal mark is a comma
            try { Assert.Equal(new Vector3(1, 2.5f, -3), GALMEZA.Patterns.Base.ToVector("(1, 2.5, -3)")); }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
            Assert.Equal(new Vector3(1.5f, 0, -1), GALMEZA.Patterns.Base.Round(new Vector3(1.3f, 0.2f, -1.1f), 0.5f));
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
