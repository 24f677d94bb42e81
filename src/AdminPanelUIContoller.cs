/*
 * Test panel whose public methods are called from UI controls. Each method forwards its action to
 * a game-wide singleton: flight mode, time of day, shader LOD, resolution, Google Play sign-in and
 * account listing, cloud save tests, and store connection. Methods that take a Toggle or Slider
 * read that control's current value.
 */
using GALMEZA.Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using GALMEZA.Game.Person;

using System.Text;

public class AdminPanelUIContoller : UIControllerParent
{
    private void Start()
    {
        // The panel hides its own GameObject on start, so it begins closed.
        gameObject.SetActive(false);
    }

    public void SetFly(Toggle toggle)
    {
        SingletonMonoBehaviour<PersonInput>.Instance._controller.flying.Enabled = toggle.isOn;
    }

    public void SetTime(Slider slider)
    {
        // The range is forced to 0 to 1 before value is read, so Percents always receives a
        // fraction in that range.
        slider.minValue = 0;
        slider.maxValue = 1;
        SingletonMonoBehaviour<DayCycleManager>.Instance.DayCycle.Percents = slider.value;
    }

    public void SetShaderLod(Slider slider)
    {
        // The slider value is truncated toward zero, so 2.7 becomes LOD 2.
        AutoSingletonMonoBehaviour<SettingsController>.Instance.SetShaderLOD((int)slider.value);
    }

    public void SetResolution(Slider slider)
    {
        SingletonMonoBehaviour<ResolutionManager>.Instance.UpdateResolution(slider);
    }

    public void Connect()
    {
        SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
    }

    public void LoadAvalible()
    {
        SingletonMonoBehaviour<GoogleServicesManager>.Instance.LoadAvalibleAccs();
    }

    public void OpenGoogleSocial()
    {
        // The scene is loaded additively, on top of the current one, without unloading it.
        SceneManager.LoadSceneAsync("GoogleFriends", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Save and load share this key, so CloudLoadData reads back what CloudSaveData wrote.
    /// </summary>
    public const string SAVE_KEY = "TEST_DATA";
    public void CloudSaveData()
    {
        // The payload is a fixed test string, encoded with the platform's default encoding.
        byte[] persistentData = Encoding.Default.GetBytes("CHLEN");
        AutoSingletonMonoBehaviour<CloudServicesManager>.Instance.SaveData(SAVE_KEY, persistentData);
    }

    public void CloudLoadData()
    {
        AutoSingletonMonoBehaviour<CloudServicesManager>.Instance.LoadData(SAVE_KEY, null);
    }

    public void ShowAvalible()
    {
        AutoSingletonMonoBehaviour<CloudServicesManager>.Instance.ShowSavedGamesUI();
    }

    public void ConnectShop()
    {
        AutoSingletonMonoBehaviour<ShopManager>.Instance.CallConnect();
    }

    public void ClearSaves()
    {
    }
}
