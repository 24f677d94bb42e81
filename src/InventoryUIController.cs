// The inventory grid of the inventory tab. It shows one slot for each inventory record and
// opens the item's context menu when a slot is clicked; it is rebuilt when items come in or are used.
using System;
using System.Collections.Generic;
using System.Linq;
using Game.DataBase;
using GALMEZA.Game;
using UnityEngine;

public class InventoryUIController : UIController
{
    [SerializeField]
    private SimpleUISlot _slotPrefab;
    [SerializeField]
    private Transform _root;

    private readonly List<SimpleUISlot> _slots = new List<SimpleUISlot>();

    private void OnEnable()
    {
        DataBaseManager.OnGetDrop += OnDrop;
        ContextMenuUIController.OnUseFinished += OnUseFinished;
        UpdateSlots();
    }

    private void OnDisable()
    {
        DataBaseManager.OnGetDrop -= OnDrop;
        ContextMenuUIController.OnUseFinished -= OnUseFinished;
    }

    private void OnDrop(List<InventoryRecord> records)
    {
        UpdateSlots();
    }

    private void OnUseFinished(InventoryRecord record)
    {
        UpdateSlots();
    }

    public void UpdateSlots()
    {
        AutoSingletonMonoBehaviour<SmartPool>.Instance.DespawnAll(_root);
        _slots.Clear();
        foreach (var record in DataBaseManager.GameDataBase.GetCachedTableOrCreate<InventoryRecord>().Where(x => x.Count > 0))
        {
            var slot = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(_slotPrefab.gameObject, _root, Vector3.one).GetComponent<SimpleUISlot>();
            slot.Init(record.Count.ToString(), DataBaseManager.ToSprite(record.Id), Color.white);
            slot.SetCallback(record, obj => GALMEZA.Patterns.Singleton<ContextMenuUIController>.Instance.SetActive(slot));
            _slots.Add(slot);
        }
    }

    public SimpleUISlot GetSlot(Func<SimpleUISlot, bool> predicate)
    {
        return _slots.FirstOrDefault(predicate);
    }
}
