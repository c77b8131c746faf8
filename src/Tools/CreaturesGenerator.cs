/*
 * Places a single creature on ground that is not ocean. It casts rays down from height 1000 at
 * random points in the world square, retrying while the hit is tagged Ocean. The creature's
 * position is the hit point raised by 0.2, and its type comes from GetRandomWorldAnimalType.
 */
using UnityEngine;
using Fennolix.Environment;
using Fennolix.Environment.Animals;
using Random = UnityEngine.Random;

namespace Fennolix.Tools
{
    public class CreaturesGenerator
    {
        public const int MinCreaturesCount = 40;
        public const int MaxCreaturesCount = 100;

        /// <summary>
        /// Always returns Snake, so every creature this class generates is a snake.
        /// </summary>
        private static CreatureModel.CreatureType GetRandomWorldAnimalType()
        {
            return CreatureModel.CreatureType.Snake;
        }
        
        public static CreatureInWorld Generate(int worldSize)
        {
            var creature = new CreatureInWorld();

            RaycastHit hit;
            var down = Vector3.down;
            var position = new Vector3(Random.Range(-worldSize / 2, worldSize / 2), 1000,
                Random.Range(-worldSize / 2, worldSize / 2));
            var isOcean = false;

            // If a ray hits nothing, the loop ends and the CreatureInWorld created at the top is
            // returned unchanged.
            do
            {
                isOcean = false;
                if (Physics.Raycast(position, down, out hit))
                {
                    if (hit.collider.tag == "Ocean")
                    {
                        isOcean = true;
                        position = new Vector3(Random.Range(-worldSize / 2, worldSize / 2), 1000,
                            Random.Range(-worldSize / 2, worldSize / 2));
                    }
                    else
                    {
                        isOcean = false;
                        int isWall = Random.Range(1, 100) > 50 ? 3 : 0;
                        var rot = isWall == 0
                            ? Quaternion.FromToRotation(Vector3.right, hit.normal).eulerAngles
                            : Quaternion.FromToRotation(Vector3.up, hit.normal).eulerAngles;
                        // The 0.2 lift keeps the creature just above the surface the ray hit.
                        Vector3 placePosition = new Vector3(hit.point.x, hit.point.y + 0.2f, hit.point.z);

                        creature = new CreatureInWorld()
                        {
                            Position = placePosition,
                            CreatureType = GetRandomWorldAnimalType()
                        };
                        position = new Vector3(Random.Range(-worldSize / 2, worldSize / 2), 1000,
                            Random.Range(-worldSize / 2, worldSize / 2));
                    }
                }
            } while (isOcean);

            return creature;
        }
    }
}
