using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Game.Tests
{
    /// <summary>I: weather, rain, water tiles, ambient zones; F: the nav follower.</summary>
    public class WorldTests : GameTest
    {
        static void Set(object o, string field, object value) =>
            o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);

        static GameObject Template(string name) { var go = new GameObject(name); go.SetActive(false); return go; }

        [Fact]
        public void WeatherRollsAndEffectsFadeToIt()
        {
            new GameObject("~ShaderProperties").AddComponent<ShaderProperties>();
            Engine.Frame();   // ShaderProperties.Start takes the property ids
            var sky = new GameObject("Weather");
            var rain = new GameObject("Rain").AddComponent<RainParticles>();
            var clouds = sky.AddComponent<SimpleClouds>();
            clouds.Parameters = new SimpleClouds.CloudParameters();
            Set(clouds, "m_CloudsGradient", new UnityEngine.Gradient());
            var weather = sky.AddComponent<SimpleWeather>();
            weather.WeaterEffects = new AbstractWeatherEffect[] { rain, clouds };
            weather.PercentsPair = new[] { new SimpleWeather.WeatherPercents(SimpleWeather.WeatherType.Clear, 0), new SimpleWeather.WeatherPercents(SimpleWeather.WeatherType.HeavyRain, 1) };
            weather.RandomizeSeconds = 1; weather.CurrentSeconds = 0;
            Engine.Frame();   // RainParticles.Start finds its particle system

            for (int i = 0; i < 90; i++)   // as the day cycle drives its weather components
            {
                weather.UpdateComponent(0.5f);
                weather.UpdateShaderProperties();
                Engine.Frame();
            }

            Assert.Equal(SimpleWeather.WeatherType.HeavyRain, rain.WeatherType);
            Assert.Equal(50f, rain.GetComponent<ParticleSystem>().emission.rateOverTimeMultiplier);
            Assert.InRange(clouds.Parameters.Density, 1.2f, 1.9f);   // fading from 1 toward 2
            Assert.Equal(clouds.Parameters.Density, Shader.GetGlobalFloat("TOD_CloudDensity"));

            weather.PercentsPair = new SimpleWeather.WeatherPercents[0];
            Assert.Equal(SimpleWeather.WeatherType.Clear, weather.RandomizeWeather());
        }

        [Fact]
        public void SunTurnsAndColoursWithTheDay()
        {
            new GameObject("~ShaderProperties").AddComponent<ShaderProperties>();
            Engine.Frame();
            var sun = new GameObject("Sky").AddComponent<SimpleSun>();
            sun.SunTransform = new GameObject("Sun").transform;
            sun.m_SunPhaseX = new AnimationCurve(new Keyframe(0, -90), new Keyframe(0.5f, 90), new Keyframe(1, 270));
            sun.m_SunPhaseY = new AnimationCurve(new Keyframe(0, 0));
            var light = new UnityEngine.Gradient();
            light.SetKeys(new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) }, new[] { new GradientAlphaKey(1, 0) });
            Set(sun, "_lightGradient", light);

            sun.UpdateComponent(0.5f);   // noon: the sun points straight down
            sun.UpdateShaderProperties();

            Assert.True(Vector3.Distance(Vector3.up, Shader.GetGlobalVector("_LightVector")) < 1e-4f);
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), Shader.GetGlobalColor("_LightColor"));
        }

        [Fact]
        public void RainFollowsTheCamera()
        {
            var cam = new GameObject("Camera").AddComponent<Camera>();
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(10, 5, 0);
            cam.transform.rotation = Quaternion.Euler(30, 90, 0);   // facing +x, looking down
            var rain = new GameObject("Rain").AddComponent<MoveRain>();
            rain.LocalOffset = new Vector3(0, 0, 2);
            rain.WorldOffset = new Vector3(0, 10, 0);

            Engine.Frame(3);

            Assert.True(Vector3.Distance(new Vector3(10 + Mathf.Sqrt(3), 14, 0), rain.transform.position) < 1e-3f, rain.transform.position.ToString());
            Assert.True(Vector3.Distance(Vector3.right, rain.transform.forward) < 1e-3f);
        }

        [Fact]
        public void WaterTilesFollowThePlayerFromThePool()
        {
            new GameObject("~SmartPool").AddComponent<SmartPool>();
            var player = new GameObject("Player");
            player.transform.position = new Vector3(240, 0, 40);
            var sea = new GameObject("Sea");
            sea.SetActive(false);
            var water = sea.AddComponent<WaterManager>();
            water.FollowTransform = player.transform;
            water.WaterPrefab = Template("WaterTile");
            water.GroundPrefab = Template("GroundTile");
            water.spawnGroundOffset = new Vector3(0, -5, 0);
            sea.SetActive(true);
            Vector3[] Tiles(string name) => sea.GetComponentsInChildren<Transform>().Where(t => t.name == name).Select(t => t.position).OrderBy(p => p.x).ThenBy(p => p.z).ToArray();

            Engine.Frame(2);
            Assert.Equal(new[] { new Vector3(100, 0, -100), new Vector3(100, 0, 0), new Vector3(200, 0, -100), new Vector3(200, 0, 0) }, Tiles("WaterTile"));
            Assert.Equal(Tiles("WaterTile").Select(p => p + water.spawnGroundOffset), Tiles("GroundTile"));

            player.transform.position = new Vector3(460, 0, 40);
            Engine.Frame();
            Assert.Equal(new[] { new Vector3(400, 0, -100), new Vector3(400, 0, 0), new Vector3(500, 0, -100), new Vector3(500, 0, 0) }, Tiles("WaterTile"));
            Assert.Equal(4, Tiles("GroundTile").Length);
        }

        [Fact]
        public void AmbientZoneIsTheSmallestAroundThePoint()
        {
            new GameObject("SoundZoneManager").AddComponent<SoundZoneManager>();
            SoundZone Zone(AmbientSoundState state, Vector3 at, Vector3 size)
            {
                var go = new GameObject(state.ToString());
                go.transform.position = at;
                go.transform.localScale = size;
                var zone = go.AddComponent<SoundZone>();
                zone.state = state;
                zone.InitializeBounds();   // baked in the editor
                return zone;
            }
            var island = Zone(AmbientSoundState.Jungle, Vector3.zero, new Vector3(200, 50, 200));
            var beach = Zone(AmbientSoundState.Beach, new Vector3(90, 0, 0), new Vector3(20, 50, 200));

            Assert.Same(beach, SoundZoneManager.Instance.GetZone(new Vector3(95, 0, 10)));
            Assert.Same(island, SoundZoneManager.Instance.GetZone(new Vector3(0, 0, 10)));
            Assert.Null(SoundZoneManager.Instance.GetZone(new Vector3(500, 0, 0)));
        }

        [Fact]
        public void NavFollowerWalksAfterItsTarget()
        {
            var player = new GameObject("Player");
            player.transform.position = new Vector3(6, 0, 8);
            var pet = new GameObject("Pet");
            pet.SetActive(false);
            var agent = pet.AddComponent<NavMeshAgent>();
            var follower = pet.AddComponent<SimpleNavMeshController>();
            Set(follower, "_targeTranform", player.transform);
            Set(follower, "_agent", agent);
            pet.SetActive(true);

            Engine.RunFor(1f);
            Assert.Equal(player.transform.position, agent.destination);
            Assert.InRange(pet.transform.position.magnitude, 3f, 4f);   // 3.5 units a second toward the player
            player.transform.position = new Vector3(-6, 0, 8);
            Engine.Frame();
            Assert.Equal(player.transform.position, agent.destination);
        }
    }
}
