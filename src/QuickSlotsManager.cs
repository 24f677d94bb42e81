/*
 * Owns the quick-slot array and mirrors it into two QuickSlotsUIController views. The array length
 * is QS_LIMIT, which is recalculated from armour bonus slots whenever equipment changes. Items are
 * added from the context menu and removed when deleted from the database. Every change writes the
 * same index in both views, so their slot arrays must match this array's length.
 * ResizeAwalibleSlots keeps them matched by respawning both views.
 */
using System;
using GALMEZA.Game.SaveLoadModule;
using Game.DataBase;
using System.Linq;
using UnityEngine;

public class QuickSlotsManager : AutoSingletonMonoBehaviour<QuickSlotsManager> {

	[SerializeField]
	private QuickSlotsUIController _uiController;

	[SerializeField]
	private QuickSlotsUIController _inventoryController;

	private InventoryRecord[] _awalibleSlots;

	public const int QS_LIMIT_BASE = 1;
	/// <summary>
	/// Static, so the bonus is shared by every instance and outlives this object.
	/// </summary>
	public static int QSBonusSlots = 0;
	public static int QS_LIMIT {
		get {
			return QS_LIMIT_BASE + QSBonusSlots;
		}
	}

	private SavedData _savedData;
	private const string SAVE_DATA_KEY = "QuickSlots";

	public void AddQuickSlot(InventoryRecord record) {
		// Duplicates are ignored, and if no slot is empty the record is not added.
		if (_awalibleSlots.Contains(record)) {
			return;
		}
		for (int i = 0; i < _awalibleSlots.Length; i++) {
			if (_awalibleSlots[i] == null) {
				_awalibleSlots[i] = record;

				_uiController.SetRecord(i, record);
				_inventoryController.SetRecord(i, record);
				return;
			}
		}
	}

	public void RemoveQuickSlot(InventoryRecord record) {
		// Clears every index holding this record, compared by reference.
		for (int i = 0; i < _awalibleSlots.Length; i++) {
			if (_awalibleSlots[i] == record) {
				_awalibleSlots[i] = null;

				_uiController.RemoveSlot(record);
				_inventoryController.RemoveSlot(record);
			}
		}
	}

	public void RemoveQuickSlot(int recordIndex) {
		Debug.Log(_awalibleSlots.Length + "  " + recordIndex);
		// recordIndex must lie within the array; nothing checks its range.
		_awalibleSlots[recordIndex] = null;

		_uiController.RemoveSlot(recordIndex);
		_inventoryController.RemoveSlot(recordIndex);
	}

	void Start() {
		ResizeAwalibleSlots();
	}

	public void ResizeAwalibleSlots(InventoryRecord record = null) {
		_uiController.DespawnAll();
		_inventoryController.DespawnAll();

		// The first call allocates. Later calls copy the entries that still fit, so shrinking
		// drops trailing records; e.g. going from 3 slots to 1 keeps only index 0.
		if (_awalibleSlots == null) {
			_awalibleSlots = new InventoryRecord[QS_LIMIT];

		} else {
			var toReturn = new InventoryRecord[QS_LIMIT];
			for (int i = 0; i < toReturn.Length && i < _awalibleSlots.Length; i++) {
				toReturn[i] = _awalibleSlots[i];
			}
			_awalibleSlots = toReturn;
		}

		_uiController.SpawnAll(_awalibleSlots);
		_inventoryController.SpawnAll(_awalibleSlots);
	}

	private void OnArmourEquipedHandler(Armour armour, bool state) {
		// Equipping adds the armour's bonus and unequipping subtracts it; e.g. a bonus of 2 raises
		// QS_LIMIT from 1 to 3, and unequipping returns it to 1.
		QSBonusSlots += armour.BonusQuickSlots * (state ? 1 : -1);
		if (armour.BonusQuickSlots != 0) {
			ResizeAwalibleSlots();
		}
	}

	void OnEnable() {
		// Each subscription here has a matching removal in OnDisable, so a disabled manager
		// receives no events.
		SaveController.OnLoad += OnLoadHandler;
		SaveController.OnSave += OnSaveHandler;

		PlayerEquipManager.OnArmourEquiped += OnArmourEquipedHandler;
		ContextMenuUIController.OnChooseItemHandler += AddQuickSlot;
		ContextMenuUIController.OnUseFinished += ResizeAwalibleSlots;

		DataBaseManager.OnRecordDelete += RemoveQuickSlot;
	}

	void OnDisable() {
		SaveController.OnLoad -= OnLoadHandler;
		SaveController.OnSave -= OnSaveHandler;

		PlayerEquipManager.OnArmourEquiped -= OnArmourEquipedHandler;
		ContextMenuUIController.OnChooseItemHandler -= AddQuickSlot;
		ContextMenuUIController.OnUseFinished -= ResizeAwalibleSlots;

		DataBaseManager.OnRecordDelete -= RemoveQuickSlot;
	}

	#region SaveLoad
	private void OnSaveHandler(int id) {
	}
	private void OnLoadHandler(int id) {
	}

	[Serializable]
	public sealed class SavedData {
		public const int EMPTY_ID = 0;
		public SlotSaveData[] slotData;

		public SavedData SetData(SimpleUISlot[] fastUsageSlots) {
			return this;
		}

		public struct SlotSaveData {
			public int item_id;
		}
	}

	#endregion SaveLoad
}
