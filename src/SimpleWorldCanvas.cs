// The world-space canvas over a farm bed or the Christmas tree (a pooled prefab): a timer text
// and a fill, turned toward the camera it is given.
using UnityEngine;
using UnityEngine.UI;

public class SimpleWorldCanvas : MonoBehaviour
{
    [SerializeField]
    private Canvas _canvas;
    [SerializeField]
    private Text _text;
    [SerializeField]
    private Image _fill;

    public void Init(Camera camera)
    {
        if (_canvas) _canvas.worldCamera = camera;
    }

    public void SetText(string text)
    {
        if (_text) _text.text = text;
    }

    public void SetFill(float percents)
    {
        if (_fill) _fill.fillAmount = Mathf.Clamp01(percents);
    }
}
