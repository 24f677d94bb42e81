/*
 * Flashes a graphic: Call sets it to _targetColor at once, then eases it back toward
 * _defaultColor. A new Call stops any running flash and starts again from _targetColor.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GraphicTint : MonoBehaviour
{
    public MaskableGraphic TargetGraphic;
    [SerializeField] public float Speed = 1f;
    [SerializeField] private Color _targetColor;
    [SerializeField] private Color _defaultColor = Color.white;

    private IEnumerator _tint;

    private void Reset()
    {
        Init();
    }

    [ContextMenu("Init")]
    private void Init()
    {
        TargetGraphic = GetComponent<Image>();
    }
    
    [ContextMenu("Init")]
    public void Call()
    {
        if (_tint != null) StopCoroutine(_tint);
        _tint = Tint();
        StartCoroutine(_tint);
    }

    IEnumerator Tint()
    {
        // With Speed 0 nothing changes, not even the initial flash.
        if (Speed == 0) yield break;
        
        TargetGraphic.color = _targetColor;
        // Runs for Speed*3 seconds and moves the color Time.deltaTime*Speed of the remaining way
        // each frame. Example: Speed 1 runs 3 seconds and leaves about 5% of the difference, so
        // the color may end just short of _defaultColor.
        for (float i = 0; i < Speed * 3 ; i+= Time.deltaTime)
        {
            TargetGraphic.color = Color.Lerp(TargetGraphic.color, _defaultColor, Time.deltaTime * Speed);
            yield return null;
        }
        _tint = null;
    }
}
