/*
 * Save data for a forest: size and density limits, position, and its trees, bushes, funguses and
 * animals. The constructor creates all four lists, so they start empty rather than null.
 */
using System.Collections.Generic;
using UnityEngine;
using Fennolix.Environment.Animals;

namespace Fennolix.Environment.ForestData
{
	public class Forest
	{
		public const int MaxSize = 80;
		public const float MinDensity = 0.65f;
		public const float MaxDensity = 1.5f;
		
		public int Size;
		public float Density;
		public Vector3 Position;
		public List<Tree> Trees;
		public List<Bush> Bushes;
		public List<Fungus> Funguses;
		public List<CreatureInWorld> Animals;


		public Forest()
		{
			Trees = new List<Tree>();
			Bushes = new List<Bush>();
			Funguses = new List<Fungus>();
			Animals = new List<CreatureInWorld>();
		}
	}
}
