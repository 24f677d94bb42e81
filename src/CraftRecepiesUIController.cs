// The recipe list of the craft tab: the recipes of the active workbench (none: the hand recipes),
// one slot a recipe; a slot click shows the recipe in the craft panel.
using System.Collections.Generic;
using System.Linq;
using Game.DataBase;
using GALMEZA.Patterns;
using UnityEngine;

public class CraftRecepiesUIController : MonoBehaviour
{
    [SerializeField]
    private SimpleUISlot _slotPrefab;
    [SerializeField]
    private Transform _root;

    /// <summary>
    /// Slots made by the last CreateSlots; each call destroys and rebuilds them.
    /// </summary>
    private readonly List<SimpleUISlot> _slots = new List<SimpleUISlot>();

    public CraftPivot[][] Recipes { get; private set; }

    public void CreateSlots()
    {
        var manager = Singleton<CraftManager>.Instance;
        // With a workbench, the type of its first WbStates entry picks the recipes; without one, 0
        // picks the hand recipes.
        int wbType = manager.ActiveWorkbench ? (byte)manager.ActiveWorkbench.WbStates[0].Type : 0;
        int level = (int)SingletonMonoBehaviour<PlayerLevelManager>.Instance.CurrentLevel;

        // Pivots sharing a RecepieId form one recipe, and groups keep the order of first
        // appearance. For example, pivots with ids 3, 5, 3 give two recipes: [3, 3] and [5].
        Recipes = manager.GetAvalibleRecepies(wbType).GroupBy(x => x.RecepieId).Select(x => x.ToArray()).ToArray();

        // The check skips slots whose objects were already destroyed.
        foreach (var slot in _slots)
            if (slot) Destroy(slot.gameObject);
        _slots.Clear();

        // Without a prefab, Recipes is still refreshed but no slot is made.
        if (_slotPrefab == null)
            return;

        foreach (var recipe in Recipes)
        {
            var slot = Instantiate(_slotPrefab);
            slot.transform.SetParent(_root, false);
            // The group's first pivot stands for the whole recipe in name, icon and level gate.
            slot.Init(DataBaseManager.IdToName(recipe[0].ResultId), DataBaseManager.ToSprite(recipe[0].ResultId), Color.white);
            // Recipes above the player's level still get a slot, but it cannot be clicked.
            slot.SetInteractable(recipe[0].PlayerLevel <= level);
            slot.SetCallback(recipe, x => Select((CraftPivot[])x));
            _slots.Add(slot);
        }
    }

    public void Select(CraftPivot[] recipe)
    {
        // The whole group goes to the panel, which loads the craft records by its first pivot's
        // RecepieId.
        Singleton<CraftManager>.Instance.PanelUiController.SetCraftInfo(recipe);
    }
}
