/*
 * Base for weather components: each updates from a day-progress value and refreshes its shader
 * properties.
 */
using UnityEngine;

public abstract class AbstractWeatherComponent : MonoBehaviour
{        
    #region ABSTRACT
        public abstract void UpdateComponent(float dayProgress);
        public abstract void UpdateShaderProperties();
    #endregion
}
