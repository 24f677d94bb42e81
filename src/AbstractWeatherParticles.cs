/*
 * Adds ParticleSystem handles that subclasses fill from the particle system and then use to write
 * emission rate and start color.
 */
using UnityEngine;

public abstract class AbstractWeatherParticles : AbstractWeatherEffect
{
    [SerializeField] internal ParticleSystem _particleSystem;
    internal ParticleSystem.EmissionModule _emitor;
    internal ParticleSystem.MainModule _main;
    public abstract override void UpdateComponent(float dayProgress);

    public abstract override void UpdateShaderProperties();
}
