// Engine stand-in: cameras (pinhole projection on Screen's size), renderers, materials, shader globals, textures, particles, gradients, screen and device facts; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, orthographicSize = 5f;
        public bool orthographic;

        /// <summary>The first enabled camera tagged MainCamera, else the first enabled one.</summary>
        public static Camera main
        {
            get
            {
                // Unity gives null when no enabled camera is tagged MainCamera, but this stub
                // falls back to any enabled camera.
                var all = Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }
        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        // half the view's height and width at distance 1 (perspective) or in units (orthographic)
        Vector2 Half() { float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); return new Vector2(h * aspect, h); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 h = Half();
            float s = orthographic ? 1f : l.z;
            return new Vector3(l.x / (s * h.x) * 0.5f + 0.5f, l.y / (s * h.y) * 0.5f + 0.5f, l.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 h = Half();
            float s = orthographic ? 1f : position.z;
            var l = new Vector3((position.x * 2f - 1f) * h.x * s, (position.y * 2f - 1f) * h.y * s, position.z);
            return transform.position + transform.rotation * l;
        }
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 o = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(o, orthographic ? transform.forward : ViewportToWorldPoint(new Vector3(position.x, position.y, 1f)) - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0f));
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }

    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        bool m_instanced;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => m_materials.Length > 0 ? m_materials[0] : null; set { m_materials = new[] { value }; m_instanced = false; } }
        public Material[] sharedMaterials { get => (Material[])m_materials.Clone(); set { m_materials = (Material[])value.Clone(); m_instanced = false; } }
        /// <summary>This renderer's own copies of its materials, made on first use (a blank one when it has none).</summary>
        public Material material { get => materials[0]; set => sharedMaterial = value; }
        public Material[] materials
        {
            get
            {
                if (!m_instanced)
                {
                    m_materials = m_materials.Length == 0 ? new[] { new Material((Shader)null) } : m_materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    m_instanced = true;
                }
                return (Material[])m_materials.Clone();
            }
            set => sharedMaterials = value;
        }
    }
    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[0];
        public int positionCount { get => m_positions.Length; set => Array.Resize(ref m_positions, Mathf.Max(0, value)); }
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, m_positions, Mathf.Min(positions.Length, m_positions.Length));
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        static readonly Dictionary<int, object> s_globals = new Dictionary<int, object>();
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// An unknown name gives a new empty shader here, cached under that name, so this never
        /// returns null; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { if (!s_shaders.TryGetValue(name, out var s)) s_shaders[name] = s = new Shader { name = name }; return s; }
        public static int PropertyToID(string name) { if (!s_ids.TryGetValue(name, out int id)) s_ids[name] = id = s_ids.Count + 1; return id; }
        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        public static void SetGlobalFloat(string name, float value) => s_globals[PropertyToID(name)] = value;
        public static void SetGlobalFloat(int nameID, float value) => s_globals[nameID] = value;
        public static void SetGlobalColor(string name, Color value) => s_globals[PropertyToID(name)] = value;
        public static void SetGlobalColor(int nameID, Color value) => s_globals[nameID] = value;
        public static void SetGlobalVector(string name, Vector4 value) => s_globals[PropertyToID(name)] = value;
        public static void SetGlobalVector(int nameID, Vector4 value) => s_globals[nameID] = value;
        public static float GetGlobalFloat(string name) => s_globals.TryGetValue(PropertyToID(name), out var v) && v is float f ? f : 0f;
        public static Color GetGlobalColor(string name) => s_globals.TryGetValue(PropertyToID(name), out var v) && v is Color c ? c : default;
        public static Vector4 GetGlobalVector(string name) => s_globals.TryGetValue(PropertyToID(name), out var v) && v is Vector4 c ? c : default;
    }

    public class Material : Object
    {
        [NonSerialized] Dictionary<string, object> m_values = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Default-Material"; }
        public Material(Material source) { if (source == null) return; shader = source.shader; name = source.name; m_values = new Dictionary<string, object>(source.Values); }
        Dictionary<string, object> Values => m_values ??= new Dictionary<string, object>();

        T Get<T>(string name, T fallback) => Values.TryGetValue(name, out var v) && v is T t ? t : fallback;
        public void SetFloat(string name, float value) => Values[name] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetColor(string name, Color value) => Values[name] = value;
        public Color GetColor(string name) => Get(name, Color.white);
        public void SetVector(string name, Vector4 value) => Values[name] = value;
        public Vector4 GetVector(string name) => Get(name, default(Vector4));
        public void SetTexture(string name, Texture value) => Values[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Vector2 mainTextureScale { get => Get("_MainTex_Scale", Vector2.one); set => Values["_MainTex_Scale"] = value; }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogDensity { get; set; } = 0.01f;
        public static Color fogColor { get; set; } = Color.gray;
    }

    public class Light : Behaviour { }

    public class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set { m_vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_vertices[0], Vector3.zero);
            foreach (var v in m_vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Unity's mesh getter gives this filter its own copy of the shared mesh on first use. Here
        /// both properties hold the same reference, so edits made through mesh also change
        /// sharedMesh.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
    }

    public class ParticleSystem : Component
    {
        float m_rateMultiplier = 1f;
        bool m_emission = true;
        Color m_startColor = Color.white;
        public bool isPlaying { get; private set; }
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) p.isPlaying = true; }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) p.isPlaying = false; }
        /// <summary>No particle is simulated: a system counts as alive while it plays.</summary>
        public bool IsAlive(bool withChildren = true) => Systems(withChildren).Any(p => p.isPlaying);
        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        // Unity's modules are handles: writing through a copy changes the system.
        public struct EmissionModule
        {
            readonly ParticleSystem m_ps;
            internal EmissionModule(ParticleSystem ps) { m_ps = ps; }
            public bool enabled { get => m_ps.m_emission; set => m_ps.m_emission = value; }
            public float rateOverTimeMultiplier { get => m_ps.m_rateMultiplier; set => m_ps.m_rateMultiplier = value; }
        }
        public struct MainModule
        {
            readonly ParticleSystem m_ps;
            internal MainModule(ParticleSystem ps) { m_ps = ps; }
            public MinMaxGradient startColor { get => m_ps.m_startColor; set => m_ps.m_startColor = value.color; }
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    [Serializable]
    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    [Serializable]
    public struct GradientAlphaKey { public float alpha, time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientColorKey[] colorKeys { get => (GradientColorKey[])m_colorKeys.Clone(); set => m_colorKeys = value.OrderBy(k => k.time).ToArray(); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])m_alphaKeys.Clone(); set => m_alphaKeys = value.OrderBy(k => k.time).ToArray(); }
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

        /// <summary>Linear blend between the keys around time; the end keys hold beyond them.</summary>
        public Color Evaluate(float time)
        {
            Color c = Blend(m_colorKeys, k => k.time, k => k.color, time, Color.white, Color.Lerp);
            c.a = Blend(m_alphaKeys, k => k.time, k => k.alpha, time, 1f, Mathf.Lerp);
            return c;
        }
        static V Blend<K, V>(K[] keys, Func<K, float> at, Func<K, V> val, float t, V none, Func<V, V, float, V> lerp)
        {
            if (keys.Length == 0) return none;
            if (t <= at(keys[0])) return val(keys[0]);
            for (int i = 1; i < keys.Length; i++)
                if (t <= at(keys[i])) { float span = at(keys[i]) - at(keys[i - 1]); return lerp(val(keys[i - 1]), val(keys[i]), span > 0f ? (t - at(keys[i - 1])) / span : 1f); }
            return val(keys[keys.Length - 1]);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
    }

    public static class QualitySettings
    {
        static int s_level;
        public static void SetQualityLevel(int index) => s_level = index;
        public static int GetQualityLevel() => s_level;
    }

    public static class SystemInfo
    {
        /// <summary>Megabytes of memory this process can use.</summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string deviceModel => Environment.OSVersion.Platform + " " + Environment.OSVersion.Version;
        public static string deviceName => Environment.MachineName;
    }
}
