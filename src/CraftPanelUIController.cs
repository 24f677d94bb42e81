// The craft panel of the craft tab. It shows the chosen recipe (its resources through
// CraftCheckUIController, its results), starts the craft through CraftManager and offers cancel, speed-up and take.
// CraftManager switches its states: Recipie (craft button), Progress (progress view, cancel, speed-up), Take.
// While enabled it shows its results again when the multiplier changes.
using System.Linq;
using Game.DataBase;
using Game.UI.Craft;
using GALMEZA.Patterns;
using UnityEngine;
using UnityEngine.UI;

public class CraftPanelUIController : MonoBehaviour
{
    public enum CraftStates
    {
        None,
        Recipie,
        Progress,
        Take
    }

    [SerializeField]
    private GameObject _recipiePanel;
    [SerializeField]
    private GameObject _progressPanel;
    [SerializeField]
    private GameObject _takePanel;
    [SerializeField]
    private Text _resultsText;

    public CraftProgressUIController craftProgressController;
    public CraftCheckUIController craftCheckController;

    public CraftStates State { get; private set; }
    public CraftPivot[] Pivots { get; private set; }
    public CraftRecord[] Records { get; private set; }
    public CraftPivot[] Results { get; private set; }

    void OnEnable()
    {
        // the tab opened by the player (not at a workbench): the hand recipes and the hand craft (one kept from the last
        // session too); a workbench's craft runs on at its bench (SetActiveWorkbench sets the bench after this)
        var manager = Singleton<CraftManager>.Instance;
        if (manager.ActiveWorkbench)
            manager.StartCraftCoroutine(manager._craftingData);
        manager.ActiveWorkbench = null;
        CraftManager.OnMultiplierChange += OnMultiplierChange;
    }

    void OnDisable()
    {
        CraftManager.OnMultiplierChange -= OnMultiplierChange;
    }

    void OnMultiplierChange(int multiplier)
    {
        SpawnResults(Results);
    }

    public void SetState(CraftStates state)
    {
        State = state;
        if (_recipiePanel) _recipiePanel.SetActive(state == CraftStates.Recipie);
        if (_progressPanel) _progressPanel.SetActive(state == CraftStates.Progress);
        if (_takePanel) _takePanel.SetActive(state == CraftStates.Take);
    }

    public void SetCraftInfo(CraftPivot[] pivots)
    {
        Pivots = pivots;
        Records = DataBaseManager.BalanceDataBase.GetRecords<CraftRecord>(x => x.RecepieId == pivots[0].RecepieId);
        SpawnResults(pivots);
        if (craftCheckController) craftCheckController.SetInfo(Records);

        if (Singleton<CraftManager>.Instance.ActiveWorkbenchData == null)
            SetState(CraftStates.Recipie);
    }

    public void SetCraftInfo()
    {
        Pivots = null;
        Records = null;
        SpawnResults(null);
        SetState(CraftStates.None);
    }

    public void SpawnResults(CraftPivot[] pivots)
    {
        Results = pivots;
        var manager = Singleton<CraftManager>.Instance;
        int multiplier = manager.ActiveWorkbenchData == null ? manager.CurrentMultiplier : manager.ActiveWorkbenchData.Multiplier;
        if (_resultsText)
            _resultsText.text = pivots == null ? string.Empty : string.Join("\n", pivots.Select(x => DataBaseManager.IdToName(x.ResultId) + " x" + x.ResultCount * multiplier));
    }

    public void Craft()
    {
        var manager = Singleton<CraftManager>.Instance;
        if (Pivots == null || manager.ActiveWorkbenchData != null)
            return;

        var result = manager.CanCraft(Pivots, Records);
        if (result != CraftManager.CanCraftResult.Yes)
        {
            SingletonMonoBehaviour<TipsController>.Instance.SetTip("Can't craft: " + result);
            return;
        }

        var data = new CraftManager.CraftingData(Pivots, manager.CurrentMultiplier, TimeManager.CurrentDateTime, Records);
        manager.DiscardResources(Records);
        if (manager.ActiveWorkbench)
            manager.ActiveWorkbench.WorkbenchData = data;
        else
            manager._craftingData = data;
        manager.StartCraftCoroutine(data);
    }

    public void Take()
    {
        Singleton<CraftManager>.Instance.TakeCrafted();
    }

    public void Cancel()
    {
        Singleton<CraftManager>.Instance.CancelCraft();
    }

    public void Accelerate()
    {
        Singleton<CraftManager>.Instance.AccelerateCraft();
    }
}
