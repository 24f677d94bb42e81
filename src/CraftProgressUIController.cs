// The progress view of the craft panel: the time left and a fill of the time passed.
using System;
using UnityEngine;
using UnityEngine.UI;

public class CraftProgressUIController : MonoBehaviour
{
    [SerializeField]
    private Image _fill;
    [SerializeField]
    private Text _timeText;

    public float Progress { get; private set; }

    public void UpdateCraftProgress(double remainingSeconds, float totalSeconds)
    {
        Progress = totalSeconds > 0 ? Mathf.Clamp01(1f - (float)remainingSeconds / totalSeconds) : 1f;
        if (_fill) _fill.fillAmount = Progress;
        if (_timeText) _timeText.text = TimeSpan.FromSeconds(Math.Max(0, Math.Ceiling(remainingSeconds))).ToString();
    }
}
