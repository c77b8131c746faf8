/*
 * Save data for one fungus: its position, its type, and whether it is joint.
 */
using UnityEngine;

namespace Fennolix.Environment.ForestData
{
	public class Fungus
	{
		public enum FungusType
		{
			White,
			Purple
		}

		public bool IsJoint;
		public Vector3 Position;
		public FungusType Type;
	}
}
