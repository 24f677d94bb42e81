/*
 * Keeps IsNewGame in step with saves. Each time the save id changes, it is set to true when no
 * save exists for SaveController.GlobalSaveId.
 */
using UnityEngine;
using GALMEZA.Game;
using GALMEZA.Game.SaveLoadModule;

public class GlobalGameManager : SingletonMonoBehaviour<GlobalGameManager>
{
    public static bool isCreative = false;
    public const bool IS_TEST = false;

    [SerializeField]
    public static bool IsNewGame = false;
    /// <summary>
    /// Subscribing only while enabled keeps a disabled instance from receiving save id events.
    /// </summary>
    private void OnEnable()
    {
        SaveController.OnSaveIdChange += UpdateSaveId;
    }

    private void OnDisable() {

        SaveController.OnSaveIdChange -= this.UpdateSaveId;
    }

    private void UpdateSaveId(int id)
    {
        IsNewGame = SaveController.IsSaveExist(SaveController.GlobalSaveId) == false;
        Debug.Log("[GlobalGameManager] -> IsNewGame " + IsNewGame);
    }
}
