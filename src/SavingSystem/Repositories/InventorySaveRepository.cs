/*
 * Static helpers over the current character's inventory cells in SavingManager, so
 * CurrentCharacter must be set first. Items are added as stacks or as separate cells depending on
 * stackability and removed one unit at a time, and Implement items get a GUID unique code so the
 * id plus code overloads can tell each one apart. Durability is clamped at zero, and reaching zero
 * raises OnDurabilityEmpty for a listener to act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fennolix.InventorySystem;
using static Fennolix.InventorySystem.Item;

namespace Fennolix.SavingSystem.Repositories
{
    public static class InventorySaveRepository
    {
        /// <summary>
        /// Receives the item id and unique code of the cell whose durability hit 0; the cell itself
        /// stays in the list.
        /// </summary>
        public static event Action<int, string> OnDurabilityEmpty;

        /// <summary>
        /// Looks at only the first cell with the item's id: for a stackable item its count rises by
        /// one and uniqueCode and durability are ignored; otherwise a new cell with count 1 is
        /// appended, even when a cell with that id exists.
        /// </summary>
        public static void AddItem(Item item, string uniqueCode, int durability)
        {
            var cell = SavingManager.Instance.SaveData.CurrentCharacter.Inventory.Cells.FirstOrDefault(x => x != null && x.ItemId == item.Id);

            if (cell != null && item.IsStackable)
            {
                cell.Count++;
            }
            else
            {
                SavingManager.Instance.SaveData.CurrentCharacter.Inventory.Cells.Add(new InventoryCell()
                {
                    ItemId = item.Id,
                    Count = 1,
                    UniqueCode = uniqueCode,
                    Durability = durability,
                });
            }
        }

        public static void AddItem(Item item)
        {
            // Types not listed here add nothing. The four listed types share an empty unique code,
            // while each Implement gets a new GUID, so two identical implements become two
            // distinct cells.
            switch (item.Type)
            {
                case ItemType.Consumable:
                case ItemType.Resource:
                case ItemType.Construction:
                case ItemType.Device:
                    AddItem(item, String.Empty, item.Durability);
                    break;
                case ItemType.Implement:
                    AddItem(item, Guid.NewGuid().ToString(), item.Durability);
                    break;
            }
        }

        /// <summary>
        /// Takes one unit from the first cell with this id and drops the cell once its count
        /// reaches 0; a count of 2 becomes 1, and the next call removes the cell.
        /// </summary>
        public static void RemoveItem(int id)
        {    
            var cell = SavingManager.Instance.SaveData.CurrentCharacter.Inventory.Cells.FirstOrDefault(x => x != null && x.ItemId == id);

            if (cell == null)
            {
                return;
            }

            cell.Count--;

            if (cell.Count == 0)
            {
                SavingManager.Instance.SaveData.CurrentCharacter.Inventory.Cells.Remove(cell);
            }
        }

        public static void DecreaseDurability(Item item, string uniqueCode, int value)
        {
            var cell = SavingManager.Instance.SaveData.CurrentCharacter.Inventory.Cells.FirstOrDefault(x => x != null && x.ItemId == item.Id && x.UniqueCode == uniqueCode);

            if (cell == null)
            {
                return;
            }

            // Clamps at 0: durability 5 minus 8 gives 0, not -3. The event then fires on every
            // call that leaves 0, including when it was already 0.
            cell.Durability = cell.Durability - value > 0 ? cell.Durability - value : 0;

            if (cell.Durability == 0)
            {
                OnDurabilityEmpty?.Invoke(item.Id, uniqueCode);
            }
        }

        public static void RemoveItem(int id, string uniqueCode)
        {
            var cell = SavingManager.Instance.SaveData.CurrentCharacter.Inventory.Cells.FirstOrDefault(x => x != null && x.ItemId == id && x.UniqueCode == uniqueCode);

            if (cell == null)
            {
                return;
            }

            cell.Count--;

            if (cell.Count == 0)
            {
                SavingManager.Instance.SaveData.CurrentCharacter.Inventory.Cells.Remove(cell);
            }
        }

        public static void RemoveAll()
        {
            SavingManager.Instance.SaveData.CurrentCharacter.Inventory.Cells.Clear();
        }

        public static List<InventoryCell> GetAll()
        {
            return SavingManager.Instance.SaveData.CurrentCharacter.Inventory.Cells;
        }

        public static InventoryCell Get(int id, string uniqueCode)
        {         
            return SavingManager.Instance.SaveData.CurrentCharacter.Inventory.Cells.FirstOrDefault(x => x.ItemId == id && x.UniqueCode == uniqueCode);
        }

        /// <summary>
        /// Sums across cells, so two implement cells with the same id, each with count 1, give 2.
        /// </summary>
        public static int GetCountOfItem(int id)
        {
            return SavingManager.Instance.SaveData.CurrentCharacter.Inventory.Cells.Where(x=>x.ItemId == id).Sum(x => x.Count);
        }

        /// <summary>
        /// Counts cells, not units, so a stack of many items takes one place against
        /// MaxInventorySize.
        /// </summary>
        public static bool IsFull()
        {
            return SavingManager.Instance.SaveData.CurrentCharacter.Inventory.Cells.Count >= InventoryPanelModel.MaxInventorySize;
        }

        /// <summary>
        /// True only for a stackable item that already has a cell, the case where AddItem raises
        /// that cell's count instead of appending a cell.
        /// </summary>
        public static bool IsCanBeTaked(Item item)
        {
            return SavingManager.Instance.SaveData.CurrentCharacter.Inventory.Cells.Count(x => x.ItemId == item.Id && item.IsStackable) > 0;
        }
    }
}
