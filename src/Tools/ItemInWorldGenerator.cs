/*
 * Places a single item on ground that is not ocean. Rays from height 1000 at random points are
 * retried while they hit a collider tagged Ocean. The item goes 0.2 above the hit and is turned to
 * follow the surface normal.
 */
using Fennolix.Environment;
using Fennolix.Environment.Common;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Fennolix.Tools
{
    public static class ItemInWorldGenerator
    {
        public const int MinItemInWorldCount = 200;
        public const int MaxItemInWorldCount = 400;
        
        public static ItemInWorld Generate(int worldSize)
        {
            var itemInWorld = new ItemInWorld();

            RaycastHit hit;
            var down = Vector3.down;
            var position = new Vector3(Random.Range(-worldSize / 2, worldSize / 2), 1000,
                Random.Range(-worldSize / 2, worldSize / 2));
            var isOcean = false;

            // If a ray hits nothing, the loop ends and the ItemInWorld created at the top is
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
                        // Rolls of 51 to 99 give item id 3 and 1 to 50 give id 0, so the two ids
                        // come up on 49 and 50 of 99 rolls.
                        int itemId = Random.Range(1, 100) > 50 ? 3 : 0;
                        // For id 0 the rotation turns the item's right axis onto the surface
                        // normal, and for id 3 its up axis; Rotation stores the Euler angles of
                        // that turn.
                        var rot = itemId == 0
                            ? Quaternion.FromToRotation(Vector3.right, hit.normal).eulerAngles
                            : Quaternion.FromToRotation(Vector3.up, hit.normal).eulerAngles;

                        Vector3 placePosition = new Vector3(hit.point.x, hit.point.y + 0.2f, hit.point.z);

                        itemInWorld = new ItemInWorld()
                        {
                            Position = placePosition,
                            Rotation = rot,
                            ItemId = itemId
                        };
                        position = new Vector3(Random.Range(-worldSize / 2, worldSize / 2), 1000,
                            Random.Range(-worldSize / 2, worldSize / 2));
                    }
                }
            } while (isOcean);

            return itemInWorld;
        }
    }
}
