/*
 * Shows the action button for a chosen inventory item and runs that action. The item's type comes
 * from UltimateDataService.ToItemType on its Id. That type selects a handler in ActionDictionary
 * and a label in ActionNameDictionary, and most handlers raise static events for other systems.
 * SetActive opens the menu over a clicked slot and closes it on a second click of the same item.
 * SpawnActionSlots instead fills a caller's container. DisableAndClear empties the pooled buttons,
 * detaches the menu and disables its listed behaviours.
 */
using System;
using System.Collections.Generic;
using GALMEZA.Game;
using GALMEZA.Patterns;
using UnityEngine;
using Game;
using Game.DataBase;
using Game.UI;
using static GALMEZA.Patterns.Base;
using UnityEngine.UI;
using UnityEngine.XR.WSA;

public class ContextMenuUIController : Singleton<ContextMenuUIController> 
{
    
    [SerializeField]
    private GameObject _buttonPrefab;

    [SerializeField]
    private Transform _root;

    /// <summary>
    /// Components switched on when the menu opens and off when it closes, hiding it without
    /// deactivating the object.
    /// </summary>
    [SerializeField]
    private Behaviour[] _disableComponents;

    public Vector3 SpawnOffset = new Vector3(0, 75, 0);

    /// <summary>
    /// Static, so every instance shares the selected item; DisableAndClear resets it, which lets
    /// the next click on the same item reopen the menu.
    /// </summary>
    private static InventoryRecord _activeInventoryRecord;

    public static InventoryRecord ActiveInventoryRecord
    {
        get { return _activeInventoryRecord; }
        set { _activeInventoryRecord = value; }
    }

    public static event Action<InventoryRecord> OnChooseItemHandler;
    public static event Action<InventoryRecord> OnEat;
    public static event Action<InventoryRecord> OnCallEquip;
    public static event Action<InventoryRecord> OnTakeSupply;
    public static event Action<InventoryRecord> OnBuild;
    public static event Action<InventoryRecord> OnUseFinished;
    public static event Action<InventoryRecord> OnThrow;

    /// <summary>
    /// Both dictionaries must hold the same item types, because a button is made only when this one
    /// has the type and its label is then read from ActionNameDictionary.
    /// </summary>
    private Dictionary<ItemTypes, Action<InventoryRecord>> ActionDictionary = new Dictionary<ItemTypes, Action<InventoryRecord>>()
    {
        { ItemTypes.Armour, record =>
            {
                Debug.Log("Use Armour");
                if (OnCallEquip != null) OnCallEquip(record);
            }
        },
        { ItemTypes.Destroy, record =>
            {
                DataBaseManager.Instance.RemoveInventoryRecord(record);
            }
        },
        { ItemTypes.Weapon, record =>
            {
                  if (OnCallEquip != null) OnCallEquip(record);
                Debug.Log("Use Weapon");
            }
        },
        { ItemTypes.Consumable, record =>
            {
                if (OnEat != null) OnEat(record);
                Debug.Log("Use Consumable");
            }
        },
        { ItemTypes.Constructions, record =>
            {
                if (OnBuild != null) OnBuild(record);

                // After raising OnBuild, switches the UI to the build panel so placement can be
                // accepted or cancelled.
                GameUIManager.Instance.SetActiveController( ControllerNames.BuildController );
                Debug.Log("Use Constructions");
            }
        },
        { ItemTypes.Supply, record =>
            {
                if (OnTakeSupply != null) OnTakeSupply(record);
                Debug.Log("Use Supply");
            }
        },

        { ItemTypes.Chest, record =>
            {
                   SingletonMonoBehaviour<OpenPackUIController>.Instance.Initialize(record);
                Debug.Log("Use Chest");
         
            }
        },
        { ItemTypes.Crystals, record =>
            {
                // Returns when no units are left, then takes one unit and activates a shop offer
                // with Chance 1 and ItemCount 300.
                if (record.Count <= 0)
                    return;

                record.Count--;
                ShopManager.Activate(new ShopBalance()
                {
                    Chance = 1f,
                    ItemCount = 300,
                    ShopKey = "ADS_CRYSTAL"
                });
                Debug.Log("Use Crystels");
            }
        },
    };

    public Dictionary<ItemTypes, string> ActionNameDictionary = new Dictionary<ItemTypes, string>()
    {
        { ItemTypes.Destroy, "Destroy" },
        { ItemTypes.Armour, "Equip Armour" },
        { ItemTypes.Weapon, "Equip Weapon" },
        { ItemTypes.Consumable, "Eat / Drink" },
        { ItemTypes.Constructions, "Build" },
        { ItemTypes.Supply, "Take" },
        { ItemTypes.Chest, "Open" },
        { ItemTypes.Crystals, "Crash" }

    };
    
    /// <summary>
    /// Starts closed, with no buttons, no selection and behaviours off.
    /// </summary>
    private void Awake()
    {
        DisableAndClear();
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
    
    public void SetActive(SimpleUISlot slot)
    {
        if (slot == null)
        {
            DisableAndClear();
            return;
        }

        InventoryRecord record = slot.OnClickData as InventoryRecord;

        if (record == null)
        {
            DisableAndClear();
            Debug.LogError("Not Inventory Record;");
            return;
        }

        // Clicking the item that is already open closes the menu instead of rebuilding it.
        if (_activeInventoryRecord != null && record.Id == _activeInventoryRecord.Id)
        {
            DisableAndClear();
            return;
        }

        _activeInventoryRecord = record;

        if (OnChooseItemHandler != null)
            OnChooseItemHandler(record);

        Debug.Log("ContextMenu SetActive " + record.Id);
        ItemTypes type = (ItemTypes)UltimateDataService.ToItemType(record.Id);
        // Old buttons go back to the pool first, so the menu shows only the one new button.
        SmartPool.Instance.DespawnAll(_root);
        

        if (ActionDictionary.ContainsKey(type))
        {
            var button = SmartPool.Instance.Spawn(_buttonPrefab, _root, Vector3.one);
            var view = button.GetComponent<SimpleUISlot>();
            view.Clear();
            view.Init(ActionNameDictionary[type]);

            // The action runs only while the record has units left, but OnUseFinished and the
            // USE_ITEM signal with count "1" fire either way, and the menu then closes.
            view.SetCallback(record, data =>
            {
                if (record.Count > 0)
                {
                    ActionDictionary[type](record);
                }

                if (OnUseFinished != null)
                    OnUseFinished(record);
                GameSignals.Inventory?.Fire(EventConstants.Inventory.USE_ITEM, record.Id.ToString(), "1");

                DisableAndClear();
            });
        }
        else
        {
            Debug.LogError(type + " Action Not Found!");
            DisableAndClear();
            return;
        }

        // The menu is parented to the clicked slot and raised by SpawnOffset, 75 units by default,
        // before its behaviours are switched on.
        transform.SetParent(slot.transform);
        transform.localPosition = Vector3.zero + SpawnOffset;
        transform.localScale = Vector3.one;
        SetActiveBehaviours(true);
    }

    private void SetActiveBehaviours(bool state)
    {
        foreach (var b in _disableComponents)
        {
            b.enabled = state;
        }
    }

    /// <summary>
    /// Fills a caller-supplied container instead of the menu's own root, with no toggle check,
    /// reparenting or enabling of behaviours.
    /// </summary>
    public void SpawnActionSlots(InventoryRecord record, Transform root)
    {
        if (record == null)
        {
            DisableAndClear(null,root);
            Debug.LogError("Not Inventory Record;");
            return;
        }

        _activeInventoryRecord = record;

        if (OnChooseItemHandler != null)
            OnChooseItemHandler(record);
        ItemTypes type = (ItemTypes)UltimateDataService.ToItemType(record.Id);

        Debug.Log("ContextMenu SetActive " + record.Id + " Action Type " + type);
        SmartPool.Instance.DespawnAll(root);

        CreateButton(record, type, root);

    }

    public void CreateButton(InventoryRecord record, ItemTypes type, Transform root)
    {
        if (ActionDictionary.ContainsKey(type))
        {
            var button = SmartPool.Instance.Spawn(_buttonPrefab, root, Vector3.one);
            var view = button.GetComponent<SimpleUISlot>();
            view.Clear();
            view.Init(ActionNameDictionary[type]);

            // Unlike the SetActive button, this callback leaves the buttons in place after use.
            view.SetCallback(record, data =>
            {
                if (record.Count > 0)
                {
                    ActionDictionary[type](record);
                }

                if (OnUseFinished != null)
                    OnUseFinished(record);
                GameSignals.Inventory?.Fire(EventConstants.Inventory.USE_ITEM, record.Id.ToString(), "1");
            });
        }
        else
        {
            Debug.LogError("[ContextMenu] Action Not Found!" + type);
            DisableAndClear(null, root);
        }
    }

    /// <summary>
    /// The record argument becomes the new active item, so the default null clears the selection;
    /// SetParent(null) moves the menu to the scene root.
    /// </summary>
    public void DisableAndClear(InventoryRecord record = null, Transform root = null)
    {
        if (root == null)
            root = _root;

        SmartPool.Instance.DespawnAll(root);
        _activeInventoryRecord = record;
        transform.SetParent(null);
    
        SetActiveBehaviours(false);
    }
}
