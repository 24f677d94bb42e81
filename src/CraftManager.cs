/*
 * Runs one crafting job at a time, stored as a CraftingData with pivots, consumed records,
 * multiplier and start and end times. A job lives either on a GameWorkbench's WorkbenchData or,
 * without a workbench, in _craftingData. The ActiveWorkbench setter chooses which job to show and
 * restarts the Craft coroutine, which updates the panel each frame until Progress reaches 1 and
 * then offers Take. TakeCrafted moves the results into the inventory, CancelCraft refunds the
 * resources, and AccelerateCraft spends SOFT currency to bring EndTime forward. Jobs are saved as
 * XML under SAVE_DATA_KEY, with the workbench HandlerId appended for workbench jobs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using static GALMEZA.Patterns.Base;
using GALMEZA.Patterns;
using GALMEZA.Game.SaveLoadModule;
using UnityEngine;
using DB = Game.DataBase;
using GALMEZA.Game;
using UnityEngine.SocialPlatforms.Impl;
using Game.UI;

public class CraftManager : Singleton<CraftManager>
{
    [SerializeField]
    public CraftRecepiesUIController RecepiesUiController;

    [SerializeField]
    public CraftPanelUIController PanelUiController;

    private GameWorkbench _activeWorkbench;
    /// <summary>
    /// Running Craft enumerator, kept so it can be stopped; null when no craft coroutine is
    /// running, because Craft sets it to null when it finishes.
    /// </summary>
    private IEnumerator _crafting;

    public CraftingData _craftingData;
    /// <summary>
    /// Job currently shown and timed; it is either a workbench's WorkbenchData or _craftingData,
    /// set by StartCraftCoroutine.
    /// </summary>
    private CraftingData _activeWorkbenchData;

    public const string SAVE_DATA_KEY = "CACHED_CRAFT_DATA";

    #region Variables

    /// <summary>
    /// Number of copies to craft. It scales resource checks and costs, and ChangeMultiplier keeps
    /// it at 1 or more.
    /// </summary>
    private int _multiplier = 1;


    #endregion

    #region Methods
    public void Start()
    {
        GameUIManager.Instance.GetController<PlayerCanvasUIController>().GetController<CraftTabUIController>().ButtonIndicator.Indicate(null);
    }

    public void OnEnable()
    {
        PlayerLevelManager.OnPlayerLevelUp += UpdateGameUI;

        SaveController.OnSave += OnSaveHandler;
        SaveController.OnLoad += OnLoadHandler;

        GameWorkbench.OnSetActive += SetActiveWorkbench;
    }
    
    public void OnDisable()
    {
        PlayerLevelManager.OnPlayerLevelUp -= UpdateGameUI;

        SaveController.OnSave -= OnSaveHandler;
        SaveController.OnLoad -= OnLoadHandler;

        GameWorkbench.OnSetActive -= SetActiveWorkbench;
    }

    public GameWorkbench ActiveWorkbench
    {
        get { return _activeWorkbench; }
        // Branches compare against the previous _activeWorkbench, so the assignment comes after
        // them. A workbench with data shows its pivots. One without data resets the panel only if
        // it is a different workbench. Either way its data restarts the coroutine, and null data
        // stops the old one and then ends at once. Null falls back to an inited _craftingData. The
        // recipe slots are rebuilt every time.
        set
        {
            if (value)
            {
                if (value.WorkbenchData != null)
                {
                    PanelUiController.SetCraftInfo(value.WorkbenchData.CraftingPivots);
                }
                else if (_activeWorkbench != value)
                {
                    PanelUiController.SetCraftInfo();
                }

                StartCraftCoroutine(value.WorkbenchData);
            }
            else if (_craftingData != null && _craftingData.IsInited)
            {
                PanelUiController.SetCraftInfo(_craftingData.CraftingPivots);
                StartCraftCoroutine(_craftingData);
            }
            else if (_activeWorkbench != value)
            {
                PanelUiController.SetCraftInfo();
            }


            _activeWorkbench = value;

            RecepiesUiController.CreateSlots();
        }
    }

    public void SetActiveWorkbench(GameWorkbench gwb)
    {
        // Switching to the craft tab first means the tab is shown for every workbench activation
        // event.
        GameUIManager.Instance.SetActiveController<PlayerCanvasUIController>().SetActiveController<CraftTabUIController>();

        ActiveWorkbench = gwb;
    }

    public void UpdateGameUI(int level)
    {
        // Counts recipes unlocked by exactly this level; e.g. 12 recipes at level 5 or below and
        // 10 at level 4 or below gives 2, so the indicator shows "2" and the slots are rebuilt,
        // while 0 clears the indicator.
        int newRecipes = GetAvalibleRecepiesByLevel(level).Count - GetAvalibleRecepiesByLevel(level - 1).Count;

        if (GameUIManager.Instance)
            GameUIManager.Instance.GetController<PlayerCanvasUIController>().GetController<CraftTabUIController>().ButtonIndicator.Indicate(newRecipes > 0 ? newRecipes.ToString() : null);

        if (newRecipes > 0) RecepiesUiController.CreateSlots();
    }

    #region Database
    public List<DB.CraftPivot> GetAllRecepies()
    {
        // Returns a new list, so callers can add or remove items without touching the cached
        // table.
        return new List<DB.CraftPivot>(DataBaseManager.BalanceDataBase.GetCachedTableOrCreate<DB.CraftPivot>());
    }

    public List<DB.CraftPivot> GetAvalibleRecepies(int wbType = 0)
    {
        // The default 0 selects recipes whose WorkbenchType is 0, which CanCraft treats as needing
        // no workbench.
        List<DB.CraftPivot> list = new List<DB.CraftPivot>(DataBaseManager.BalanceDataBase.GetRecords<DB.CraftPivot, DB.CraftPivot>(x => x.WorkbenchType == wbType));
        return list;
    }
    public List<DB.CraftPivot> GetAvalibleRecepiesByLevel(int playerLevel = 100)
    {
        List<DB.CraftPivot> list = new List<DB.CraftPivot>(DataBaseManager.BalanceDataBase.GetRecords<DB.CraftPivot, DB.CraftPivot>(x => x.PlayerLevel <= playerLevel));
        return list;
    }
    #endregion


    public int CurrentMultiplier
    {
        get { return _multiplier; }
    }

    public static event Action<int> OnMultiplierChange;

    /// <summary>
    /// Clamps at 1 and still raises the event; e.g. multiplier 1 with delta -1 gives 0, which is
    /// clamped to 1, and listeners receive 1.
    /// </summary>
    public int ChangeMultiplier(int delta)
    {
        _multiplier += delta;

        if (_multiplier < 1)
        {
            _multiplier = 1;
        }


        if (OnMultiplierChange != null) OnMultiplierChange(_multiplier);
        return _multiplier;
    }

    /// <summary>
    /// Stops the timer and refunds the job's records at the job's own multiplier. It then clears
    /// the job from its workbench or from _craftingData and deletes the matching save key, so the
    /// next save does not bring it back.
    /// </summary>
    public void CancelCraft()
    {
        if (_crafting == null)
        {
            Debug.LogError("Craft Not Started");
            return;
        }

        StopCoroutine(_crafting);

        if (ActiveWorkbenchData != null)
        {
            DiscardResources(ActiveWorkbenchData.Records, true);

            if (_activeWorkbench)
            {
                _activeWorkbench.WorkbenchData = null;
        
                DeleteData(SAVE_DATA_KEY + ActiveWorkbench.InstanceSave.HandlerId);
            }
            else
            {
                _craftingData = null;
                DeleteData(SAVE_DATA_KEY);
            }
        }

        _activeWorkbenchData = null;
        _crafting = null;
        PanelUiController.SetState(CraftPanelUIController.CraftStates.Recipie);
    }

    public CanCraftResult CanCraft (DB.CraftPivot[] pivots, DB.CraftRecord[] craftRecords)
    {
        // Only pivots[0] is read for the level and workbench checks, so pivots needs at least one
        // element. Checks run in the order level, workbench, resources, and the first failure is
        // returned.
        if (pivots[0].PlayerLevel > (int)SingletonMonoBehaviour<PlayerLevelManager>.Instance.CurrentLevel)
        {
            return CanCraftResult.PlayerLevel;
        }

        if (pivots[0].WorkbenchType != 0)
        {
            // A non-zero WorkbenchType needs an active workbench whose first WbStates entry has
            // that type.
            if (!ActiveWorkbench || pivots[0].WorkbenchType != (byte)ActiveWorkbench.WbStates[0].Type)
            {
                return CanCraftResult.Workbench;
            }
        }

        foreach (var craftRecord in craftRecords)
        {

            var record = DataBaseManager.GameDataBase.GetRecord<DB.InventoryRecord, DB.InventoryRecord>(rec => rec.Id == craftRecord.ResourceId);

            // Uses the current multiplier; e.g. a record needing 3 with multiplier 2 needs 6, so
            // an inventory of 5 returns Resources.
            if (record == null || record.Count < (craftRecord.ResourceCount * _multiplier))
            {
                return CanCraftResult.Resources;
            }

        }


        return CanCraftResult.Yes;
    }

    /// <summary>
    /// With isAdd false it subtracts ResourceCount × _multiplier. With isAdd true it adds back
    /// ResourceCount × the active job's Multiplier, so the refund matches the job even if the
    /// multiplier has changed since. E.g. count 3 and job multiplier 2 gives Count -= 6 × -1, which
    /// adds 6. That path needs _activeWorkbenchData to be set, and resources missing from the
    /// inventory are skipped.
    /// </summary>
    public void DiscardResources(DB.CraftRecord[] craftRecords, bool isAdd = false)
    {
        foreach (var craftRecord in craftRecords)
        {
            var record = DataBaseManager.GameDataBase.GetRecord<DB.InventoryRecord, DB.InventoryRecord>(rec => rec.Id == craftRecord.ResourceId);

            if (record != null)
                record.Count -= (craftRecord.ResourceCount * (isAdd ? _activeWorkbenchData.Multiplier : _multiplier)) * (isAdd ? -1 : 1);
        }
    }

    

    /// <summary>
    /// Any running craft is stopped and the panel set to None before the new data becomes active;
    /// data may be null.
    /// </summary>
    public void StartCraftCoroutine(CraftingData data)
    {
        Debug.Log("[CraftManager] -> StartCraftCoroutine: " + data);
        if (_crafting != null)
        {
            StopCoroutine(_crafting);
            _crafting = null;
            PanelUiController.SetState(CraftPanelUIController.CraftStates.None);
        }

        _activeWorkbenchData = data;
        _crafting = Craft(_activeWorkbenchData);
        StartCoroutine(_crafting);
    }

    public IEnumerator Craft(CraftingData data = null)
    {
        if (data == null)
            yield break;

        Debug.Log("[CraftManager] -> CraftProgress: " + data.IsInited);
        PanelUiController.SpawnResults(data.CraftingPivots);
        PanelUiController.SetState(CraftPanelUIController.CraftStates.Progress);

        // Reads _activeWorkbenchData rather than the parameter, so both must be the same job. It
        // passes the remaining seconds and the total, the first pivot's Time × Multiplier, once
        // per frame.
        while (_activeWorkbenchData.Progress < 1)
        {
            PanelUiController.craftProgressController.UpdateCraftProgress(_activeWorkbenchData.CurrentDeltaTime.TotalSeconds, _activeWorkbenchData.CraftingPivots.First().Time * _activeWorkbenchData.Multiplier);

            yield return null;
        }

        PanelUiController.SetState(CraftPanelUIController.CraftStates.Take);

        // Clearing here makes later CancelCraft or AccelerateCraft calls log an error instead of
        // stopping a finished enumerator.
        _crafting = null;
    }

    public static event Action OnTakeItem = null;

    /// <summary>
    /// Builds one inventory record per pivot with ResultCount × Multiplier, sending the analytics
    /// event and signal before the inventory add. AddInventoryRecords returns what did not fit. If
    /// nothing is left over, the job is cleared as in CancelCraft and OnTakeItem fires. Otherwise a
    /// tip is shown and only pivots whose ResultId appears among the leftovers are kept for another
    /// take.
    /// </summary>
    public void TakeCrafted()
    {
        if (ActiveWorkbenchData == null)
        {
            Debug.LogError("[CraftManager]Try to take null item;");
            return;
        }

        var pivots = _activeWorkbenchData.CraftingPivots;
        var invRecords = new DB.InventoryRecord[pivots.Length];

        for (int i = 0; i < invRecords.Length; i++)
        {
            invRecords[i] = new DB.InventoryRecord()
            {
                Count = pivots[i].ResultCount * _activeWorkbenchData.Multiplier,
                Id = pivots[i].ResultId,
                Name = DataBaseManager.IdToName(pivots[i].ResultId)
            };

            GoogleAnalyticsService.SendEvent("Craft", "Finished", invRecords[i].Name);
            GameSignals.Craft?.Fire(EventConstants.Craft.CRAFT_OBJECT, invRecords[i].Id.ToString(), invRecords[i].Count.ToString());
        }

        var extraRecords = DataBaseManager.Instance.AddInventoryRecords(invRecords.ToList());

        if (extraRecords.Count == 0)
        {
            if (_activeWorkbench)
            {
                _activeWorkbench.WorkbenchData = null;
        
                DeleteData(SAVE_DATA_KEY + ActiveWorkbench.InstanceSave.HandlerId);
            }
            else
            {
                _craftingData = null;
                DeleteData(SAVE_DATA_KEY);
            }

            _activeWorkbenchData = null;


            if (OnTakeItem != null) OnTakeItem();

            PanelUiController.SetState(CraftPanelUIController.CraftStates.Recipie);
        }
        else
        {
            SingletonMonoBehaviour<TipsController>.Instance.SetTip("Inventory is full!");

            _activeWorkbenchData.CraftingPivots = _activeWorkbenchData.CraftingPivots.Where(x => !(extraRecords.FirstOrDefault(z => z.Id == x.ResultId) == null)).ToArray();

            PanelUiController.SpawnResults(_activeWorkbenchData.CraftingPivots);

        }
    }

    /// <summary>
    /// One SOFT pays for one remaining second. E.g. with 120 s left and 50 SOFT, EndTime moves back
    /// 50 s and all 50 are spent. With 30 s left, 30 are spent and EndTime moves to about now, so
    /// the restarted Craft reaches Take on the next frame. Zero currency is checked before the
    /// coroutine state.
    /// </summary>
    public void AccelerateCraft()
    {
        int total = Wallet.GetCurrency("SOFT");

        if (total == 0)
        {
            ShopManager.SetSoftError();
            return;
        }

        if (_crafting == null)
        {
            Debug.LogError(" AccelerateCraft (_crafting == null) ");
            return;
        }

        StopCoroutine(_crafting);
        _crafting = null;

        Debug.Log("TOTAL SEC: " + _activeWorkbenchData.CurrentDeltaTime.TotalSeconds);

        if (_activeWorkbenchData.CurrentDeltaTime.TotalSeconds > total)
        {
            GoogleAnalyticsService.SendEvent("Craft", "Acceleration: ", total);
            _activeWorkbenchData.EndTime =  _activeWorkbenchData.EndTime.AddSeconds(-total);
            Wallet.Spend("SOFT", total);
        }
        else
        {
            GoogleAnalyticsService.SendEvent("Craft", "Acceleration: ", (int)_activeWorkbenchData.CurrentDeltaTime.TotalSeconds);
            Wallet.Spend("SOFT",Mathf.Abs((int)_activeWorkbenchData.CurrentDeltaTime.TotalSeconds));           
            _activeWorkbenchData.EndTime =  _activeWorkbenchData.EndTime.AddSeconds(-_activeWorkbenchData.CurrentDeltaTime.TotalSeconds);
        }
        

        _crafting = Craft(_activeWorkbenchData);

        StartCoroutine(_crafting);
    }

    public CraftingData ActiveWorkbenchData
    {
        get { return _activeWorkbenchData; }
    }

    /// <summary>
    /// Saves the workbench-free job and every workbench in the scene. SaveData skips null jobs, so
    /// cleared jobs disappear from saves only through DeleteData in TakeCrafted and CancelCraft.
    /// </summary>
    private void OnSaveHandler(int id)
    {
        SaveData(SAVE_DATA_KEY, _craftingData);
        foreach (var workbench in FindObjectsOfType<GameWorkbench>())
            SaveData(SAVE_DATA_KEY + workbench.InstanceSave.HandlerId, workbench.WorkbenchData);
    }

    private void SaveData(string key, CraftingData data)
    {
        if (data == null)
            return;

        string xml = XmlSerial.GetXML(data);
        SaveController.WriteKey(key, xml, SaveController.GlobalSaveId);
    }

    private void DeleteData(string key)
    {
        Debug.Log("[CraftManager] -> DeleteData." + key);
        SaveController.DeleteKey(key, SaveController.GlobalSaveId);
    }

    private void OnLoadHandler(int id)
    {
        // Only the bare-key job is restored here; LoadData is public and accepts any key,
        // including the per-workbench ones.
        _craftingData = LoadData(SAVE_DATA_KEY);
    }

    public CraftingData LoadData(string key)
    {
        // A missing or empty key yields null, meaning no job.
        string xml = SaveController.GetKey<string>(key, SaveController.GlobalSaveId);

        if (string.IsNullOrEmpty(xml))
        {
            Debug.Log("[CraftManager] Data not found.");
            return null;
        }

        Debug.LogError(string.Format("[CraftManager] LoadData. {0}", xml));
        return XmlSerial.GetObjectFromXML<CraftingData>(xml);
    }

    #endregion
    #region CraftingData class

    [Serializable]
    public class CraftingData
    {
        public System.DateTime StartTime;
        public System.DateTime EndTime;
        public DB.CraftPivot[] CraftingPivots;
        public DB.CraftRecord[] Records;
        public int Multiplier;
        public bool IsInited = false;

        public CraftingData(DB.CraftPivot[] pivots, int multiplier, System.DateTime currenTime, Game.DataBase.CraftRecord[] records)
        {
            CraftingPivots = pivots;
            Multiplier = multiplier;
            Records = records;

            StartTime = currenTime;
            // Duration comes from the first pivot; e.g. Time 30 with multiplier 3 makes EndTime 90
            // s after the start.
            EndTime = currenTime.AddSeconds(pivots[0].Time * multiplier);
            IsInited = true;
        }

        /// <summary>
        /// Leaves IsInited false, and the ActiveWorkbench setter falls back to _craftingData only
        /// when IsInited is true.
        /// </summary>
        public CraftingData() { }

        public TimeSpan DeltaTime
        {
            get { return EndTime - StartTime; }
        }

        public TimeSpan CurrentDeltaTime
        {
            get { return EndTime - TimeManager.CurrentDateTime; }
        }

        public float Progress
        {
            // Elapsed over total; e.g. a 90 s job with 30 s left gives (90 - 30) / 90 ≈ 0.67. Past
            // EndTime the value exceeds 1, which ends the Craft loop.
            get { return (float)((DeltaTime - CurrentDeltaTime).TotalSeconds / DeltaTime.TotalSeconds); }
        }

        public override string ToString()
        {
            return string.Format("StartTime: {0} ; EndTime: {1}; IsInited:{2} ; CraftingPivots.Lenght: {3}", StartTime, EndTime, IsInited, CraftingPivots.Length);
        }

    }
    #endregion

    #region Enums

    /// <summary>
    /// Failure values mirror the order of checks in CanCraft.
    /// </summary>
    public enum CanCraftResult
    {
        Yes,
        Resources,
        Workbench,
        PlayerLevel
    }
    #endregion
}
