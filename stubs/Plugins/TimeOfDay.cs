// Library stand-in: Time of Day (TOD_Sky keeps its hour and fog mode; nothing is rendered). Compiled by Game.csproj, not Plugins: Fog.Mode is the game's TOD_FogType (src/Enums.cs).
using System;
using UnityEngine;

public class TOD_Sky : MonoBehaviour
{
    /// <summary>The sky enabled last.</summary>
    public static TOD_Sky Instance { get; private set; }

    public TOD_CycleParameters Cycle = new TOD_CycleParameters();
    public TOD_FogParameters Fog = new TOD_FogParameters();

    void OnEnable() { Instance = this; }
    void OnDisable() { if (Instance == this) Instance = null; }
}

[Serializable]
public class TOD_CycleParameters
{
    [TOD_Range(0, 24)] public float Hour = 12;
}

[Serializable]
public class TOD_FogParameters
{
    public TOD_FogType Mode = TOD_FogType.Color;
}

public class TOD_RangeAttribute : PropertyAttribute
{
    public float min, max;
    public TOD_RangeAttribute(float min, float max) { this.min = min; this.max = max; }
}

public class TOD_MinAttribute : PropertyAttribute
{
    public float min;
    public TOD_MinAttribute(float min) { this.min = min; }
}
