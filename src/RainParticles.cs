/*
 * Drives a rain particle system from the selected WeatherType. Start, and Reset in the editor,
 * fetch the system and its emission and main modules. UpdateComponent then moves the emission rate
 * and start color toward per-weather targets at a pace set by FadeTime. UpdateShaderProperties
 * does nothing.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class RainParticles : AbstractWeatherParticles
{
    public void Reset()
    {
        _particleSystem = GetComponent<ParticleSystem>();
        _emitor = _particleSystem.emission;
        _main = _particleSystem.main;
    }

    public void Start()
    {
        _particleSystem = GetComponent<ParticleSystem>();
        _emitor = _particleSystem.emission;
        _main = _particleSystem.main;
    }

    public override void UpdateComponent(float dayProgress)
    {
        if (_particleSystem == null)
        {
            return;
        }
        // The modules are fetched again on every call, so writes always go to the current
        // _particleSystem.
        _emitor = _particleSystem.emission;
        _main = _particleSystem.main;
        switch (WeatherType)
        {
            case SimpleWeather.WeatherType.Clear:
                // Lerp with t = deltaTime / FadeTime closes that fraction of the remaining gap
                // each frame, and t is clamped at 1, so a FadeTime shorter than one frame snaps.
                // Example: FadeTime 1 at 50 fps closes 2% per frame.
                _emitor.rateOverTimeMultiplier =
                    Mathf.Lerp(_emitor.rateOverTimeMultiplier, 0f, (Time.deltaTime / FadeTime));
                _main.startColor = Color.Lerp(_main.startColor.color, Color.clear, (Time.deltaTime / FadeTime));
                break;
            case SimpleWeather.WeatherType.Cloudy:
                _emitor.rateOverTimeMultiplier =
                    Mathf.Lerp(_emitor.rateOverTimeMultiplier, 0f, (Time.deltaTime / FadeTime));
                _main.startColor = Color.Lerp(_main.startColor.color, Color.clear, (Time.deltaTime / FadeTime));
                break;
            case SimpleWeather.WeatherType.LightRain:
                // The rate jumps straight to 25 and only the color fades; white minus 0.7 of black
                // is (1, 1, 1, 0.3), a faint white.
                _emitor.rateOverTimeMultiplier = 25f;
                _main.startColor = Color.Lerp(_main.startColor.color, Color.white - Color.black * 0.7f,
                    (Time.deltaTime / FadeTime));
                break;
            case SimpleWeather.WeatherType.HeavyRain:
                _emitor.rateOverTimeMultiplier = 50f;
                _main.startColor = Color.Lerp(_main.startColor.color, Color.white - Color.black * 0.5f,
                    (Time.deltaTime / FadeTime));
                break;
            case SimpleWeather.WeatherType.Foggy:
                // Foggy keeps emitting at 25 but fades the color to clear, so the drops become
                // invisible.
                _emitor.rateOverTimeMultiplier = 25f;
                _main.startColor = Color.Lerp(_main.startColor.color, Color.clear,
                    (Time.deltaTime / FadeTime));
                break;
            default:
                // Any WeatherType not listed above throws.
                throw new ArgumentOutOfRangeException();
        }
    }
    public override void UpdateShaderProperties()
    {
    }
}
