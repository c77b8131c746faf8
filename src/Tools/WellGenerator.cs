using System;
using UnityEngine;
using Fennolix.Environment.WellData;

namespace Fennolix.Tools
{
    public class WellGenerator
    {
        public const int MinWellCount = 5;
        public const int MaxWellCount = 15;
        
        public static Well Generate(int worldSize)
        {
            Well well = new Well();
            Vector3 direction = Vector3.down;
            // The coordinates use the int division worldSize / 2 and Random.Range's int overload, so
            // positions are whole numbers in [-worldSize/2, worldSize/2). For example, worldSize
            // 1000 gives -500 to 499.
            Vector3 origin = new Vector3(UnityEngine.Random.Range(-worldSize / 2, worldSize / 2), 1000,
                UnityEngine.Random.Range(-worldSize / 2, worldSize / 2));
            
            bool isOcean = false;
            do
            {
                // When the ray hits nothing, the loop ends and the well has no position set.
                isOcean = false;
                if (Physics.Raycast(origin, direction, out RaycastHit hit))
                {
                    // Ocean hits are rejected by tag and the point is drawn again, so this loop
                    // only ends on a non-Ocean hit or a miss.
                    if (hit.collider.tag == "Ocean")
                    {
                        isOcean = true;
                        origin = new Vector3(UnityEngine.Random.Range(-worldSize / 2, worldSize / 2), 1000,
                            UnityEngine.Random.Range(-worldSize / 2, worldSize / 2));
                    }
                    else
                    {
                        isOcean = false;
                        well.Position = hit.point;
                        well.WaterLevel = Well.MaxWaterLevel;
                    }
                }
            } while (isOcean);
            
            return well;
        }
    }
}
