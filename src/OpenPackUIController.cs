/*
 * Runs a pack-opening roulette. Initialize(InventoryRecord) looks up the Pack by the record id and
 * fills a strip under root with pooled slots for the pack's items. StartOpen then runs the Slide
 * coroutine, which scrolls the strip for several laps and eases a slot holding a weighted random
 * reward under targetDot. It then decrements the owned pack count and adds the reward item to the
 * inventory. _slide doubles as a busy flag that blocks a second spin and ClosePanel until the
 * current one ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.DataBase;
using GALMEZA.Reusable;
using UnityEngine;
using UnityEngine.UI;

public class OpenPackUIController : SingletonMonoBehaviour<OpenPackUIController> {
	public List<SimpleUISlot> _uiSlots = new List<SimpleUISlot>();
	/// <summary>
	/// Extra distance past the strip's left half-width before it wraps; also the x the strip
	/// restarts at during the laps.
	/// </summary>
	private float slotOffset = 280;

	public Text name;

	public Image icon;

	public ScrollRect ScrollRect;

	public RectTransform root;

	public Transform targetDot;

	public GameObject simpleUiSlot;

	public GameObject panel;

	public Pack ActiveBalances;

	public Animation anim;

	public Text text;

	public GameObject takeButton;

	public InventoryRecord ActiveRecord;

	/// <summary>
	/// Number of wraps the strip makes before it starts homing in on the reward.
	/// </summary>
	private int _slideTimes = 5;

	/// <summary>
	/// Per-frame scroll step; StartOpen raises it and the end of each spin resets it to MinValue.
	/// </summary>
	private RangedFloatValue _slideSpeed = new RangedFloatValue(5, 25, 5);

	private IEnumerator _slide;

	public Text CountText;


	public void Initialize(InventoryRecord inventoryRecord) {
		ActiveRecord = inventoryRecord;
		// The count is shown before the pack lookup, so it updates even when no pack is found.
		SetCount(ActiveRecord.Count);
		Initialize(DataBaseManager.BalanceDataBase.GetRecord<Pack, UltimateData>(x => x.Id == inventoryRecord.Id));
	}

	public void SetActive(bool state) {
		ScrollRect.enabled = state;
		anim.enabled = state;
		text.enabled = state;
	}

	private void Initialize(Pack pack) {
		SetActive(true);
		takeButton.SetActive(false);
		// A missing pack hides the panel and leaves the previous slots and ActiveBalances in
		// place.
		panel.SetActive(pack != null);
		if (pack == null) {
			Debug.Log("Pack not found;");
			return;
		}

		Debug.Log(pack.JsonString);

		name.text = GALMEZA.Patterns.Base.InsertSymbol(pack.Name, ' ');
		icon.sprite = DataBaseManager.ToSprite(pack.Id);

		AutoSingletonMonoBehaviour<SmartPool>.Instance.DespawnAll(root);
		_uiSlots.Clear();

		ActiveBalances = pack;

		// Each pass adds two copies of the item list until at least 10 slots exist; e.g. 3 items
		// gives 6, then 12 slots. The length check stops an endless loop on an empty pack.
		while (_uiSlots.Count < 10 && ActiveBalances.pairs.pairs.Length > 0) {
			foreach (var pair in ActiveBalances.pairs.pairs) {
				var go = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(simpleUiSlot, root, Vector3.one);
				var slot = go.GetComponent<SimpleUISlot>();
				_uiSlots.Add(slot);
				slot.Clear();
				var itemName = DataBaseManager.IdToName(pair.itemId);
				Debug.Log(itemName + pair.itemId);
				slot.Init(string.Empty, DataBaseManager.ToSprite(itemName), Color.white);
				// The pair object itself becomes the click data, which FindLocalPosition later
				// matches by reference.
				slot.SetCallback(pair);
			}

			foreach (var pair in ActiveBalances.pairs.pairs) {
				var go = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(simpleUiSlot, root, Vector3.one);
				var slot = go.GetComponent<SimpleUISlot>();
				_uiSlots.Add(slot);
				slot.Clear();
				var itemName = DataBaseManager.IdToName(pair.itemId);
				slot.Init(string.Empty, DataBaseManager.ToSprite(itemName), Color.white);
				slot.SetCallback(pair);
			}
		}
	}

	public void StartOpen() {
		// The speed rises on every call, including during a spin, so repeated presses speed up the
		// spin in progress.
		_slideSpeed.CurrentValue += 3;
		if (_slide != null) {
			return;
		}
		// No spin is started without packs left or items to win.
		if (ActiveRecord.Count <= 0 || ActiveBalances.pairs.pairs.Length == 0) {
			return;
		}
		_slide = Slide();
		StartCoroutine(_slide);
	}

	private IEnumerator Slide() {
		SetActive(false);
		// The reward is decided before any animation; the scrolling only presents it.
		var reward = PickRandom();

		int counter = 0;
		while (counter < _slideTimes) {
			root.position -= Vector3.right * _slideSpeed.CurrentValue;
			// Past the left half-width plus slotOffset the strip jumps back and one lap is
			// counted; e.g. width 1000 wraps below -780 and restarts at -280.
			if (root.localPosition.x < -(root.rect.width / 2) - slotOffset) {
				root.localPosition = Vector3.zero - Vector3.right * slotOffset;
				counter++;
			}

			yield return null;
		}

		// Picks a slot holding the reward pair that lies right of the strip's current origin, so
		// the strip only has to keep moving left.
		var rewardSlot = FindLocalPosition(reward, root.position.x);

		while (System.Math.Abs(rewardSlot.position.x - targetDot.position.x) > 25f) {
			// Moves one twenty-fifth of the remaining gap, capped at the current speed, so the
			// strip slows as it arrives; e.g. a 400 unit gap gives a step of 16. The loop ends
			// once the gap is within 25 units.
			root.position -= Vector3.right * Mathf.Clamp(System.Math.Abs(rewardSlot.position.x - targetDot.position.x) / 25, 0, _slideSpeed.CurrentValue);
			if (root.localPosition.x < -(root.rect.width / 2) - slotOffset) {
				root.localPosition = Vector3.zero;
				Debug.Log(root.localPosition);
				counter++;
			}

			yield return null;
		}

		name.text = GALMEZA.Patterns.Base.InsertSymbol(DataBaseManager.IdToName(reward.itemId), ' ');
		// The pack count drops only after the animation ends, and the reward is added as a single
		// item.
		ActiveRecord.Count--;
		SetCount(ActiveRecord.Count);
		GALMEZA.Patterns.Singleton<DataBaseManager>.Instance.AddInventoryRecordNoLimit(new InventoryRecord(reward.itemId, 1) {
			Name = DataBaseManager.IdToName(reward.itemId)
		});
		_slideSpeed.CurrentValue = _slideSpeed.MinValue;
		takeButton.SetActive(true);
		// Clearing _slide re-enables StartOpen and ClosePanel.
		_slide = null;
		yield return null;
	}

	public void SetCount(int count) {
		if (CountText) {
			CountText.text = "x" + count;
		}
	}

	[ContextMenu("DebugPosition")]
	public void DebugPosition() {
		Debug.Log(root.position);
	}

	public Transform FindLocalPosition(PairIntFloatArray.PairIntFloat pair, float minX) {
		// Scans from index 2 and returns the first slot holding this exact pair that lies right of
		// minX, or null if there is none.
		for (int k = 2; k < _uiSlots.Count; k++) {
			var slot = _uiSlots[k];
			if (slot.OnClickData as PairIntFloatArray.PairIntFloat == pair) {
				Debug.Log("Data found" + slot.transform.position.x + " " + minX + "  " + (slot.OnClickData as PairIntFloatArray.PairIntFloat).itemId);
				if (slot.transform.position.x > minX) {
					return slot.transform;
				}
			}
		}

		return null;
	}

	public PairIntFloatArray.PairIntFloat PickRandom() {
		if (ActiveBalances == null) {
			return null;
		}

		// Chances are normalized to sum to 1 and accumulated, and the first pair whose running sum
		// reaches the random roll wins. E.g. chances 0.1 and 0.3 give running sums 0.25 and 1.0,
		// so a roll of 0.6 picks the second.
		var totalWeight = ActiveBalances.pairs.pairs.Sum(x => x.chance);
		var weightMod = 1f / (totalWeight);
		var offset = Random.value;
		float weight = 0;

		foreach (var pair in ActiveBalances.pairs.pairs) {
			weight += pair.chance * weightMod;

			if (weight < offset) {
				continue;
			}

			return pair;
		}

		return null;
	}

	public void ClosePanel() {
		if (_slide != null) {
			return;
		}
		panel.SetActive(false);
	}

	public class Pack {
		public int Id { get; set; }
		public string Name { get; set; }
		public string JsonString { get; set; }

		private PairIntFloatArray _pairs;
		/// <summary>
		/// Parsed from JsonString on first access and cached, so later changes to JsonString are
		/// not picked up.
		/// </summary>
		public PairIntFloatArray pairs {
			get {
				if (_pairs == null) {
					_pairs = JsonUtility.FromJson<PairIntFloatArray>(JsonString);
				}
				return _pairs;
			}
		}
	}

	[System.Serializable]
	public class PairIntFloatArray {
		/// <summary>
		/// Default list of five entries, each with itemId 1 and chance 0.1.
		/// </summary>
		public PairIntFloat[] pairs = new[] {
			new PairIntFloat {
				chance = 0.1f,
				itemId = 1
			},
			new PairIntFloat {
				chance = 0.1f,
				itemId = 1
			},
			new PairIntFloat {
				chance = 0.1f,
				itemId = 1
			},
			new PairIntFloat {
				chance = 0.1f,
				itemId = 1
			},
			new PairIntFloat {
				chance = 0.1f,
				itemId = 1
			}
		};

		[System.Serializable]
		public class PairIntFloat {
			public int itemId;
			public float chance;
		}
	}
}
