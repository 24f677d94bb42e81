/*
 * Moves cloud density, sharpness and brightness toward per-weather targets, tints the clouds from
 * a gradient over the day, and writes the results as global shader values. UpdateComponent only
 * changes fields. Nothing reaches the shaders until UpdateShaderProperties runs, which OnValidate
 * also calls when inspector values change. Shader IDs come from the ShaderProperties singleton,
 * and the push is skipped while that instance is missing.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class SimpleClouds : AbstractWeatherEffect
{
    /// <summary>
    /// Serialized cloud settings that are edited in the inspector and rewritten at runtime by
    /// UpdateComponent.
    /// </summary>
    [Serializable]
    public class CloudParameters
    {
        [TOD_Range(0, 5), Tooltip("Density of the clouds.")]
        public float Density = 1f;

        [TOD_Min(0), Tooltip("Sharpness of the clouds.")]
        public float Sharpness = 3f;

        [TOD_Min(0), Tooltip("Brightness of the clouds.")]
        public float Brightness = 1f;

        [Tooltip("Scale of the first cloud layer.")]
        public Vector2 Scale1 = new Vector2(3f, 3f);

        [Tooltip("Scale of the second cloud layer.")]
        public Vector2 Scale2 = new Vector2(7f, 7f);
    }

    [SerializeField] private Gradient m_CloudsGradient;
    [SerializeField] private Color m_CloudsColor = Color.gray;
    public CloudParameters Parameters;

    private void OnValidate()
    {
        Debug.Log("OnValidate");
        UpdateShaderProperties();
    }

    public override void UpdateComponent(float dayProgress)
    {
        // Gradient.Evaluate reads dayProgress on a 0 to 1 scale, so the color follows the time of
        // day whatever the weather.
        m_CloudsColor = m_CloudsGradient.Evaluate(dayProgress);
        switch (WeatherType)
        {
            case SimpleWeather.WeatherType.Clear:
                // Each case moves toward its targets by deltaTime / FadeTime per frame, as
                // density, sharpness, brightness: Clear aims at 1, 5, 1; Cloudy at 2, 2, 0.75;
                // LightRain at 1, 0.75, 0.2; HeavyRain at 2, 0.35, 0.2.
                Parameters.Density = Mathf.Lerp(Parameters.Density, 1, (Time.deltaTime / FadeTime));
                Parameters.Sharpness = Mathf.Lerp(Parameters.Sharpness, 5, (Time.deltaTime / FadeTime));
                Parameters.Brightness = Mathf.Lerp(Parameters.Brightness, 1, (Time.deltaTime / FadeTime));
                break;
            case SimpleWeather.WeatherType.Cloudy:
                Parameters.Sharpness = Mathf.Lerp(Parameters.Sharpness, 2, (Time.deltaTime / FadeTime));
                Parameters.Density = Mathf.Lerp(Parameters.Density, 2, (Time.deltaTime / FadeTime));
                Parameters.Brightness = Mathf.Lerp(Parameters.Brightness, 0.75f, (Time.deltaTime / FadeTime));
                break;
            case SimpleWeather.WeatherType.LightRain:
                Parameters.Sharpness = Mathf.Lerp(Parameters.Sharpness, 0.75f, (Time.deltaTime / FadeTime));
                Parameters.Density = Mathf.Lerp(Parameters.Density, 1, (Time.deltaTime / FadeTime));
                Parameters.Brightness = Mathf.Lerp(Parameters.Brightness, 0.2f, (Time.deltaTime / FadeTime));
                break;
            case SimpleWeather.WeatherType.HeavyRain:
                Parameters.Sharpness = Mathf.Lerp(Parameters.Sharpness, 0.35f, (Time.deltaTime / FadeTime));
                Parameters.Brightness = Mathf.Lerp(Parameters.Brightness, 0.2f, (Time.deltaTime / FadeTime));
                Parameters.Density = Mathf.Lerp(Parameters.Density, 2, (Time.deltaTime / FadeTime));
                break;
            case SimpleWeather.WeatherType.Foggy:
                // Foggy leaves all parameters where they are.
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public override void UpdateShaderProperties()
    {
        if (AutoSingletonMonoBehaviour<ShaderProperties>.Instance)
        {
            Shader.SetGlobalFloat(AutoSingletonMonoBehaviour<ShaderProperties>.Instance.ID_CloudDensity,
                Parameters.Density);
            Shader.SetGlobalFloat(AutoSingletonMonoBehaviour<ShaderProperties>.Instance.ID_CloudSharpness,
                Parameters.Sharpness);
            // Brightness scales every channel of the gradient color, alpha included; for example,
            // gray (0.5, 0.5, 0.5, 1) at brightness 0.2 becomes (0.1, 0.1, 0.1, 0.2).
            Shader.SetGlobalColor(AutoSingletonMonoBehaviour<ShaderProperties>.Instance.ID_CloudColor,
                m_CloudsColor * Parameters.Brightness);
            // The moon cloud color receives the same value as the main cloud color.
            Shader.SetGlobalColor(AutoSingletonMonoBehaviour<ShaderProperties>.Instance.ID_MoonCloudColor,
                m_CloudsColor * Parameters.Brightness);
        }
    }
}
