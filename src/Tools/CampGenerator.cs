/*
 * Builds one random camp. It finds a spot by casting rays straight down from random points over
 * the world square until a hit is not tagged Ocean. It then fills the camp with skeletons, zombies
 * and camp devices, scattered around that spot by ObjectLander.LandObject. Every scattered object
 * uses the spread size * Density and is dropped if LandObject returns null or the point lies below
 * height 60.
 */
using Fennolix.Environment.Animals;
using Fennolix.Environment.CampData;
using Fennolix.Environment;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Fennolix.Tools
{
    public class CampGenerator
    {
        public const int MinCampCount = 5;
        public const int MaxCampCount = 10;

        /// <summary>
        /// Each of these is compared against Random.Range(1, CampEvolutionAppearChance), and the
        /// integer overload gives 1 to 99, so a cauldron comes up on about 20 of 99 rolls and an
        /// anvil on about 10 of 99.
        /// </summary>
        public const int CauldronChance = 20;
        public const int AnvilChance = 10;
        public const int CampEvolutionAppearChance = 100;

        public static Camp Generate(int worldSize)
        {
            var camp = new Camp();

            RaycastHit hit;
            var down = Vector3.down;
            // Integer Random.Range excludes the upper bound, so for a world size of 2400 each
            // coordinate falls in -1200 to 1199; rays start at height 300.
            var position = new Vector3(Random.Range(-worldSize / 2, worldSize / 2), 300,
                Random.Range(-worldSize / 2, worldSize / 2));
            var isOcean = false;

            // Retries only when the ray hits an Ocean collider; if the ray hits nothing, the loop
            // ends and camp.Position keeps its value from the Camp constructor.
            do
            {
                isOcean = false;
                if (Physics.Raycast(position, down, out hit))
                {
                    if (hit.collider.tag == "Ocean")
                    {
                        isOcean = true;
                        position = new Vector3(Random.Range(-worldSize / 2, worldSize / 2), 300,
                            Random.Range(-worldSize / 2, worldSize / 2));
                    }
                    else
                    {
                        isOcean = false;
                        camp.Position = hit.point;
                    }
                }
            } while (isOcean);

            var size = Random.Range(Camp.MinSize, Camp.MaxSize);
            camp.Density = Random.Range(Camp.MinDensity, Camp.MaxDensity);
            LandedValue landedValue = null;

            // Each pass adds one creature and then lands a campfire. A failed creature landing
            // skips the rest of the pass. Each pass replaces Campfire, Cauldron and Anvil, so only
            // the last ones set remain.
            for (int i = 0; i < size; i++)
            {
                // A roll of 51 to 100 gives a skeleton and 1 to 50 a zombie, an even split.
                var val = Random.Range(1, 101);

                if (val > 50)
                {
                    landedValue = ObjectLander.LandObject(camp.Position, size * camp.Density);
                    if (landedValue == null || landedValue.Position.y < 60)
                        continue;
                    camp.Creatures.Add(new CreatureInWorld()
                        {CreatureType = CreatureModel.CreatureType.Skeleton, Position = landedValue.Position});
                }
                else
                {
                    landedValue = ObjectLander.LandObject(camp.Position, size * camp.Density);
                    if (landedValue == null || landedValue.Position.y < 60)
                        continue;
                    camp.Creatures.Add(new CreatureInWorld()
                        {CreatureType = CreatureModel.CreatureType.Zombie, Position = landedValue.Position});
                }

                var isLanded = false;
                // Unlike the other placements, the campfire is retried until LandObject returns a
                // point at height 60 or above, so any pass that reaches here sets a campfire.
                while (!isLanded)
                {
                    landedValue = ObjectLander.LandObject(camp.Position, size * camp.Density);
                    if (landedValue == null || landedValue.Position.y < 60)
                        isLanded = false;
                    else
                        isLanded = true;
                }

                camp.Campfire = new CampDevice()
                {
                    DeviceType = CampDevice.CampDeviceType.Campfire, Position = landedValue.Position
                };

                if (Random.Range(1, CampEvolutionAppearChance) <= CauldronChance)
                {
                    landedValue = ObjectLander.LandObject(camp.Position, size * camp.Density);
                    if (landedValue == null || landedValue.Position.y < 60)
                        continue;
                    camp.Cauldron = new CampDevice()
                        {DeviceType = CampDevice.CampDeviceType.Cauldron, Position = landedValue.Position};
                }

                if (Random.Range(1, CampEvolutionAppearChance) <= AnvilChance)
                {
                    landedValue = ObjectLander.LandObject(camp.Position, size * camp.Density);
                    if (landedValue == null || landedValue.Position.y < 60)
                        continue;
                    camp.Anvil = new CampDevice()
                        {DeviceType = CampDevice.CampDeviceType.Anvil, Position = landedValue.Position};
                }
            }

            return camp;
        }
    }
}
