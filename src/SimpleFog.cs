/*
 * Sets RenderSettings fog density from the current weather type, easing each frame toward a fixed
 * density for each type. It switches to a fixed underwater density and color when the swimming
 * system reports a change. SetUnderwater is subscribed to Swiming.OnUnderwaterChange only while
 * the component is enabled. While underwater, UpdateComponent does nothing and
 * UpdateShaderProperties sets the underwater color. On surfacing, the density jumps straight to
 * the weather target.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SimpleFog : AbstractWeatherEffect
{

    [Header("Underwater")]
    public bool IsUnderwater;
    public Color UnderwaterColor;

    public Gradient m_UnderwaterGradient;

    public GameObject UnderwaterFogReciver;
    public float UnderwaterDensity = 0.17f;

    public void Start()
    {
        RenderSettings.fog = true;
    }

    void OnEnable()
    {
        Swiming.OnUnderwaterChange += SetUnderwater;
    }

    void OnDisable()
    {
        Swiming.OnUnderwaterChange -= SetUnderwater;
    }

    void SetUnderwater(bool state)
    {
        RenderSettings.fog = true;
        IsUnderwater = state;

        UnderwaterFogReciver.SetActive(state);
        // Time of Day's own fog is turned off underwater and set to color mode above water.
        TOD_Sky.Instance.Fog.Mode = state ? TOD_FogType.None : TOD_FogType.Color;

        if (IsUnderwater)
        {
            RenderSettings.fogDensity = UnderwaterDensity;

        }
        else
        {
            // A progress of 1 makes Lerp return the target, so the density snaps to it with no
            // fade.
            UpdateFog(1f);
        }
    }

    public override void UpdateComponent(float dayProgress)
    {
        if (IsUnderwater)
        {
            return;
        }

        // Each frame the density closes a share of the remaining gap equal to delta over FadeTime,
        // so it approaches the target gradually instead of arriving in exactly FadeTime seconds.
        // With FadeTime 5 at 50 fps, that share is 0.004 per frame.
        UpdateFog(Time.deltaTime/FadeTime);

    }


    void UpdateFog(float progress)
    {
        switch (WeatherType)
        {
            case SimpleWeather.WeatherType.Clear:
                {
                    RenderSettings.fogDensity = Mathf.Lerp(RenderSettings.fogDensity, 0.005f, progress);
                    break;
                }
            case SimpleWeather.WeatherType.Cloudy:
                {
                    RenderSettings.fogDensity = Mathf.Lerp(RenderSettings.fogDensity, 0.01f, progress);
                    break;
                }
            case SimpleWeather.WeatherType.LightRain:
                {
                    RenderSettings.fogDensity = Mathf.Lerp(RenderSettings.fogDensity, 0.02f, progress);
                    break;
                }
            case SimpleWeather.WeatherType.HeavyRain:
                {
                    RenderSettings.fogDensity = Mathf.Lerp(RenderSettings.fogDensity, 0.03f, progress);
                    break;
                }
            case SimpleWeather.WeatherType.Foggy:
                {
                    RenderSettings.fogDensity = Mathf.Lerp(RenderSettings.fogDensity, 0.04f, progress);
                    break;
                }

        }
    }

    public override void UpdateShaderProperties()
    {
        
        if (IsUnderwater)
        {
            RenderSettings.fogColor = UnderwaterColor;
        }

    }
}
