/*
 * The balance-download panel: a title, a message, a progress bar (0..1) and the offline state that
 * BalanceLoader shows when it cannot reach the balance server.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateDataUIController : MonoBehaviour
{
    [SerializeField]
    private Text _title;

    [SerializeField]
    private Text _message;

    [SerializeField]
    private Slider _progress;

    [SerializeField]
    private GameObject _offlineState;

    public void SetTitle(string title)
    {
        if (_title)
            _title.text = title;
    }

    public void SetMessage(string message)
    {
        if (_message)
            _message.text = message;
    }

    public void UpdateProgress(float progress)
    {
        if (_progress)
            _progress.value = Mathf.Clamp01(progress);
    }

    public void SetStateOffline(bool state)
    {
        if (_offlineState)
            _offlineState.SetActive(state);
    }
}
