/*
 * Drives the inventory panel by subscribing to every view event in its constructor. It answers
 * each event by changing the inventory, equipment or player save repositories, then redraws the
 * view. The shared model holds the selection as an item, a unique code and a slot index, with null
 * meaning nothing is selected. An item copy is identified by its Id together with its unique code.
 * Most actions end in FillCells, which rebuilds the slots and then restores the highlight from the
 * stored index.
 */
using System;
using Fennolix.SavingSystem;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.InventorySystem
{
    public class InventoryPanelController
    {
        private InventoryPanelView _view;
        private InventoryPanelModel _model;
        
        public InventoryPanelController(InventoryPanelView view, InventoryPanelModel model)
        {
            _view = view;
            _model = model;
            
            _view.OnSlotPressed += HandleSlotPressed;
            _view.OnTooltipDropPressed += HandleTooltipDropPressed;
            _view.OnAllDropped += HandleAllDropped;
            _view.OnTooltopUsePressed += HandleTooltipUsePressed;
            _view.OnTooltipEquipPressed += HandleTooltipEquipPressed;
            _view.OnInventoryUpdateRequested += HandleUpdateRequested;
            _view.OnShowed += HandleShowed;
            _view.OnHidden += HandleHidden;
        }

        /// <summary>
        /// Closing the panel drops the slot highlight; CurrentItem is left for HandleShowed to
        /// clear on the next opening.
        /// </summary>
        private void HandleHidden(object sender, EventArgs e)
        {
            if(_model.CurrentSelectedCellIndex != null)
            {
                _view.DeselectAll();
                _model.CurrentSelectedCellIndex = null;
            }
        }

        /// <summary>
        /// Expects the current item to be an ImplementItem, because the cast throws
        /// InvalidCastException otherwise. All four implement kinds share the right-hand slot.
        /// Equipping stores the item Id and unique code, while unequipping needs only the slot. The
        /// tooltip is then redrawn so its button shows the new state.
        /// </summary>
        private void HandleTooltipEquipPressed(object sender, InventoryTooltipModel.EquipEventArgs e)
        {
            var implement = (ImplementItem)_model.CurrentItem;
            if (e.EquipState == InventoryTooltipModel.EquipState.Unequip)
            {
                switch (implement.ItemImplementType)
                {
                    case ImplementItem.ImplementType.Pickaxe:
                    case ImplementItem.ImplementType.Axe:
                    case ImplementItem.ImplementType.Hammer:
                    case ImplementItem.ImplementType.Weapon:
                        EquipmentSaveRepository.Unequip(EquipmentCell.EquipmentCellType.RightHand);
                        break;
                }
            }
            else
            {
                switch (implement.ItemImplementType)
                {
                    case ImplementItem.ImplementType.Pickaxe:
                    case ImplementItem.ImplementType.Axe:
                    case ImplementItem.ImplementType.Hammer:
                    case ImplementItem.ImplementType.Weapon:
                        EquipmentSaveRepository.Equip(_model.CurrentItem.Id, EquipmentCell.EquipmentCellType.RightHand, _model.CurrentUniqueCode);
                        break;
                }
            }
            
            _view.ShowTooltip(implement, _model.CurrentUniqueCode);
            _view.SendEquippedEvent(e);
            
            FillCells();
        }

        /// <summary>
        /// Spawns one world object per counted unit, so a cell with Count 3 yields three objects
        /// with the same unique code and durability. The inventory and selection are cleared after
        /// that.
        /// </summary>
        private void HandleAllDropped(object sender, EventArgs e)
        {
            var inventoryCells = InventorySaveRepository.GetAll();
            foreach (var cell in inventoryCells)
            {
                for (var i = 0; i < cell.Count; i++)
                {
                    _view.InstantiateItem(cell.ItemId, _model.PlayerTransform, cell.UniqueCode, cell.Durability);
                }
            }
            
            InventorySaveRepository.RemoveAll();
            _model.CurrentItem = null;
            _view.HideTooltip();
            _model.CurrentSelectedCellIndex = null;

            // Dropping everything empties the hand and reports it as unequipped.
            EquipmentSaveRepository.Unequip(EquipmentCell.EquipmentCellType.RightHand);
            _view.SendEquippedEvent(new InventoryTooltipModel.EquipEventArgs{EquipState =
                InventoryTooltipModel.EquipState.Unequip});
            
            // A plain Fill is enough here, because no selection is left to restore.
            _view.Fill(InventorySaveRepository.GetAll());
        }

        /// <summary>
        /// Expects a ConsumableItem to be selected. An item with Heal 20 and Feed 10 adds 20 health
        /// and 10 hungry points. One unit is then removed by Id alone, and the player UI is
        /// refreshed.
        /// </summary>
        private void HandleTooltipUsePressed(object sender, EventArgs e)
        {
            var consumableItem = (ConsumableItem)_model.CurrentItem;

            foreach (var effect in consumableItem.Effects)
            {
                switch (effect.EffectType)
                {
                    case ConsumableEffect.ConsumableEffectType.Heal:
                        PlayerSaveRepository.AddHealthPoints(effect.Value);
                        break;
                    case ConsumableEffect.ConsumableEffectType.Feed:
                        PlayerSaveRepository.AddHungryPoints(effect.Value);
                        break;
                }
            }

            InventorySaveRepository.RemoveItem(_model.CurrentItem.Id);
            _view.UpdatePlayerUI();

            // The selection survives while units of that Id remain, so a stack can be used
            // repeatedly without reselecting.
            if (InventorySaveRepository.GetCountOfItem(_model.CurrentItem.Id) == 0)
            {
                _model.CurrentItem = null;
                _view.HideTooltip();
                _model.CurrentSelectedCellIndex = null;
            }
            
            FillCells();
        }

        /// <summary>
        /// Clearing the item makes the first slot press after opening always select, never toggle
        /// off.
        /// </summary>
        private void HandleShowed(object sender, EventArgs e)
        {
            _model.CurrentItem = null;
        }

        /// <summary>
        /// Expects the selected copy to be in the inventory. Its cell is read before removal so the
        /// spawned object keeps the same unique code and durability.
        /// </summary>
        private void HandleTooltipDropPressed(object sender, EventArgs e)
        {
            var invCell = InventorySaveRepository
                    .Get(_model.CurrentItem.Id, _model.CurrentUniqueCode);
            
            _view.InstantiateItem(_model.CurrentItem.Id, 
                _model.PlayerTransform, invCell.UniqueCode, invCell.Durability);
            
            InventorySaveRepository.RemoveItem(_model.CurrentItem.Id, 
                _model.CurrentUniqueCode);

            var equipItem = EquipmentSaveRepository.GetEquippedCell(EquipmentCell.EquipmentCellType.RightHand);
            // Only the dropped copy itself unequips the hand, not a spare of the same type.
            if (equipItem != null && equipItem.ItemId == invCell.ItemId && equipItem.UniqueCode == invCell.UniqueCode)
            {
                EquipmentSaveRepository.Unequip(_model.CurrentItem.Id, _model.CurrentUniqueCode);
                _view.SendEquippedEvent(new InventoryTooltipModel.EquipEventArgs
                {
                    EquipState = InventoryTooltipModel.EquipState.Unequip
                });
            }
            
            // Dropping one unit of a stack leaves the cell in place, so the selection and tooltip
            // stay; only an emptied cell clears them.
            if (InventorySaveRepository.Get(_model.CurrentItem.Id, _model.CurrentUniqueCode) == null)
            {
                _model.CurrentItem = null;
                _view.HideTooltip();
                _model.CurrentSelectedCellIndex = null;
            }

            FillCells();
        }

        /// <summary>
        /// Both fields null asks for a full refill. Any other request must carry an ItemId, since
        /// its Value is read for a single-cell update.
        /// </summary>
        private void HandleUpdateRequested(object sender, InventoryPanelModel.InventoryUpdateEventArgs e)
        {
            if (e.ItemId == null && e.UniqueCode == null)
                _view.Fill(InventorySaveRepository.GetAll());
            else _view.UpdateCell(e.ItemId.Value, e.UniqueCode);
        }

        /// <summary>
        /// Toggles the selection: a press on a different item or copy selects that slot and shows
        /// its tooltip, while a second press on the same copy deselects it. CurrentUniqueCode stays
        /// set on deselect, and the null CurrentItem still routes the next press into the select
        /// branch.
        /// </summary>
        private void HandleSlotPressed(object sender, InventorySlotView.InventorySlotEventArgs e)
        {
            UnityEngine.Debug.Log("Current Unique code: " + _model.CurrentUniqueCode);
            UnityEngine.Debug.Log("Unique code: " + e.UniqueCode);
            if (_model.CurrentItem == null || _model.CurrentItem.Id != e.Item.Id ||
                _model.CurrentUniqueCode != e.UniqueCode)
            {
                _model.CurrentSelectedCellIndex = _view.GetSlotIndex(e.Slot);
                _view.DeselectAll();
                e.Slot.SelectSlot();

                _view.ShowTooltip(e.Item, e.UniqueCode);
                _model.CurrentItem = e.Item;
                _model.CurrentUniqueCode = e.UniqueCode;
            }
            else
            {
                _model.CurrentSelectedCellIndex = null;
                e.Slot.DeselectSlot();
                
                _view.HideTooltip();
                _model.CurrentItem = null;
            }
        }

        /// <summary>
        /// Fill rebuilds every slot and loses the highlight, so it is reapplied by index; the
        /// highlight follows the slot position, not the item.
        /// </summary>
        private void FillCells()
        {
            _view.Fill(InventorySaveRepository.GetAll());

            if (_model.CurrentSelectedCellIndex != null)
            {
                _view.SelectByIndex(_model.CurrentSelectedCellIndex.Value);
            }
        }
    }
}
