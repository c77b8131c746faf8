/*
 * Serializable well data holding a position and a water level; Drink lowers the level but stops at
 * zero, so level 5 minus 10 gives 0.
 */
using UnityEngine;

namespace Fennolix.Environment.WellData
{
    [System.Serializable]
    public class Well
    {
        public const int MaxWaterLevel = 100;
        public const int DrinkEffect = 10;
        
        public Vector3 Position;
        public int WaterLevel;

        public void Drink(int waterCount)
        {
            WaterLevel = WaterLevel - waterCount > 0 ? 
                WaterLevel - waterCount : 0;
        }
    }
}
