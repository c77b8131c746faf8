using UnityEngine;
using Fennolix.Environment.WellData;
using Fennolix.SavingSystem;

namespace Fennolix.Environment.Common
{
	public class WorldEvolution : MonoBehaviour
	{
		/// <summary>
		/// Sets every well in the current save to a full water level, Well.MaxWaterLevel.
		/// </summary>
		public void FillWells()
		{
			SavingManager.Instance.SaveData.CurrentWorld.Wells.ForEach(x => x.WaterLevel = Well.MaxWaterLevel);
		}
	}
}
