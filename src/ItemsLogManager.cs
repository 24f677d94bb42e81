/*
 * Shows short-lived log entries for items gained and lost, listening to DataBaseManager's drop
 * events only while enabled. Each record becomes a pooled slot under root that shows its name,
 * count and sprite.
 */
using Game.DataBase;
using GALMEZA.Patterns;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemsLogManager : Singleton<ItemsLogManager>
{
    public static ItemsLogManager instance;
    public GameObject prefab;
    public Transform root;

    private void OnEnable()
    {
        DataBaseManager.OnGetDrop += AddLog;
        DataBaseManager.OnLooseDrop += AddLogLoosed;
    }

    private void OnDisable()
    {
        DataBaseManager.OnGetDrop -= AddLog;
        DataBaseManager.OnLooseDrop -= AddLogLoosed;
    }

    public void AddLog(int id, int count)
    {
        var entry = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(prefab);
        entry.transform.SetParent(root ? root : transform);
        entry.transform.localScale = Vector3.one;
        // Only the id is shown as text, with no sprite.
        entry.GetComponent<SimpleUISlot>().Init(id.ToString(), null, default(Color), 0f);
    }

    public void AddLog(List<InventoryRecord> list)
    {
        foreach (var rec in list)
        {
            AddLog(rec);
        }
    }
    public void AddLog(InventoryRecord rec)
    {
        var entry = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(prefab, root, Vector3.one);
        var slot = entry.GetComponent<SimpleUISlot>();
        slot.Clear();
        slot.Init(rec.Name + " x" + rec.Count, DataBaseManager.ToSprite(rec.Id), Color.white, 0.0f);

        // Released through the pool's Despawn with a second argument of 2 straight after it is
        // filled.
        AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(entry, 2);
    }

    public void AddLogLoosed(List<InventoryRecord> list)
    {
        foreach (var rec in list)
        {
            var entry = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(prefab, root, Vector3.one);
            var slot = entry.GetComponent<SimpleUISlot>();
            slot.Clear();
            // Lost entries read like "Name x3 lost. " and are tinted red plus grey, which sums to
            // (1.5, 0.5, 0.5, 2) per channel.
            slot.Init(rec.Name + " x" + rec.Count + " lost. " , DataBaseManager.ToSprite(rec.Id), Color.red + Color.grey, 0.0f);
            slot.SetTextColor(Color.red + Color.grey);
            AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(entry, 2);
        }
    }
}
