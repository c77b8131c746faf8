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
            // Integer Range excludes the maximum, so the last Drop entry never shows.
            var count = Random.Range(_minDropCount, Drop.Count);
            // The clamped result is discarded, so count stays unclamped.
            Mathf.Clamp(count, 1, 5);
            for (int i = 0; i < count; i++)
            {
                Drop[i].gameObject.SetActive(true);
                WorldSaveRepository.GetCurrentWorld().ItemsInWorldHolder.AddItemInWorld(Drop[i]);
            }
        }
    }
}
