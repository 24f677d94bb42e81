/*
 * Places a sun transform from day-progress curves, copies it onto an optional Unity Light, and
 * publishes the light direction and a gradient color as global shader values. With Override set,
 * the direction is taken from the Light instead, and position and color are left unchanged.
 * UpdateComponent moves and colors the sun, while UpdateShaderProperties, also run from
 * OnValidate, does the publishing.
 */
using UnityEngine;

public class SimpleSun : AbstractWeatherComponent
{
    [SerializeField] private Gradient _lightGradient;
    [SerializeField] private Color _sunColor;
    public Transform SunTransform;
    
     [SerializeField] private Light _unityLight;
    public AnimationCurve m_SunPhaseX;
    public AnimationCurve m_SunPhaseY;
    public AnimationCurve m_SunPhaseZ;
    [SerializeField] private Vector4 _lightVector;

    [SerializeField] private bool Override;

    public override void UpdateComponent(float dayProgress)
    {
        if (Override)
        {
            // The x, y and z of _lightVector become the Light's forward direction reversed, so
            // they point toward the light.
            _lightVector.x = _unityLight.transform.forward.x;
            _lightVector.y = _unityLight.transform.forward.y;
            _lightVector.z = _unityLight.transform.forward.z;
            _lightVector *= -1;
            return;
        }
        CalculateSunPosition(dayProgress);
        CalculateSunColor(dayProgress);
    }
    

    public void CalculateSunPosition(float dayProgress)
    {
        // The X and Y curves give Euler angles in degrees, pitch and yaw, for this point of the
        // day.
        Vector3 rotation = Vector3.right * m_SunPhaseX.Evaluate(dayProgress);
        rotation += Vector3.up * m_SunPhaseY.Evaluate(dayProgress);
        SunTransform.rotation = Quaternion.Euler(rotation);
        // Sets the sun one unit back along its own forward, so with an unrotated, unscaled parent
        // it faces the parent's origin.
        SunTransform.localPosition = -SunTransform.forward;
        if (_unityLight)
        {
            _unityLight.transform.position = SunTransform.position;
            _unityLight.transform.rotation = SunTransform.rotation;
        }
    }

    public void CalculateSunColor(float dayProgress)
    {
        _sunColor = _lightGradient.Evaluate(dayProgress);
    }

    private void OnValidate()
    {
        UpdateShaderProperties();
    }

    public override void UpdateShaderProperties()
    {
        // The vector is recomputed from SunTransform only when Override is off; otherwise the
        // value set in UpdateComponent is published.
        if (!Override)
        {
            _lightVector.x = SunTransform.forward.x;
            _lightVector.y = SunTransform.forward.y;
            _lightVector.z = SunTransform.forward.z;
            _lightVector *= -1;
        }
        Shader.SetGlobalVector("_LightVector", _lightVector);
        
        if (AutoSingletonMonoBehaviour<ShaderProperties>.Instance)
        {
            Shader.SetGlobalColor(AutoSingletonMonoBehaviour<ShaderProperties>.Instance.ID_PG_LightColor, _sunColor);
            Shader.SetGlobalColor(AutoSingletonMonoBehaviour<ShaderProperties>.Instance.ID_SunCloudColor, _sunColor);
        }
    }
}
