/*
 * Static helpers that read and edit the equipment cells of SavingManager's current character, so
 * CurrentCharacter must be set before any call. Cells are found either by slot type or by item id
 * plus unique code, and the first match wins.
 */
using System.Linq;

namespace Fennolix.SavingSystem.Repositories
{
    public static class EquipmentSaveRepository
    {
        /// <summary>
        /// Replaces any cell in the slot rather than editing it, so Equip keeps one cell per slot
        /// type; a replaced cell moves to the end of the list.
        /// </summary>
        public static void Equip(int itemId, EquipmentCell.EquipmentCellType cellType, string uniqueCode)
        {
            var equipmentCell = SavingManager.Instance.SaveData.CurrentCharacter.Equipment.Cells.FirstOrDefault(x => x.CellType == cellType);

            if (equipmentCell == null)
            {
                SavingManager.Instance.SaveData.CurrentCharacter.Equipment.Cells.Add(new EquipmentCell()
                {
                    ItemId = itemId,
                    CellType = cellType,
                    UniqueCode = uniqueCode,
                });
            }
            else
            {
                SavingManager.Instance.SaveData.CurrentCharacter.Equipment.Cells.Remove(equipmentCell);

                SavingManager.Instance.SaveData.CurrentCharacter.Equipment.Cells.Add(new EquipmentCell()
                {
                    ItemId = itemId,
                    CellType = cellType,
                    UniqueCode = uniqueCode,
                });
            }
        }

        public static void Unequip(EquipmentCell.EquipmentCellType cellType)
        {
            var equipmentCell = SavingManager.Instance.SaveData.CurrentCharacter.Equipment.Cells.FirstOrDefault(x => x.CellType == cellType);

            if (equipmentCell != null)
            {
                SavingManager.Instance.SaveData.CurrentCharacter.Equipment.Cells.Remove(equipmentCell);
            }
        }

        /// <summary>
        /// Removes only the first cell with this id and unique code; nothing happens when none
        /// matches.
        /// </summary>
        public static void Unequip(int id, string uniqueCode)
        {
            var equipmentCell = SavingManager.Instance.SaveData.CurrentCharacter.Equipment.Cells.FirstOrDefault(x => x.ItemId == id && x.UniqueCode == uniqueCode);

            if (equipmentCell != null)
            {
                SavingManager.Instance.SaveData.CurrentCharacter.Equipment.Cells.Remove(equipmentCell);
            }
        }

        /// <summary>
        /// Returns null when nothing is in the slot.
        /// </summary>
        public static EquipmentCell GetEquippedCell(EquipmentCell.EquipmentCellType cellType)
        {
            return SavingManager.Instance.SaveData.CurrentCharacter.Equipment.Cells.FirstOrDefault(x => x.CellType == cellType);
        }

        /// <summary>
        /// Uses the same id plus unique code match as Unequip(int, string), so an item counts as
        /// equipped in any slot.
        /// </summary>
        public static bool IsEquipped(int itemId, string uniqueCode)
        {
            var equippedItem = SavingManager.Instance.SaveData.CurrentCharacter.Equipment.Cells.FirstOrDefault(x => x.ItemId == itemId && x.UniqueCode == uniqueCode);
            return equippedItem != null;
        }
    }
}
