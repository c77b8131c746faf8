/*
 * Connects the craft panel view to its model. Pressing a recipe slot selects that blueprint and
 * shows a tooltip with each ingredient's owned and required counts, and pressing it again clears
 * the selection; pressing craft adds the result items, removes the ingredients from the saved
 * inventory and refreshes the tooltip. The model holds the selected blueprint and the current tab,
 * which the controller updates when the panel is hidden or the tab changes.
 */
using System;
using Fennolix.Core;
using Fennolix.InventorySystem;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.CraftSystem
{
    public class CraftPanelController
    {
        private CraftPanelView _view;
        private CraftPanelModel _model;

        public CraftPanelController(CraftPanelView view, CraftPanelModel model)
        {
            _view = view;
            _model = model;

            _view.OnSlotPressed += HandleSlotPressed;
            _view.OnCraftPressed += HandleCraftPressed;
            _view.OnHidden += HandleHidden;
            _view.OnCraftTabPressed += HandleCraftTabPressed;

            //default craft tab
            _model.CurrentCraftTab = CraftPanelModel.CraftTab.Resources;
            // Applied to the view straight away so the panel opens on the Resources tab.
            _view.SetTab(_model.CurrentCraftTab);
        }

        private void HandleCraftTabPressed(object sender, CraftPanelModel.CraftTabPressedEventArgs e)
        {
            _model.CurrentCraftTab = e.CraftTab;
            _view.SetTab(_model.CurrentCraftTab);
        }

        private void HandleHidden(object sender, CraftPanelModel.CraftTabCloseEventArgs e)
        {
            // Clearing the selection means the next slot press shows a tooltip rather than being
            // read as a second press of the same blueprint.
            _model.CurrentBlueprint = null;

            if(e.IsAllTabClosed)
                _view.HideTab(_model.CurrentCraftTab);
        }

        /// <summary>
        /// Needs CurrentBlueprint set by a prior slot press.
        /// </summary>
        private void HandleCraftPressed(object sender, EventArgs e)
        {
            //add items to inventory
            for (int i = 0; i < _model.CurrentBlueprint.ResultItem.Count; i++)
            {
                var item = _view.GetItem(_model.CurrentBlueprint.ResultItem.ItemdId);

                var uniqueCode = string.Empty;
                switch (item.Type)
                {
                    case Item.ItemType.Consumable:
                    case Item.ItemType.Resource:
                    case Item.ItemType.Construction:
                        break;
                    case Item.ItemType.Implement:
                        // Implements get a fresh GUID each, so every crafted implement has its own
                        // code; the other types pass an empty code.
                        uniqueCode = Guid.NewGuid().ToString();
                        break;
                    default:
                        break;
                }
                _view.PlaySound(SoundsManagerView.SoundType.Craft);
                InventorySaveRepository.AddItem(item, uniqueCode, item.Durability);
            }

            //remove items in inventory
            foreach (var recipeItem in _model.CurrentBlueprint.RecipeItems)
            {
                // Ingredients are removed one unit per call: an entry with Count 4 calls
                // RemoveItem four times.
                for (int i = 0; i < recipeItem.Count; i++)
                {
                    InventorySaveRepository.RemoveItem(recipeItem.ItemdId);
                }
            }

            // Rebuilds the tooltip from the updated inventory so it shows what remains and whether
            // another craft is possible.
            var recipesList = new System.Collections.Generic.List<RecipeListItemModel>();
            var isCanBeCrafted = true;
            foreach (var recipeItem in _model.CurrentBlueprint.RecipeItems)
            {
                var item = _view.GetItem(recipeItem.ItemdId);
                var recipeItemModel = new RecipeListItemModel();
                recipeItemModel.CurrentCount = InventorySaveRepository.GetCountOfItem(item.Id);
                recipeItemModel.ItemName = item.Name;
                recipeItemModel.Count = recipeItem.Count;
                recipeItemModel.ItemSprite = item.Sprite;
                recipesList.Add(recipeItemModel);

                if (InventorySaveRepository.GetCountOfItem(item.Id) < recipeItem.Count)
                {
                    isCanBeCrafted = false;
                }
            }
            _view.ShowTooltip(_view.GetItem(_model.CurrentBlueprint.ResultItem.ItemdId), recipesList, isCanBeCrafted);
        }

        private void HandleSlotPressed(object sender, InventorySlotView.CraftSlotEventArgs e)
        {
            // Compared by reference: pressing the selected blueprint again hides the tooltip and
            // deselects it, while any other blueprint shows its tooltip.
            if(_model.CurrentBlueprint != e.Blueprint)
            {
                // The full-inventory caption shows only when the inventory is full and the result
                // item cannot be taken into it.
                if (InventorySaveRepository.IsFull() && 
                        !InventorySaveRepository.IsCanBeTaked(_view.GetItem(e.Blueprint.ResultItem.ItemdId)))
                    _view.SetInventoryMaxCaption(true);
                else
                    _view.SetInventoryMaxCaption(false);

                var recipesList = new System.Collections.Generic.List<RecipeListItemModel>();
                var isCanBeCrafted = true;
                foreach (var recipeItem in e.Blueprint.RecipeItems)
                {
                    var item = _view.GetItem(recipeItem.ItemdId);
                    var recipeItemModel = new RecipeListItemModel();
                    recipeItemModel.CurrentCount = InventorySaveRepository.GetCountOfItem(item.Id);
                    recipeItemModel.ItemName = item.Name;
                    recipeItemModel.Count = recipeItem.Count;
                    recipeItemModel.ItemSprite = item.Sprite;
                    recipesList.Add(recipeItemModel);

                    // One short ingredient is enough to block crafting: needing 3 while holding 2
                    // sets it false, and a recipe with no ingredients stays craftable.
                    if (InventorySaveRepository.GetCountOfItem(item.Id) < recipeItem.Count)
                    {
                        isCanBeCrafted = false;
                    }
                }

                _view.ShowTooltip(e.Item, recipesList, isCanBeCrafted);
                _model.CurrentBlueprint = e.Blueprint;
            }
            else
            {
                _view.HideTooltip();
                _model.CurrentBlueprint = null;
            }
        }
    }
}
