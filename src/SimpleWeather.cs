/*
 * Picks a weighted random weather type at a fixed interval and passes it to a set of weather
 * effects, which it also updates every frame. UpdateComponent adds elapsed seconds, forwards the
 * day progress to each effect, and once the interval has passed calls RandomizeWeather and writes
 * the result into every effect's WeatherType. The weights live in PercentsPair, and Reset fills
 * them evenly across the enum. The weights do not need to sum to one.
 */
using System;
using UnityEngine;

public class SimpleWeather : AbstractWeatherComponent
{


    public Transform CameraTransform;



    public AbstractWeatherEffect[] WeaterEffects;

    public WeatherPercents[] PercentsPair;

    /// <summary>
    /// Seconds between rerolls. CurrentSeconds starts equal to it, so the first reroll happens on
    /// the first playing frame with a nonzero delta.
    /// </summary>
    public float RandomizeSeconds = 300;


    public float CurrentSeconds = 300;



    public float FadeTime = 5f;




    [ContextMenu("Set Fade Time")]
    public void SetFadeTime()
    {
        foreach (var effect in WeaterEffects) {
            if (effect) {
                effect.FadeTime = FadeTime;
            }
        }
    }

    [ContextMenu("Init")]
    public void Reset()
    {
        var keys = Enum.GetNames(typeof(WeatherType));

        PercentsPair = new WeatherPercents[keys.Length];

        for (int i = 0; i < keys.Length; i++)
        {
            // Equal weights: five weather types get 0.2 each.
            PercentsPair[i] = new WeatherPercents((WeatherType)Enum.Parse(typeof(WeatherType), keys[i]),(1f/keys.Length));
        }
    }


    [ContextMenu("Randomize Weather")]
    public WeatherType RandomizeWeather()
    {

        // Returned when no entry is chosen, for example when PercentsPair is empty or every weight
        // is zero, because then 0 < 0 fails.
        WeatherType weatherType = WeatherType.Clear;


        float rand = UnityEngine.Random.value;

        float fullProbably = 0;

        for (int i = 0; i < PercentsPair.Length; i++)
        {
            fullProbably += PercentsPair [i].Percents;
        }


        // Scaling by the total lets the weights be any nonnegative numbers. With weights 2, 1, 1
        // and rand 0.6, rand becomes 2.4; it is not below 2 but is below 3, so the second entry is
        // chosen.
        rand *= fullProbably;


        fullProbably = 0;

        for (int i = 0; i < PercentsPair.Length; i++)
        {
            fullProbably += PercentsPair [i].Percents;

            if (rand < fullProbably)
            {
                weatherType = PercentsPair [i].Type;
                Debug.Log(weatherType);
                break;
            }
        }


        return weatherType;


    }




    public override void UpdateComponent(float dayProgress)
    {
 
        if (!Application.isPlaying)
        {
            return;
        }


        CurrentSeconds += Time.deltaTime;




        foreach (var effect in WeaterEffects)
        {
            if (effect)
            {
                effect.UpdateComponent(dayProgress);
            }
        }
        


        if (CurrentSeconds > RandomizeSeconds)
        {

            var type = RandomizeWeather();
            foreach (var effect in WeaterEffects)
            {
                if (effect)
                {
                    effect.WeatherType = type;
                }
            }

            // The modulo keeps the overshoot past the interval, so the next reroll is not delayed
            // by frame timing.
            CurrentSeconds %= RandomizeSeconds;
        }

    }

    public override void UpdateShaderProperties()
    {
        foreach (var effect in WeaterEffects)
        {
            if (effect)
            {
                effect.UpdateShaderProperties();
            }
        }
    }

    public enum WeatherType
    {
        Clear,
        Cloudy,
        LightRain,
        HeavyRain,
        Foggy
    }


    [System.Serializable]
    public class WeatherPercents
    {
        [SerializeField]
        public WeatherType Type;

        [SerializeField]
        public float Percents;


        public WeatherPercents(WeatherType type, float percents)
        {
            this.Type = type;
            this.Percents = percents;
        }

    }



} 
