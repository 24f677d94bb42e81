/*
 * Abstract particle effect that sets the emission rate for each WeatherType at once, with no
 * fading, and leaves shader properties alone.
 */
using System;
using UnityEngine;


public abstract class StormParticles : AbstractWeatherParticles
{ 
    /// <summary>
    /// Writes through _emitor without fetching it, so the emission module must already have been
    /// taken from the particle system, as RainParticles does in Start.
    /// </summary>
    public override void UpdateComponent(float dayProgress)
    {
       switch (WeatherType)
       {
           case SimpleWeather.WeatherType.Clear:
               _emitor.rateOverTimeMultiplier = 0f;
               break;
           case SimpleWeather.WeatherType.Cloudy:
                 _emitor.rateOverTimeMultiplier = 0f; 
               break;
           case SimpleWeather.WeatherType.LightRain:
               _emitor.rateOverTimeMultiplier = 25f; 
               break;
           case SimpleWeather.WeatherType.HeavyRain:
               _emitor.rateOverTimeMultiplier = 50f; 
               break;
           case SimpleWeather.WeatherType.Foggy:
               _emitor.rateOverTimeMultiplier = 10f; 
               break;
           default:
               throw new ArgumentOutOfRangeException();
       }
    }
    public override void UpdateShaderProperties()
    {
    }
}
