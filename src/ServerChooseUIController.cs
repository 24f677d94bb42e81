/*
 * Restores the last chosen save slot when the panel is enabled, and stores each new choice both in
 * PlayerPrefs and as SaveController.GlobalSaveId.
 */
using GALMEZA.Reusable.SceneLoader;
using GALMEZA.Game.SaveLoadModule;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ServerChooseUIController : MonoBehaviour
{

    public GameObject panel;

    public GameButton[] GameButtons;

    public string DEFAULT_SERVER_KEY = "DEFAULT_SERVER";

    public void OnEnable()
    {
        // Slot ids are one-based and default to 1, so id 1 presses GameButtons[0].
        int currentId = PlayerPrefs.GetInt(DEFAULT_SERVER_KEY,1);
        GameButtons[currentId - 1].OnClick();
        SaveController.GlobalSaveId = currentId;
    }

    public void OnDisable()
    {
        
    }

    public void SetServer(int id)
    {
        Debug.Log("[ServerChooseUIController] -> SetActive ");
        SaveController.GlobalSaveId = id;
        PlayerPrefs.SetInt(DEFAULT_SERVER_KEY, id);
    }

    
    public void SetActive(bool state)
    {

        panel.SetActive(state);
        // Whenever GameScene is not loaded, showing or hiding the panel also starts loading
        // MenuScene.
        if(!SceneManager.GetSceneByName("GameScene").isLoaded) {
            StartCoroutine(SceneLoader.Loading("MenuScene", null));
        }
    }

    
    

}
