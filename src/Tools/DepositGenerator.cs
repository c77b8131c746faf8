/*
 * Generates one deposit of clods. A single downward ray from height 300 at a random point sets the
 * centre, with no retry and no Ocean check. Clods are then scattered around that centre by
 * ObjectLander.LandObject with spread count * Density.
 */
using UnityEngine;
using Fennolix.Environment;
using Fennolix.Environment.DepositData;
using Random = UnityEngine.Random;

namespace Fennolix.Tools
{
    public static class DepositGenerator
    {
        public const int MinDepositCount = 15;
        public const int MaxDepositCount = 40;

        public static Deposit Generate(int worldSize)
        {
            var deposit = new Deposit();

            RaycastHit hit;
            var down = Vector3.down;
            var position = new Vector3(Random.Range(-worldSize / 2, worldSize / 2), 300,
                Random.Range(-worldSize / 2, worldSize / 2));

            // If the ray hits nothing, deposit.Position keeps its default from the Deposit
            // constructor.
            if (Physics.Raycast(position, down, out hit))
            {
                deposit.Position = hit.point;
            }

            // Size records the number of attempts; fewer clods may be added, because failed
            // landings are skipped.
            var count = Random.Range(1, Deposit.MaxSize);

            deposit.Size = count;
            deposit.Density = Random.Range(Deposit.MinDensity, Deposit.MaxDensity);

            for (int j = 0; j < count; j++)
            {
                int v = Random.Range(0, 0);

                if (v != 0) continue;

                var landedValue = ObjectLander.LandObject(deposit.Position, count * deposit.Density);
                // Unlike forests and camps, clods have no minimum height; only a null landing is
                // skipped.
                if (landedValue == null) continue;

                // HP and Size share one roll, so a new clod's HP always equals its Size.
                var hp = Random.Range(1, Clod.MaxSize);

                var clodVisualTypes = System.Enum.GetValues(typeof(Clod.ClodVisualType));
                var clodVisualType =
                    (Clod.ClodVisualType) clodVisualTypes.GetValue(Random.Range(0, clodVisualTypes.Length));

                deposit.Clods.Add(new Clod()
                {
                    HP = hp,
                    Position = landedValue.Position,
                    Rotation = landedValue.Rotation.eulerAngles,
                    Size = hp,
                    VisualType = clodVisualType
                });
            }
            return deposit;
        }
    }
}
