/*
 * Drives a day cycle. Every frame it pushes the nearest fire position and the stored ambient, sky
 * and wind values to global shader properties and updates the weather components, which fade by
 * the frame's time. Every _updateInterval seconds it samples the gradients and wind curve at the
 * cycle's Percents, and keeps the results for the next push. The cycle wraps at MaxValue and
 * advances only in play mode with UpdateInEditor set, where it also sets TOD_Sky's hour. Its Percents is written on save and
 * restored on load through SaveController events.
 */
using System.Collections.Generic;
using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Reusable;
using UnityEngine;

[System.Serializable]
public class DaySettings
{
    public string name;
    public Vector3 sunRotation;
}

[ExecuteInEditMode]
public class DayCycleManager : SingletonMonoBehaviour<DayCycleManager>
{
    [SerializeField] private Gradient _ambientGradient;
    [SerializeField] private Gradient _lightGradient;
    public Gradient m_FogCycleColor;
    public Gradient m_SkyCycleColor;

    [Tooltip("Day Length In Seconds")] public RangedFloatValue DayCycle = new RangedFloatValue(0f, 2700f, 1000f);

    public Color AmbientColor = Color.white;
    public Color m_FogColor = Color.grey;
    public Color m_SkyColor = Color.grey;

    public string TimeKey = "DayCycle";

    public float AmbientPower = 1;
    private float _timer = 0f;
    [SerializeField] private float _updateInterval = 1f;

    public AnimationCurve m_windPower;

    private Vector3 _windVector;
    private float _windPower;

    [SerializeField] private float _dayProgress;
    [SerializeField] private bool UpdateInEditor;

    public List<Transform> SimplGameFires = new List<Transform>();
    public AbstractWeatherComponent[] Components;

    private void Start()
    {
        SetColor();
        _timer = 0f;
    }

    private void Update()
    {
        CheckFire();

        SetColor();

        UpdateComponents();
        UpdateShaderProperties();

        // Throttles the sampling, so the SetColor call above sends values from the previous
        // sample.
        if (_timer + _updateInterval > Time.time)
            return;

        // The modulo restarts the cycle instead of letting it run past MaxValue.
        DayCycle.CurrentValue = DayCycle.CurrentValue % DayCycle.MaxValue;
        _dayProgress = DayCycle.Percents;

        AmbientColor = _ambientGradient.Evaluate(_dayProgress) * AmbientPower;

        m_FogColor = m_FogCycleColor.Evaluate(_dayProgress);
        m_SkyColor = m_SkyCycleColor.Evaluate(_dayProgress);
        _windPower = m_windPower.Evaluate(_dayProgress);

        _timer = Time.time;

        if (Application.isPlaying && UpdateInEditor)
        {
            // Each sample adds the interval plus one frame's delta, so with the default interval
            // of 1 the value grows by a little over 1 roughly once a second.
            DayCycle.CurrentValue += (Time.deltaTime + _updateInterval);

            if (TOD_Sky.Instance)
                TOD_Sky.Instance.Cycle.Hour = 24f * DayCycle.Percents;
        }
    }

    /// <summary>
    /// Refreshes components and shader colours whenever an inspector value changes.
    /// </summary>
    private void OnValidate()
    {
        UpdateComponents();
        SetColor();
    }

    public void UpdateComponents()
    {
        if (Components == null)
            return;

        for (int i = 0; i < Components.Length; i++)
            Components[i].UpdateComponent(DayCycle.Percents);
    }

    public void UpdateShaderProperties()
    {
        if (Components == null)
            return;

        for (int i = 0; i < Components.Length; i++)
            Components[i].UpdateShaderProperties();
    }

    public void CheckFire()
    {
        // Stays zero when the list is empty, which is what the shader then receives.
        Vector3 nearestFire = Vector3.zero;

        if (SimplGameFires.Count != 0)
        {
            float distance = float.PositiveInfinity;
            Vector3 position = Camera.main ? Camera.main.transform.position : Vector3.zero;

            foreach (Transform fire in SimplGameFires)
            {
                // Distances are measured from the main camera (the world origin without one), and
                // squared distances are enough for comparison. Equal distances go to the later
                // fire, because only strictly greater ones are skipped.
                float curDistance = Vector3.SqrMagnitude(fire.position - position);

                if (curDistance > distance)
                    continue;

                distance = curDistance;
                nearestFire = fire.position;
            }
        }

        Shader.SetGlobalVector("_Point", nearestFire);
    }

    public void SetColor()
    {
        Shader.SetGlobalColor("_AmbientColor", AmbientColor);

        // The sky colour is sent only when a ShaderProperties instance exists; the other globals
        // are always sent.
        if (ShaderProperties.Instance)
            Shader.SetGlobalColor(ShaderProperties.Instance.ID_SkyColor, m_SkyColor);

        Shader.SetGlobalVector("_WindVector", _windVector);
        Shader.SetGlobalFloat("_windPower", _windPower);
    }

    public void OnDrawGizmos()
    {
        Gizmos.DrawRay(transform.position, transform.forward * 3);

        Gizmos.DrawRay(transform.position + transform.up, transform.forward * 3);
        Gizmos.DrawRay(transform.position - transform.up, transform.forward * 3);
        Gizmos.DrawRay(transform.position - transform.right, transform.forward * 3);
        Gizmos.DrawRay(transform.position + transform.right, transform.forward * 3);
    }

    #region Save/Load lifecycle

    private void OnEnable()
    {
        SaveController.OnLoad += OnLoad;
        SaveController.OnSave += OnSave;

        // Loads right away with the global save id, so a saved time is in place before the first
        // Update.
        OnLoad(SaveController.GlobalSaveId);
    }

    private void OnDisable()
    {
        SaveController.OnLoad -= OnLoad;
        SaveController.OnSave -= OnSave;
    }

    private void OnSave(int id)
    {
        Debug.Log("[DayTimeManager] -> OnSave.");
        // Stores the fraction of the day, so it is restored through Percents regardless of the
        // cycle's length.
        SaveController.WriteKey(TimeKey, DayCycle.Percents, id);
    }

    private void OnLoad(int id)
    {
        Debug.Log("[DayTimeManager] -> OnLoad.");
        float loadedTime = SaveController.GetKey<float>(TimeKey, id);
        // A stored zero counts as no value, so a saved fraction of exactly 0 leaves the current
        // time unchanged.
        if (loadedTime != 0f)
            DayCycle.Percents = loadedTime;
    }

    #endregion
}
