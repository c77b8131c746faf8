/*
 * Reveals a random number of an animal's drop items and registers each one with the current
 * world's item holder.
 */
using System.Collections.Generic;
using UnityEngine;
using Fennolix.InventorySystem;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.Environment.Animals
{
    public class AnimalContentView : MonoBehaviour
    {
        [SerializeField] private int _minDropCount;
        [SerializeField] private List<ItemObjectView> Drop;

        public void ShowDrop()
        {
            // Integer Range excludes the maximum, so Drop.Count + 1 lets the last Drop entry show.
            var count = Random.Range(_minDropCount, Drop.Count + 1);
            // The clamp keeps the count between one and five, so a roll of 0 becomes 1 and a roll
            // of 7 becomes 5.
            count = Mathf.Clamp(count, 1, 5);
            for (int i = 0; i < count; i++)
            {
                // Items are taken in list order, so the first Drop entries are always the ones
                // shown.
                Drop[i].gameObject.SetActive(true);
                WorldSaveRepository.GetCurrentWorld().ItemsInWorldHolder.AddItemInWorld(Drop[i]);
            }
        }
    }
}
