/*
 * Shows a felled tree's loot: activates pre-placed drop items, registers each with the current
 * world, and sometimes adds a vine.
 */
namespace Fennolix.Environment.ForestData
{
    using System.Collections.Generic;
    using InventorySystem;
    using SavingSystem.Repositories;
    using UnityEngine;

    public class TreeContentView : MonoBehaviour
    {
        private const int VineChance = 20;

        [SerializeField] private ItemObjectView Vine;

        [SerializeField] private List<ItemObjectView> Drop;

        public void ShowDrop(int hp, int minCount, int maxCount)
        {
            // Count is hp / 15 capped at the list size, then clamped to the given range; for
            // example hp 100 with five drops gives 6, capped to 5.
            var count = hp / 15 < this.Drop.Count ? hp / 15 : this.Drop.Count;

            if (count < minCount)
            {
                count = minCount;
            }
            else if (count > maxCount)
            {
                count = maxCount;
            }

            for (var i = 0; i < count; i++)
            {
                this.Drop[i].gameObject.SetActive(true);
                WorldSaveRepository.GetCurrentWorld().ItemsInWorldHolder.AddItemInWorld(this.Drop[i]);
            }

            // Random.Range with ints excludes 100, so the roll is 1 to 99 and 20 of those values
            // add the vine.
            if (Random.Range(1, 100) <= VineChance)
            {
                this.Vine?.gameObject.SetActive(true);
                WorldSaveRepository.GetCurrentWorld().ItemsInWorldHolder.AddItemInWorld(this.Vine);
            }
        }
    }
}
