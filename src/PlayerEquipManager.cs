/*
 * Keeps the player's equipment as a map from item definitions to their inventory records, with one
 * entry per EquipReference slot because each equip path clears the slot before adding.
 * Context-menu events and save loading feed Equip and TakeSupply, and removal goes through
 * UnequipItem. Static events report every change to listeners. Disdurable, DisdurableArmour and
 * ReduceDamage wear records down use by use, and a slot is emptied when its last unit breaks.
 */
using Game.DataBase;
using GALMEZA.Game;
using GALMEZA.Game.SaveLoadModule;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// Выбор одевания предметов
/// </summary>
public class PlayerEquipManager : SingletonMonoBehaviour<PlayerEquipManager>
{
    public EquipVisualController EquipVisualManager;
    public Dictionary<IEquipable, InventoryRecord> EquipedItems = new Dictionary<IEquipable, InventoryRecord>();
    /// <summary>
    /// Equip adds each armour record to this list, and UnequipItem removes whichever record leaves
    /// a slot.
    /// </summary>
    public List<InventoryRecord> armourDebug = new List<InventoryRecord>();


    [ContextMenu("Init")]
    void Reset()
    {
        EquipVisualManager = GetComponent<EquipVisualController>();
    }
    private void OnEnable()
    {
        ContextMenuUIController.OnCallEquip += Equip;
        ContextMenuUIController.OnTakeSupply += TakeSupply;
        SaveController.OnLoad += Load;
        if (EquipVisualManager)
        {
            // OnWeaponEquiped is static, so the visual hookup lasts only while this component is
            // enabled and is skipped if no visual controller is assigned.
            OnWeaponEquiped += EquipVisualManager.EquipWeapon;
        }
    }
    private void OnDisable()
    {
        ContextMenuUIController.OnCallEquip -= Equip;
        ContextMenuUIController.OnTakeSupply -= TakeSupply;
        SaveController.OnLoad -= Load;
        if (EquipVisualManager)
        {
            OnWeaponEquiped -= EquipVisualManager.EquipWeapon;
        }
    }
    public void Save(int slot)
    {
    }
    public void Load(int slot)
    {
        // Only records with EquipedCount above 0 are re-equipped, and IsSave true keeps Equip from
        // raising that count again or firing the inventory signal.
        var records = DataBaseManager.GameDataBase.GetRecords<InventoryRecord, InventoryRecord>(x => x.EquipedCount > 0);
        if (records == null)
            return;
        foreach (InventoryRecord item in records)
        {
            Equip(item, true);
        }
    }



    /// <summary>
    /// Raised with a null record when UnequipItem empties a slot.
    /// </summary>
    public static event Action<IEquipable, InventoryRecord> OnEquipedRecord;

    public static event Action<Weapon> OnWeaponEquiped;

    /// <summary>
    /// The bool is true on equip and false on unequip; OnSupplyEquiped follows the same rule, and
    /// OnWeaponEquiped receives null instead.
    /// </summary>
    public static event Action<Armour, bool> OnArmourEquiped;

    public static event Action<Supply, bool> OnSupplyEquiped;

    public static event Action<IEquipable, InventoryRecord> OnWeaponDurabilityChanged;



    public void Disdurable(InventoryRecord record, IEquipable equipedWeapon = null)
    {
        if (equipedWeapon == null)
            return;
        // A record at 0 durability is starting a fresh unit, so it is refilled to the item's full
        // Durability before the use is taken. Example: full Durability 3 and record 0 give 3, then
        // 2; two more uses reach 0, Count drops by one, and the next call refills to 3.
        if (record.Durability <= 0)
            record.Durability = equipedWeapon.Durability;
        record.Durability--;
        if (record.Durability <= 0)
        {
            record.Count--;
            // When the last unit breaks the slot is emptied, which also removes the record from
            // EquipedItems.
            if (record.Count <= 0)
            {
                UnequipItem(equipedWeapon.EquipReference);
            }
        }
        if (Singleton && OnWeaponDurabilityChanged != null)
            OnWeaponDurabilityChanged(equipedWeapon, record);
    }
    public void DisdurableArmour(int damage)
    {
        foreach (var littleArmour in EquipedItems.Keys)
        {
            // damage only gates the loop: every equipped armour loses its own DamageAbsorption,
            // truncated to int, from its record's durability.
            if (damage > 0)
                if (littleArmour is Armour armour)
                {
                    EquipedItems[armour].Durability -= (int)armour.DamageAbsorption;
                }
        }
    }
    public float ReduceDamage(float inputDamage, float inputPenetration)
    {
        // Penetration -1 bypasses armour entirely and 0 blocks all damage; any other value is set
        // against the summed Defense of the equipped armour.
        if (inputPenetration == -1f)
        {
            return inputDamage;
        }
        if (inputPenetration == 0f)
        {
            return 0;
        }
        Armour[] armours = EquipedItems.Keys.Select(x => x as Armour).Where(x => x != null).ToArray();
        float fullDefense = armours.Sum(x => x.Defense);
        Debug.Log("Player Defence: " + fullDefense);
        // The ratio is clamped to 0..1, so penetration at or above total defense lets full damage
        // through. Example: damage 20, penetration 5 and defense 10 give 10. With no armour, a
        // positive penetration divides to infinity and clamps to 1.
        inputDamage *= Mathf.Clamp01(inputPenetration / fullDefense);

        // disdurable
        foreach (var littleArmour in armours)
        {
            // The loop walks the armours array instead of EquipedItems, so a piece removed by
            // Disdurable does not disturb it. Each piece the remaining damage reaches wears by one
            // use and absorbs its DamageAbsorption; continuing the example, absorptions 4 then 8
            // leave 6, then -2.
            if (inputDamage > 0)
            {
                Disdurable(EquipedItems[littleArmour], littleArmour);
                inputDamage -= littleArmour.DamageAbsorption;
            }
        }

        // A negative remainder clamps to 0, so the example above returns 0; a positive value is
        // returned unchanged.
        return Mathf.Clamp(inputDamage, 0, inputDamage);
    }
    public void UpdateUIController()
    {
        foreach (var record in EquipedItems)
        {
            if (Singleton && OnEquipedRecord != null)
                OnEquipedRecord(record.Key, record.Value);
        }
    }
    public void Equip(InventoryRecord record)
    {
        // OnEnable subscribes these one-parameter overloads to the context menu events, and they
        // treat each call as a player action with IsSave false.
        Equip(record, false);
    }

    public void TakeSupply(InventoryRecord record)
    {
        TakeSupply(record, false);
    }

    /// <summary>
    /// Надеть еду
    /// </summary>
    /// <param name="record"></param>
    /// <param name="IsSave"></param>
    public void TakeSupply(InventoryRecord record, bool IsSave = false)
    {
        if (record == null)
        {
            Debug.LogWarning("Cant Equip null");
            return;
        }
        IEquipable equipedItem = null;
        ItemTypes type = DataBaseManager.IdToType(record.Id);
        Debug.Log("Equip System: Equip " + type + record.Id);
        // Only Supply items go through here; any other type logs an error and returns before
        // EquipedCount changes.
        if (type == ItemTypes.Supply)
        {
            Supply supply = DataBaseManager.BalanceDataBase.GetRecord<Supply, UltimateData>(x => x.Id == record.Id);
            equipedItem = supply;
            UnequipItem(supply.EquipReference);
            EquipedItems.Add(supply, record);
            if (supply != null)
            {
                Debug.Log("Equip System: Equip Supply " + supply);
                if (Singleton && OnSupplyEquiped != null)
                {
                    Debug.Log("OnArmourEquiped");
                    OnSupplyEquiped(supply, true);
                }
            }
        }
        else
        {
            Debug.LogError("Equip System: Unpredicted Type");
            return;
        }
        if (!IsSave)
        {
            Debug.LogError("Equip System: EquipedCount++");
            // Unlike Equip, the whole stack counts as equipped: EquipedCount is set to Count, and
            // UnequipItem resets it to 0 when the supply leaves.
            record.EquipedCount = record.Count;
        }
        if (equipedItem.EquipReference == GameItems.EquipReference.None)
        {
            Debug.LogError("Equip System: No Equip reference");
            return;
        }
        if (Singleton && OnEquipedRecord != null)
            OnEquipedRecord(equipedItem, record);
    }

    /// <summary>
    /// Equip item from inventory
    /// </summary>
    /// <param name="record"></param>
    /// <param name="IsSave"></param>
    public void Equip(InventoryRecord record, bool IsSave = false)
    {
        if (record == null)
        {
            Debug.LogWarning("Cant Equip null");
            return;
        }
        IEquipable equipedItem = null;
        ItemTypes type = DataBaseManager.IdToType(record.Id);
        Debug.Log("Equip System: Equip " + type + record.Id);
        switch (type)
        {
            case ItemTypes.Armour:
                Armour armour = DataBaseManager.BalanceDataBase.GetRecord<Armour, UltimateData>(x => x.Id == record.Id);
                equipedItem = armour;
                // Clearing the slot first keeps one item per EquipReference; the previous item's
                // record loses one equipped unit, and its removal is broadcast before the new item
                // is added.
                UnequipItem(armour.EquipReference);
                armourDebug.Add(record);
                EquipedItems.Add(armour, record);
                Debug.Log("Equip System: armour " + armour.ToString());
                if (armour != null && Singleton && OnArmourEquiped != null)
                {
                    Debug.Log("OnArmourEquiped");
                    OnArmourEquiped(armour, true);
                }
                break;
            case ItemTypes.Weapon:
                Weapon weapon = DataBaseManager.BalanceDataBase.GetRecord<Weapon, UltimateData>(x => x.Id == record.Id);
                equipedItem = weapon;
                UnequipItem(weapon.EquipReference);
                EquipedItems.Add(weapon, record);
                if (weapon != null)
                {
                    Debug.Log("Equip System: Equip Weapon " + weapon);
                    if (Singleton && OnWeaponEquiped != null)
                    {
                        Debug.Log("OnWeaponEquiped");
                        OnWeaponEquiped(weapon);
                    }
                }
                break;
            case ItemTypes.Supply:
                Supply supply = DataBaseManager.BalanceDataBase.GetRecord<Supply, UltimateData>(x => x.Id == record.Id);
                equipedItem = supply;
                UnequipItem(supply.EquipReference);
                EquipedItems.Add(supply, record);
                if (supply != null)
                {
                    Debug.Log("Equip System: Equip Supply " + supply);
                    if (Singleton && OnSupplyEquiped != null)
                    {
                        Debug.Log("OnArmourEquiped");
                        OnSupplyEquiped(supply, true);
                    }
                }
                break;

            default:
                Debug.LogError("Equip System: Unpredicted Type");
                break;
        }
        if (!IsSave)
        {
            Debug.LogError("Equip System: EquipedCount++");
            // A player action equips one more unit and fires the EQUIP_ITEM signal; loading with
            // IsSave true skips both.
            record.EquipedCount++;
            GameSignals.Inventory?.Fire(EventConstants.Inventory.EQUIP_ITEM, record.Id.ToString(), string.Empty);
        }          
        if (equipedItem.EquipReference == GameItems.EquipReference.None)
        {
            Debug.LogError("Equip System: No Equip reference");
            return;
        }
        // A record still at 0 durability starts with the item's full Durability; items without a
        // slot returned above and get neither this nor the broadcast.
        if (record.Durability == 0)
            record.Durability = equipedItem.Durability;
        if (Singleton && OnEquipedRecord != null)
            OnEquipedRecord(equipedItem, record);

    }
    public void UnequipItem(GameItems.EquipReference equipReference)
    {
        // If the slot is empty nothing happens. Otherwise the record loses one equipped unit and
        // leaves both collections, and listeners get a null record before the type-specific event.
        IEquipable keyToRemove = EquipedItems.Keys.FirstOrDefault(x => x.EquipReference == equipReference);
        if (keyToRemove != null)
        {
            EquipedItems[keyToRemove]._equipedCount--;
            InventoryRecord removedRecord = EquipedItems[keyToRemove];
            armourDebug.Remove(EquipedItems[keyToRemove]);
            EquipedItems.Remove(keyToRemove);
            if (Singleton && OnEquipedRecord != null)
                OnEquipedRecord(keyToRemove, null);
            Weapon weapon = keyToRemove as Weapon;
            Armour armour = keyToRemove as Armour;
            Supply supply = keyToRemove as Supply;
            if (armour != null && Singleton && OnArmourEquiped != null)
            {
                OnArmourEquiped(armour, false);
            }
            if (supply != null)
            {
                if (Singleton && OnSupplyEquiped != null)
                {
                    OnSupplyEquiped(supply, false);
                }
                // A supply releases its whole stack, matching TakeSupply setting EquipedCount to
                // Count.
                removedRecord._equipedCount = 0;
            }
            if (weapon != null && Singleton && OnWeaponEquiped != null)
                OnWeaponEquiped(null);
        }
    }
}
