/*
 * Saved inventory as a list of cells holding an item id, stack count, unique code and durability;
 * the list starts empty and InventorySaveRepository edits it.
 */
using System.Collections.Generic;
using Fennolix.InventorySystem;
using static Fennolix.InventorySystem.Item;

namespace Fennolix.SavingSystem
{
    public class InventoryCell
    {
        public const int EmptyDurability = -1;

        public int ItemId;
        public int Count;
        public string UniqueCode;
        public int Durability;
    }

    public class InventorySaveData
    {
        public List<InventoryCell> Cells;

        public InventorySaveData()
        {
            Cells = new List<InventoryCell>();
        }
    }
}
