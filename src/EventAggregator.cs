/*
 * Collects events from the craft, player, inventory and attack signals into one map of event key
 * to latest value. It re-fires each key on its own signal so listeners can react. Craft, inventory
 * and attack events are keyed by action plus ID, while player events and ReportEvent calls use the
 * action name alone. A new event replaces the previous value for its key instead of adding to it.
 */
using System;
using System.Collections.Generic;
using Zenject;

public class EventAggregator
{
	private CraftSignal _craft;
	private PlayerSignal _player;
	private InventorySignal _inventory;
	private AttackSignal _attack;
	private EventAggregatorSignal _mySignal;

	private Dictionary<string, string> _recievedEvents = new Dictionary<string, string>();

	private EventAggregator(
		EventAggregatorSignal eventSignal, CraftSignal craft, PlayerSignal player, InventorySignal inventory, AttackSignal attack)
	{
		_craft = craft;
		_player = player;
		_mySignal = eventSignal;
		_inventory = inventory;
		_attack = attack;

		_craft.Listen(OnCraftEventRecieved);
		_player.Listen(OnEventRecieved);
		_inventory.Listen(OnInventoryRecieved);
		_attack.Listen(OnAttackRecieved);
		GameSignals.Set(this, craft, player, inventory, attack);
	}

	/// <summary>
	/// Replaces the map with a copy of the given one, so later changes to the caller's dictionary
	/// don't reach it; GetRecievedEvents likewise returns a copy.
	/// </summary>
	public void SetRecievedEvents(Dictionary<string,string> events)
	{
		_recievedEvents = new Dictionary<string, string>(events);
	}

	public Dictionary<string, string> GetRecievedEvents()
	{
		return new Dictionary<string, string>(_recievedEvents);
	}

	public void ReportEvent(string eventName)
	{
		OnEventRecieved(eventName, String.Empty);
	}

	public void ReportEvent(string eventName, string value)
	{
		OnEventRecieved(eventName, value);
	}

	private void OnEventRecieved(string action, string value)
	{
		if (_recievedEvents.ContainsKey(action))
		{
			_recievedEvents[action] = value;
		}
		else
		{
			_recievedEvents.Add(action, value);
		}
		// The fired name is the composed key: craft action "CompleteCraft" with item "12" fires
		// "CompleteCraft12".
		_mySignal.Fire(action);
	}

	private void OnCraftEventRecieved(string action, string itemID, string count)
	{
		OnEventRecieved(action + itemID, count);
	}

	private void OnInventoryRecieved(string action, string itemID, string count)
	{
		OnEventRecieved(action + itemID, count);
	}

	/// <summary>
	/// Stores the weapon ID as the value: action "Attack" with target "5" and weapon "9" records
	/// "Attack5" = "9".
	/// </summary>
	private void OnAttackRecieved(string action, string targetID, string weaponID)
	{
		OnEventRecieved(action + targetID, weaponID);
	}

	public bool IsEventRecived(string eventName)
	{
		return _recievedEvents.ContainsKey(eventName);
	}

	public string GetEventValue(string eventName)
	{
		// An absent key reads as "0", the same as an event whose stored value is "0".
		return IsEventRecived(eventName) ? _recievedEvents[eventName] : "0";
	}
}

public static class EventConstants
{
	public class Craft
	{
		public const string CRAFT_OBJECT = "CompleteCraft";
		public const string CANCEL_CRAFT = "CancelCraft";
		public const string ADD_WORKBENCH = "AddWorkbench";
		public const string REMOVE_WORKBENCH = "RemoveWorkbench";
	}
	public class Player
	{
		public const string GET_LEVEL = "GetLevel";
		public const string INVENTORY_ADD = "InventoryAdd";
		public const string PLACE_ITEM = "PlaceItem";
		/// <summary>
		/// Holds the same string as Inventory.EQUIP_ITEM, so both constants name one event.
		/// </summary>
		public const string EQUIP_ITEM = "EquipItem";
		public const string EAT = "Eat";
		public const string SLEEP = "Sleep";
		public const string TAME = "Tame";
		public const string MADNESS = "Madness";
		public const string FEED = "Feed";
	}
	public class Inventory
	{
		public const string GET_ITEM = "GetItem";
		public const string USE_ITEM = "UseItem";
		public const string EQUIP_ITEM = "EquipItem";
	}
	public class Attack
	{
		public const string ATTACK = "Attack";
	}
	public class UI
	{
		public const string OPEN_MENU = "OpenMenu";
	}
}
