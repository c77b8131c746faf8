/*
 * Save data for one minable clod: its size, pose, remaining HP and which of three prefabs shows
 * it.
 */
using System;
using UnityEngine;

namespace Fennolix.Environment.DepositData
{
	public class Clod
	{
		public enum ClodVisualType
		{
			First,
			Second,
			Third
		}
		
		public const int MaxSize = 100;

		public int Size;
		public Vector3 Position;
		public Vector3 Rotation;
		public int HP;
		public ClodVisualType VisualType;
	}
}
