/*
 * Saved equipment as a list of cells, each naming an item id, its unique code and the slot it
 * fills; RightHand is the only slot type defined.
 */
using System.Collections.Generic;
using Fennolix.InventorySystem;

namespace Fennolix.SavingSystem
{
    public class EquipmentCell
    {
        public int ItemId;
        public string UniqueCode;
        public EquipmentCellType CellType;

        public enum EquipmentCellType
        {
            RightHand = 0,
        }
    }

    public class EquipmentSaveData
    {
        public List<EquipmentCell> Cells;

        public EquipmentSaveData()
        {
            Cells = new List<EquipmentCell>();
        }
    }
}
