using System;

/// <summary>
/// Row type.
/// </summary>
public enum TOD_ColorRangeType
{
    /// <summary>
    /// Automatically selects LDR or HDR mode for each row depending on the target platform's capabilities.
    /// </summary>
    Auto,

    /// <summary>
    /// Forces 0-1 color range.
    /// </summary>
    HDR,

    /// <summary>
    /// Forces 0-255 color range.
    /// </summary>
    LDR
}

/// <summary>
/// Enables usage of fog.
/// </summary>
public enum TOD_FogType
{
    /// <summary>
    /// No fog.
    /// </summary>
    None,

    /// <summary>
    /// Classic fog.
    /// </summary>
    Color,

    /// <summary>
    /// Directionally influenced fog.
    /// </summary>
    Directional
}

/// <summary>
/// Type of ambient lighting.
/// </summary>
public enum TOD_AmbientType
{
    /// <summary>
    /// Unity default.
    /// </summary>
    None,

    /// <summary>
    /// Single color ambient lighting.
    /// </summary>
    Color,

    /// <summary>
    /// Gradient ambient lighting.
    /// </summary>
    Gradient,

    /// <summary>
    /// Ambient lighting including additional components.
    /// </summary>
    Spherical
}

/// <summary>
/// Type of reflections.
/// </summary>
public enum TOD_ReflectionType
{
    /// <summary>
    /// Unity default.
    /// </summary>
    None,

    /// <summary>
    /// Dynamic cubemap.
    /// </summary>
    Cubemap
}

/// <summary>
/// Clouds mesh quality level.
/// </summary>
public enum TOD_MeshQualityType
{
    /// <summary>
    /// Lowest mesh quality.
    /// </summary>
    Low,

    /// <summary>
    /// Medium mesh quality.
    /// </summary>
    Medium,

    /// <summary>
    /// Highest mesh quality.
    /// </summary>
    High
}
    
/// <summary>
/// Sky shader quality level.
/// </summary>
public enum TOD_SkyQualityType
{
    /// <summary>
    /// Simple per-vertex sky shader. Suitable for
    /// low end and mobile platforms.
    /// </summary>
    PerVertex,

    /// <summary>
    /// Enhanced per-pixel sky shader.
    /// </summary>
    PerPixel
}

/// <summary>
/// Clouds shader quality level.
/// </summary>
public enum TOD_CloudQualityType
{
    /// <summary>
    /// Fastest cloud shader without any additional features.
    /// </summary>
    Fastest,

    /// <summary>
    /// Next fastest cloud shader with density support.
    /// </summary>
    Density,

    /// <summary>
    /// Highest quality cloud shader with bump map support.
    /// </summary>
    Bumped
}

/// <summary>
/// Type of color space.
/// </summary>
public enum TOD_ColorSpaceType
{
    /// <summary>
    /// Uses current player quality settings.
    /// </summary>
    Auto,

    /// <summary>
    /// Linear color space.
    /// </summary>
    Linear,

    /// <summary>
    /// Gamma color space.
    /// </summary>
    Gamma
}

/// <summary>
/// Various standard clouds.
/// </summary>
public enum TOD_CloudType
{
    /// <summary>
    /// Custom clouds.
    /// </summary>
    Custom,

    /// <summary>
    /// No clouds.
    /// </summary>
    None,

    /// <summary>
    /// Few clouds.
    /// </summary>
    Few,

    /// <summary>
    /// Scattered clouds.
    /// </summary>
    Scattered,

    /// <summary>
    /// Broken clouds.
    /// </summary>
    Broken,

    /// <summary>
    /// Overcast clouds.
    /// </summary>
    Overcast
}

/// <summary>
/// Various standard weather types.
/// </summary>
public enum TOD_WeatherType
{
    /// <summary>
    /// No preset selected.
    /// </summary>
    Custom,

    /// <summary>
    /// Clear weather.
    /// </summary>
    Clear,

    /// <summary>
    /// Storm weather.
    /// </summary>
    Storm,

    /// <summary>
    /// Dust weather.
    /// </summary>
    Dust,

    /// <summary>
    /// Fog weather.
    /// </summary>
    Fog,
}

/// <summary>
/// Type of moon position.
/// </summary>
public enum TOD_MoonPositionType
{
    /// <summary>
    /// Opposite to sun, no moon phases.
    /// </summary>
    OppositeToSun,

    /// <summary>
    /// Realistic position/phase based on current moon and date parameters.
    /// </summary>
    Realistic,
}

/// <summary>
/// Type of stars position.
/// </summary>
public enum TOD_StarsPositionType
{
    /// <summary>
    /// Always faces the camera.
    /// </summary>
    Static,

    /// <summary>
    /// Reflects the sky's rotation.
    /// </summary>
    Rotating,
}
