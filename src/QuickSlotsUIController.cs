/*
 * Displays a quick-slot array as pooled SimpleUISlot objects under _rootTransform, keeping _slots
 * index-aligned with the manager's array. Whether OpenPanelButton is assigned selects the
 * behaviour. With it, a click opens the context menu for that slot and the panel can be opened and
 * closed. Without it, a click removes that quick slot through QuickSlotsManager.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Game.DataBase;

public class QuickSlotsUIController : MonoBehaviour {
	[SerializeField]
	private SimpleUISlot _quickSlotPrefab;

	[SerializeField]
	[Space(10)]
	private GameObject OpenPanelButton;
	[SerializeField]
	private GameObject Panel;

	[SerializeField]
	private Transform _rootTransform;

	[SerializeField]
	private SimpleUISlot[] _slots;

	private bool _panelIsEmpty = true;

	public void SpawnAll(InventoryRecord[] records) {
		// Only the array is replaced here; the manager calls DespawnAll first so the old pooled
		// slots leave the root.
		_slots = new SimpleUISlot[records.Length];
		for (int k = 0; k < records.Length; k++) {
			var go = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(_quickSlotPrefab.gameObject, _rootTransform, Vector3.one);
			var slot = go.GetComponent<SimpleUISlot>();
			slot.transform.rotation = Quaternion.identity;
			_slots[k] = slot;
			if (records[k] != null) {
				// Per-iteration copies are captured because a lambda capturing the for variable k
				// would see its final value.
				var slotAlloc = _slots[k];
				slot.Init(records[k].Count.ToString(), DataBaseManager.ToSprite(records[k].Id), Color.white);
				if (OpenPanelButton) { 
					slot.SetCallback(records[k], (obj) => { GALMEZA.Patterns.Singleton<ContextMenuUIController>.Instance.SetActive(slotAlloc); });
				} else { 
					var indexAlloc = k;
					slot.SetCallback(records[k], (obj) => { AutoSingletonMonoBehaviour<QuickSlotsManager>.Instance.RemoveQuickSlot(indexAlloc); });
				}
			} else {
				slot.Clear();
			}
		}
	}

	public void DespawnAll() {
		AutoSingletonMonoBehaviour<SmartPool>.Instance.DespawnAll(_rootTransform);
	}

	/// <summary>
	/// index must be within _slots, which SpawnAll sized to the manager's array.
	/// </summary>
	public void SetRecord(int index, InventoryRecord record) {
		_slots[index].Init(record.Count.ToString(), DataBaseManager.ToSprite(record.Id), Color.white);
		if (OpenPanelButton) {
			_slots[index].SetCallback(record, (obj) => { GALMEZA.Patterns.Singleton<ContextMenuUIController>.Instance.SetActive(_slots[index]); });
		} else {
			_slots[index].SetCallback(record, (obj) => { AutoSingletonMonoBehaviour<QuickSlotsManager>.Instance.RemoveQuickSlot(index); });
		}
	}

	public void RemoveSlot(InventoryRecord record) {
		// Finds the first slot whose click data is this same record object.
		var val = _slots.FirstOrDefault(x => x.OnClickData == (object)record);
		// Unity's bool conversion treats both null and destroyed slots as false.
		if (val) {
			val.Clear();
		}
	}

	public void RemoveSlot(int position) {
		var val = _slots[position];
		if (val) {
			val.Clear();
		}
	}

	public void UpdateFastUsagePanel(GameObject go) {
	}

	public bool CheckEmptyPanel() {
		return true;
	}

	// Use this for initialization
	public void Start() {
		// Starts with the panel hidden and the open button shown; a controller without an open
		// button only logs an error here.
		Close();
	}

	public void Close() {
		if (OpenPanelButton == null) {
			Debug.LogError("Cant Close Panel. Null ref");
			return;
		}
		Panel.SetActive(false);
		OpenPanelButton.SetActive(true);
	}

	public void Open() {
		if (OpenPanelButton == null) {
			Debug.LogError("Cant Open Panel. Null ref");
			return;
		}
		Panel.SetActive(true);
		OpenPanelButton.SetActive(false);
	}

	public void SetActivePanel(bool state) {
		if (OpenPanelButton == null) {
			Debug.LogError("Setup panel first. Null ref");
			return;
		}
		// The panel and the open button are always shown opposite each other.
		Panel.SetActive(state);
		OpenPanelButton.SetActive(!state);
	}
}
