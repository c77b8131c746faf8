/*
 * Save data for a deposit: its size, density limits, position and remaining clods; the constructor
 * makes sure the clod list never starts null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fennolix.Environment.DepositData
{
	public class Deposit
	{
		public const int MaxSize = 40;
		public const float MinDensity = 0.75f;
		public const float MaxDensity = 1.5f;
		
		public int Size;
		public float Density;
		public Vector3 Position;
		public List<Clod> Clods;

		public Deposit()
		{
			Clods = new List<Clod>();
		}
	}
}
