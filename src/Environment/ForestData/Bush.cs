using UnityEngine;

namespace Fennolix.Environment.ForestData
{
	/// <summary>
	/// Saved bush: HP is worn down by chopping; HasBerries toggles the berry visual.
	/// </summary>
	public class Bush
	{
		public const int MaxHP = 50;
		
		public Vector3 Position;
		public int HP;
		public bool HasBerries;
	}
}
