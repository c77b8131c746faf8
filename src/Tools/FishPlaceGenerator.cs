/*
 * Finds fish spots on low terrain. Rays are cast from height 1000 at random points, limited to
 * 1500 units and to the Terrain layer, and retried until one hits below height 57. Each fish goes
 * 1 unit above that hit with a random visual type. One overload returns a single fish; the other
 * repeats the same search count times and returns a list.
 */
using System.Collections.Generic;
using UnityEngine;
using Fennolix.Environment.FishData;
using Random = UnityEngine.Random;

namespace Fennolix.Tools
{
    public class FishPlaceGenerator
    {
        public const int MinFishCount = 200;
        public const int MaxFishCount = 400;
     
        public static Fish Generate(int worldSize)
        {
            Fish fish = new Fish();

            RaycastHit hit;
            Vector3 down = Vector3.down;
            var position = new Vector3(Random.Range(-worldSize / 2, worldSize / 2), 1000,
                Random.Range(-worldSize / 2, worldSize / 2));
            var isAccept = false;

            do
            {
                position = new Vector3(Random.Range(-worldSize / 2, worldSize / 2), 1000,
                    Random.Range(-worldSize / 2, worldSize / 2));
                // A miss leaves isAccept false, so a ray that hits no terrain also triggers a new
                // random point.
                if (Physics.Raycast(position, down, out hit, 1500, 1 << LayerMask.NameToLayer("Terrain")))
                {
                    if (hit.point.y < 57)
                    {
                        isAccept = true;

                        var fishTypes = System.Enum.GetValues(typeof(Fish.FishVisualType));
                        // Integer Random.Range(0, Length) excludes the upper bound, so each enum
                        // value has an equal chance.
                        var fishType = (Fish.FishVisualType) fishTypes.GetValue(Random.Range(0, fishTypes.Length));

                        fish = new Fish()
                        {
                            Position = new Vector3(hit.point.x, hit.point.y + 1f, hit.point.z),
                            VisualType = fishType
                        };
                    }
                    else
                    {
                        isAccept = false;
                    }
                }
            } while (!isAccept);

            return fish;
        }

        /// <summary>
        /// Returns exactly count fish; a count of zero or less gives an empty list.
        /// </summary>
        public static List<Fish> Generate(int worldSize, int count)
        {
            Debug.Log("GENERATE FISH WITH WORLD SIZE: " + worldSize);

            List<Fish> fishes = new List<Fish>();
            RaycastHit hit;
            Vector3 down = Vector3.down;
            var position = new Vector3(Random.Range(-worldSize / 2, worldSize / 2), 1000,
                Random.Range(-worldSize / 2, worldSize / 2));

            for (int i = 0; i < count; i++)
            {
                // Reset for every fish, so each one runs its own search until accepted.
                var isAccept = false;
                do
                {
                    position = new Vector3(Random.Range(-worldSize / 2, worldSize / 2), 1000,
                        Random.Range(-worldSize / 2, worldSize / 2));
                    if (Physics.Raycast(position, down, out hit, 1500, 1 << LayerMask.NameToLayer("Terrain")))
                    {
                        if (hit.point.y < 57)
                        {
                            isAccept = true;
                            var fishTypes = System.Enum.GetValues(typeof(Fish.FishVisualType));
                            var fishType = (Fish.FishVisualType) fishTypes.GetValue(Random.Range(0, fishTypes.Length));

                            fishes.Add(new Fish()
                            {
                                Position = new Vector3(hit.point.x, hit.point.y + 1f, hit.point.z),
                                VisualType = fishType
                            });
                        }
                        else
                        {
                            isAccept = false;
                        }
                    }
                } while (!isAccept);
            }

            return fishes;
        }
    }
}
