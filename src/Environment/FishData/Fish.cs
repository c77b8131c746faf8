/*
 * Save data for one fish: its home position and which prefab shows it.
 */
using UnityEngine;

namespace Fennolix.Environment.FishData
{
	public class Fish
	{
		public enum FishVisualType
		{
			Golden,
			Amphi
		}

		public Vector3 Position;
		public FishVisualType VisualType;
	}
}
