/*
 * Logs to the Unity console how assigning and combining static event delegates behaves. Delegates
 * are immutable, so a copy taken before a later += keeps its old invocation list.
 */
using System;
using UnityEngine;

namespace GALMEZA.Tests
{
	public class ActionTest : MonoBehaviour
	{
		public static event System.Action _act1 = delegate
		{
			UnityEngine.Debug.Log("act1");
		};

		public static event System.Action _act2 = delegate
		{
			UnityEngine.Debug.Log("act2");
		};

		public static event System.Action _act3 = delegate
		{
			UnityEngine.Debug.Log("act3");
		};

		public void OnEnable()
		{
			_act1 = _act2;
		}

		/// <summary>
		/// The first run logs "|ACT 1|", act2, "|ACT 2|", act2, act3. On the second run _act1 has
		/// copied the combined list, so it logs act2, act3, and _act2 logs act2, act3, act3.
		/// </summary>
		[ContextMenu("Call")]
		public void Call()
		{
			_act1 = _act2;
			_act2 += _act3;
			UnityEngine.Debug.Log("|ACT 1|");
			_act1();
			UnityEngine.Debug.Log("|ACT 2|");
			_act2();
		}
	}
}
