/*
 * Opens the URL set in the Inspector, or one passed in, through Application.OpenURL.
 */
using UnityEngine;

public class OpenURLCaller : MonoBehaviour
{
    [SerializeField]
    private string url = string.Empty;

    public void OnClick()
    {
        Application.OpenURL(this.url);
    }

    public void OnClick(string url)
    {
        Application.OpenURL(url);
    }
}
