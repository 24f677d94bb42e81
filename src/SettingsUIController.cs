/*
 * Pause-menu settings panel that links UI widgets to the SettingsController singleton. OnEnable
 * copies stored values into the widgets that are assigned, and the public handlers, wired to
 * widget events, push each change back.
 */
using GALMEZA.Game;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

public class SettingsUIController : UIController
{
    public override ControllerNames Name
    {
        get { return ControllerNames.SettingsUIController; }
    }
    [SerializeField]
    private Toggle soundToggle;

    [SerializeField]
    private Toggle hintsToggle;

    [SerializeField]
    private Slider sensitivitySlider;

    [SerializeField]
    private Slider graphicsQualitySlider;

    /// <summary>
    /// Runs each time the panel is shown and skips unassigned widgets. In Unity UI, assigning isOn
    /// or value raises the widget's change event, so handlers wired to it run with that value.
    /// </summary>
    public void OnEnable()
    {
        if (soundToggle)
        {
            soundToggle.isOn = AutoSingletonMonoBehaviour<SettingsController>.Instance.SettingsDefault.Sound;
        }
        if (sensitivitySlider)
        {
            sensitivitySlider.value = AutoSingletonMonoBehaviour<SettingsController>.Instance.SettingsDefault.Sensitivity;
        }
        if (graphicsQualitySlider)
        {
            graphicsQualitySlider.value = AutoSingletonMonoBehaviour<SettingsController>.Instance.SettingsDefault.GraphicsQuality;
        }
    }

    public void Play()
    {
        GameUIManager.Instance.SetActiveController(ControllerNames.Gameplay);
    }

    /// <summary>
    /// The auto-resolution flag is written straight to ResolutionManager rather than through
    /// SettingsController.
    /// </summary>
    public void SetAutOResolution(Toggle toggle)
    {
        ResolutionManager.IsAutoEnabled = toggle.isOn;
    }

    /// <summary>
    /// The slider value is truncated to an int, so 3.7 becomes 3.
    /// </summary>
    public void SetSensitivity(Slider slider)
    {
        AutoSingletonMonoBehaviour<SettingsController>.Instance.SetSensitivity((int)slider.value);
    }

    public void SetDefaults()
    {
        AutoSingletonMonoBehaviour<SettingsController>.Instance.SetDefaults();
    }

    public void SetSound(Toggle toggle)
    {
        AutoSingletonMonoBehaviour<SettingsController>.Instance.SetSound(toggle.isOn);
    }

    /// <summary>
    /// The graphics level is truncated the same way before SetSettings receives it.
    /// </summary>
    public void SetGraphicLevel(Slider slider)
    {
        AutoSingletonMonoBehaviour<SettingsController>.Instance.SetSettings((int)slider.value);
    }
}
