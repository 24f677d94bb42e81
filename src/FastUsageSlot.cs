/*
 * Slot whose initialize and activate overrides have empty bodies, so calling either does nothing.
 */
using Game.DataBase;
using GameItems;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GALMEZA.Game.SaveLoadModule;

public class FastUsageSlot : BaseSlot
{
    public override void InitializeSlot(int id, int count)
    {

    }

    public override void SetActive()
    {

    }
}
