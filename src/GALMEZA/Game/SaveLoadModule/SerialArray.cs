/*
 * Wraps an array of saved objects in one serializable holder.
 */
using System;
using UnityEngine;

namespace GALMEZA.Game.SaveLoadModule 
{
	[Serializable]
	public class SerialArray
	{
		public SerialObject[] SerialObjects;

		public SerialArray(SerialObject[] objects)
		{
			SerialObjects = objects;
		}
	}
}
