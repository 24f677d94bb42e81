/*
 * Persistent singleton that caches integer shader property IDs for the cloud, sky and light
 * globals, and provides a helper that builds a quad mesh. Initialize fills the IDs on Start or
 * from the context menu. SimpleClouds and SimpleSun read the IDs through Instance when they push
 * globals, so every ID holds 0 until Initialize has run.
 */
using UnityEngine;

public class ShaderProperties : AutoSingletonMonoBehaviour<ShaderProperties>
{
    public Mesh Quad;
    /// <summary>
    /// IDs from Shader.PropertyToID let the Shader.SetGlobal calls skip looking up property names
    /// as strings.
    /// </summary>
    internal int ID_SunCloudColor;
    internal int ID_MoonCloudColor;
    internal int ID_CloudColor;
    internal int ID_CloudDensity;
    internal int ID_CloudSharpness;
    internal int ID_CloudShadow;
    internal int ID_CloudScale;
    internal int ID_CloudUV;
    internal int ID_SkyColor;
    internal int ID_PG_LightColor;

    /// <summary>
    /// Always reports true; values assigned to it are ignored.
    /// </summary>
    public override bool DontDestroy { get { return true; } set { } }

    public void Start()
    {
        Initialize();
    }

    [ContextMenu("Init")]
    public void Initialize()
    {
        Debug.Log("[Shader Properties] Initialize");
        ID_SunCloudColor = Shader.PropertyToID("TOD_SunCloudColor");
        ID_MoonCloudColor = Shader.PropertyToID("TOD_MoonCloudColor");
        ID_CloudColor = Shader.PropertyToID("TOD_CloudColor");
        ID_CloudDensity = Shader.PropertyToID("TOD_CloudDensity");
        ID_CloudSharpness = Shader.PropertyToID("TOD_CloudSharpness");
        ID_CloudShadow = Shader.PropertyToID("TOD_CloudShadow");
        ID_CloudScale = Shader.PropertyToID("TOD_CloudScale");
        ID_CloudUV = Shader.PropertyToID("TOD_CloudUV");
        ID_SkyColor = Shader.PropertyToID("PG_SkyColor");
        ID_PG_LightColor = Shader.PropertyToID("_LightColor");
    }

    /// <summary>
    /// Builds a 2 by 2 quad centered on the origin in the XY plane, facing +Z with tangent +X. It
    /// maps minUV to the (-1, -1) corner and maxUV to (1, 1), and its two triangles share the
    /// diagonal from vertex 0 to vertex 2.
    /// </summary>
    public static Mesh CreateQuad(Vector2 minUV, Vector2 maxUV)
    {
        return new Mesh
        {
            name = "Quad " + minUV + " " + maxUV,
            vertices = new Vector3[]
            {
                new Vector3(-1f, -1f, 0f),
                new Vector3(-1f, 1f, 0f),
                new Vector3(1f, 1f, 0f),
                new Vector3(1f, -1f, 0f),
            },
            uv = new Vector2[]
            {
                new Vector2(minUV.x, minUV.y),
                new Vector2(minUV.x, maxUV.y),
                new Vector2(maxUV.x, maxUV.y),
                new Vector2(maxUV.x, minUV.y),
            },
            triangles = new int[]
            {
                0, 3, 2,
                0, 2, 1,
            },
            normals = new Vector3[]
            {
                new Vector3(0f, 0f, 1f),
                new Vector3(0f, 0f, 1f),
                new Vector3(0f, 0f, 1f),
                new Vector3(0f, 0f, 1f),
            },
            tangents = new Vector4[]
            {
                new Vector4(1f, 0f, 0f, 1f),
                new Vector4(1f, 0f, 0f, 1f),
                new Vector4(1f, 0f, 0f, 1f),
                new Vector4(1f, 0f, 0f, 1f),
            }
        };
    }
}
