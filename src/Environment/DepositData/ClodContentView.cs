/*
 * Reveals the pre-placed drops of a broken clod: stone pieces scaled by the value passed in, plus
 * random ore next to the first three. Every drop it activates is registered with the current
 * world's ItemsInWorldHolder.
 */
using System.Collections.Generic;
using UnityEngine;
using Fennolix.InventorySystem;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.Environment.DepositData
{
	public class ClodContentView : MonoBehaviour
	{
		private const int MinDropCount = 1;
		private const int CoalChance = 20;
		private const int IronOreChance = 15;
		private const int SilverOreChance = 10;
		private const int MagneticOreChance = 5;
		
		[SerializeField]
		private List<ItemObjectView> StoneDrop;
		[SerializeField]
		private List<ItemObjectView> CoalDrop;
		[SerializeField]
		private List<ItemObjectView> IronOreDrop;
		[SerializeField]
		private List<ItemObjectView> SilverOreDrop;
		[SerializeField]
		private List<ItemObjectView> MagneticOreDrop;
		
		public void ShowDrop(int hp)
		{	
			// One stone per 15 points, capped at StoneDrop.Count and raised to at least one. For
			// example, 100 gives 6, or 5 if only five stones exist, and 10 gives 0, which becomes
			// 1. StoneDrop therefore needs at least one entry.
			int stoneDropCount = hp/15 < StoneDrop.Count ? hp/15 :  StoneDrop.Count;
			if(stoneDropCount < MinDropCount)stoneDropCount = MinDropCount;
			Mathf.Clamp(stoneDropCount, MinDropCount, 5);
			for(int i = 0; i < stoneDropCount; i++)
			{
				StoneDrop[i].gameObject.SetActive(true);
				WorldSaveRepository.GetCurrentWorld().ItemsInWorldHolder.AddItemInWorld(StoneDrop[i]);
				// Only the first three stone slots roll for ore, so each ore list needs as many
				// entries as the stones used, up to three.
				if (i < 3)
				{
					// The int Random.Range returns 1 to 99, so coal shows on 20 of 99 rolls; each
					// ore is rolled on its own.
					if( Random.Range(1, 100) <= CoalChance)
					{
						CoalDrop[i].gameObject.SetActive(true);
						WorldSaveRepository.GetCurrentWorld().ItemsInWorldHolder.AddItemInWorld(CoalDrop[i]);
					}
					if( Random.Range(1, 100) <= IronOreChance)
					{
						IronOreDrop[i].gameObject.SetActive(true);
						WorldSaveRepository.GetCurrentWorld().ItemsInWorldHolder.AddItemInWorld(IronOreDrop[i]);
					}
					if( Random.Range(1, 100) <= SilverOreChance)
					{
						SilverOreDrop[i].gameObject.SetActive(true);
						WorldSaveRepository.GetCurrentWorld().ItemsInWorldHolder.AddItemInWorld(SilverOreDrop[i]);
					}
					if( Random.Range(1, 100) <= MagneticOreChance)
					{
						MagneticOreDrop[i].gameObject.SetActive(true);
						WorldSaveRepository.GetCurrentWorld().ItemsInWorldHolder.AddItemInWorld(MagneticOreDrop[i]);
					}
				}
			}
		}
	}
}
