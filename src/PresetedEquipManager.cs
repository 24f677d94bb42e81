/*
 * Gives an AI agent a random weapon at Start. It builds the list of weapon definitions, shows the
 * chosen one through the visual controller and copies its range, damage and penetration into the
 * agent's Data.
 */
using Game.DataBase;
using GALMEZA.Patterns;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GALMEZA.Game.AI;
using CnControls;
using VacuumShaders.CurvedWorld;
using Game.Fishing;
using System;

/// <summary>
/// Выбор надеваемого оружия у ИИ
/// </summary>
public class PresetedEquipManager : MonoBehaviour
{
    public EquipVisualController _VisualController;
    public SmartAI _aiToSetup;

    public List<Weapon> allWeapons;

    [ContextMenu("Init")]
    public void Reset()
    {
        _VisualController = GetComponent<EquipVisualController>();
        _aiToSetup = GetComponent<SmartAI>();
        Initialize();
    }

    private void Start()
    {
        Initialize();
        Equip();
    }

    public void Initialize()
    {
        // Only rows whose id maps to the Weapon type are kept, even though the table is read as
        // Weapon.
        allWeapons = DataBaseManager.BalanceDataBase.GetTable<Weapon, UltimateData>().Where(x => DataBaseManager.IdToType(x.Id) == ItemTypes.Weapon).ToList();
    }

    /// <summary>
    /// Надеть рандомное оружие
    /// </summary>
    [ContextMenu("Equip Random")]
    public void Equip()
    {
        Weapon weapon = allWeapons.PeekRandom();
        _VisualController.EquipWeapon(weapon);
        _aiToSetup.Data.AttackDistance = weapon.AttackRange;
        // Damage and penetration are truncated to int; for example, Damage 7.9 becomes 7 damage
        // scores.
        _aiToSetup.Data.DamageScores = (int)weapon.Damage;
        _aiToSetup.Data.DefensePenetration = (int)weapon.DefensePenetration;
    }
}
