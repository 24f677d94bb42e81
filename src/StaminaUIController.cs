/*
 * Shows a stamina slider while stamina changes and hides it 3 seconds after the last change.
 * UpdatePercents, subscribed in PlayerStart, stores the time and sets the slider. PlayerUpdate,
 * run on every PlayerStats.OnPlayerUpdate, shows or hides the panel from that time.
 */
using UnityEngine;

public class StaminaUIController : MonoBehaviour {

    [SerializeField]
    private UnityEngine.UI.Slider _fillImage;
    [SerializeField]
    private GameObject _panel;

    /// <summary>
    /// Starting at MinValue makes Time.time &gt; timer + cooldownTime true from the first update,
    /// so the panel starts hidden.
    /// </summary>
    private float timer = float.MinValue;
    private float cooldownTime = 3;
    public void UpdatePercents(float value)
    {
        timer = Time.time;
        _fillImage.value = value;
    }

    public void OnEnable()
    {
        PlayerStart();
        PlayerStats.OnPlayerUpdate+= PlayerUpdate;
    }
    public void PlayerStart()
    {
        PlayerStaminaManager.OnStaminaPercentsChange += UpdatePercents;
    }
    public void OnDisable()
    {
        PlayerStats.OnPlayerStart -= PlayerStart;
        PlayerStats.OnPlayerUpdate -= PlayerUpdate;
        PlayerStaminaManager.OnStaminaPercentsChange -= UpdatePercents;
    }
    public void PlayerUpdate()
    {
        // Example: a change at 10 s keeps the panel shown until just after 13 s.
        if (Time.time > timer + cooldownTime)
        {
            _panel.SetActive(false);
        }
        else
        {
            _panel.SetActive(true);
        }
    }
}
