/*
 * Base class for weather effects: FadeTime sets how fast subclasses ease toward their targets, and
 * WeatherType selects which targets they aim for.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public abstract class AbstractWeatherEffect : AbstractWeatherComponent
{
    [Header("Fade Time In Seconds")]
    public float FadeTime = 1.0f;
    public SimpleWeather.WeatherType WeatherType;
    
    public override abstract void UpdateComponent(float dayProgress);

    public override abstract void UpdateShaderProperties();
}
