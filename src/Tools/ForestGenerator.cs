/*
 * Generates forests. A centre is found by casting rays down from height 300 at random points until
 * the hit is not tagged Ocean. A random number of slots are then filled with trees, fungi or
 * bushes scattered around the centre by ObjectLander.LandObject, and each slot has a small extra
 * chance of a pig or duck. Any landing that is null or lies below height 60 is dropped. The Add
 * methods place one extra item of a kind around an existing forest and return null when landing
 * fails, so callers must check for null.
 */
using Fennolix.Environment.Animals;
using Fennolix.Environment;
using UnityEngine;
using Fennolix.Environment.ForestData;
using Random = UnityEngine.Random;

namespace Fennolix.Tools
{
    public class ForestGenerator
    {
        public const int MinForestCount = 30;
        public const int MaxForestCount = 80;

        /// <summary>
        /// AnimalChance is compared against Random.Range(1, 100), which yields 1 to 99, so about 5
        /// of 99 slots try to add an animal.
        /// </summary>
        public const int AnimalChance = 5;
        public const int PigChance = 30;
        public const int FungusEvolutionAppearChance = 20;
        public const int BushEvolutionAppearChance = 20;

        public static Forest Generate(int worldSize)
        {
            var forest = new Forest();

            RaycastHit hit;
            var down = Vector3.down;
            var position = new Vector3(Random.Range(-worldSize / 2, worldSize / 2), 300,
                Random.Range(-worldSize / 2, worldSize / 2));
            var isOcean = false;

            // If a ray hits nothing, the loop stops and forest.Position keeps its default from the
            // Forest constructor.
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
                        forest.Position = hit.point;
                    }
                }
            } while (isOcean);

            // Size stores the number of slots tried, not the number of objects placed, since
            // failed landings are skipped.
            var count = Random.Range(1, Forest.MaxSize);
            forest.Size = count;
            forest.Density = Random.Range(Forest.MinDensity, Forest.MaxDensity);

            // The spread passed to LandObject is count * Density, so for the same density it grows
            // with the number of slots.
            for (int j = 0; j < count; j++)
            {
                var val = Random.Range(1, 101);

                // Rolls of 1 to 100 split into 60 for a tree (41 to 100), 15 for a fungus (26 to
                // 40) and 25 for a bush (1 to 25).
                if (val > 40)
                {
                    var landedValue = ObjectLander.LandObject(forest.Position, count * forest.Density);
                    if (landedValue == null || landedValue.Position.y < 60)
                        continue;
                    
                    // One roll gives both HP and Size, so each new tree starts with HP equal to
                    // its Size.
                    var hp = Random.Range(1, Tree.MaxSize);
                    
                    var treeVisualTypes = System.Enum.GetValues(typeof(Tree.TreeVisualType));
                    var treeVisualType = (Tree.TreeVisualType) treeVisualTypes.GetValue(Random.Range(0, treeVisualTypes.Length));
                    forest.Trees.Add(new Tree()
                    {
                        HP = hp,
                        Position = landedValue.Position,
                        Size = hp,
                        VisualType = treeVisualType
                    });
                }
                else if (val > 25)
                {
                    var landedValue = ObjectLander.LandObject(forest.Position, count * forest.Density);
                    if (landedValue == null || landedValue.Position.y < 60) continue;
                    
                    
                    var fungusTypes = System.Enum.GetValues(typeof(Fungus.FungusType));
                    var fungusType = (Fungus.FungusType) fungusTypes.GetValue(Random.Range(0, fungusTypes.Length));

                    // Every fungus is added as a joint White fungus.
                    forest.Funguses.Add(new Fungus()
                    {
                        IsJoint = true,
                        Type = Fungus.FungusType.White,
                        Position = landedValue.Position
                    });
                }
                else
                {
                    var landedValue = ObjectLander.LandObject(forest.Position, count * forest.Density);
                    if (landedValue == null || landedValue.Position.y < 60) continue;

                    // Rolls of 51 to 100 give berries, half of all rolls; every bush starts at
                    // Bush.MaxHP.
                    var hasBerries = Random.Range(1, 101) > 50;
                    forest.Bushes.Add(new Bush()
                    {
                        HasBerries = hasBerries,
                        Position = landedValue.Position,
                        HP = Bush.MaxHP
                    });
                }

                // The continue in each plant branch means a failed plant landing also skips this
                // animal roll for the slot.
                if (Random.Range(1, 100) <= AnimalChance)
                {
                    var landedValue = ObjectLander.LandObject(forest.Position, count * forest.Density);
                    if (landedValue == null || landedValue.Position.y < 60) continue;
                    
                    
                    // About PigChance (30) of 99 are pigs and the rest ducks.
                    var creatureType = Random.Range(1, 100) <= PigChance
                        ? CreatureModel.CreatureType.Pig
                        : CreatureModel.CreatureType.Duck;
                    forest.Animals.Add(new CreatureInWorld()
                        {CreatureType = creatureType, Position = landedValue.Position});
                }
            }

            return forest;
        }

        /// <summary>
        /// The size argument replaces the forest's slot count in the spread, so a caller chooses
        /// how wide an area around forest.Position is used.
        /// </summary>
        public static Tree AddTree(Forest forest, int size)
        {
            var landedValue = ObjectLander.LandObject(forest.Position, size * forest.Density);
            if (landedValue == null || landedValue.Position.y < 60)
                return null;

            var hp = Random.Range(1, Tree.MaxSize);

            var treeVisualTypes = System.Enum.GetValues(typeof(Tree.TreeVisualType));
            var treeVisualType =
                (Tree.TreeVisualType) treeVisualTypes.GetValue(Random.Range(0, treeVisualTypes.Length));
            return new Tree()
            {
                HP = hp,
                Position = landedValue.Position,
                Size = hp,
                VisualType = treeVisualType
            };
        }

        public static Fungus AddFungus(Forest forest, int size)
        {
            var landedValue = ObjectLander.LandObject(forest.Position, size * forest.Density);

            if (landedValue == null || landedValue.Position.y < 60)
                return null;

            var fungusTypes = System.Enum.GetValues(typeof(Fungus.FungusType));
            var fungusType = (Fungus.FungusType) fungusTypes.GetValue(Random.Range(0, fungusTypes.Length));
            // Same settings as the fungi made in Generate: joint and White.
            return new Fungus()
            {
                IsJoint = true, Type = Fungus.FungusType.White, Position = landedValue.Position
            };
        }

        public static Bush AddBush(Forest forest, int size)
        {
            var landedValue = ObjectLander.LandObject(forest.Position, size * forest.Density);
            if (landedValue == null || landedValue.Position.y < 60)
                return null;

            var hasBerries = Random.Range(1, 101) > 50;
            return new Bush()
            {
                HasBerries = hasBerries, Position = landedValue.Position, HP = Bush.MaxHP
            };
        }

        /// <summary>
        /// Uses the same pig-or-duck roll as Generate, but with no AnimalChance roll; it places an
        /// animal whenever landing succeeds.
        /// </summary>
        public static CreatureInWorld AddAnimal(Forest forest, int size)
        {
            var landedValue = ObjectLander.LandObject(forest.Position, size * forest.Density);
            if (landedValue == null || landedValue.Position.y < 60)
                return null;

            var creatureType = Random.Range(1, 100) <= PigChance
                ? CreatureModel.CreatureType.Pig
                : CreatureModel.CreatureType.Duck;
            return new CreatureInWorld()
                {CreatureType = creatureType, Position = landedValue.Position};
        }
    }
}
