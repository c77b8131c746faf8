/*
 * Drives the crafting panel UI, which lists recipes by tab and forwards player actions as events.
 * Each tab button click raises OnCraftTabPressed with its CraftTab value. SetTab then marks that
 * tab active, copies the matching blueprint asset's Recipes into _craftBlueprints, and has Fill
 * rebuild the slot grid. A slot press is re-raised as OnSlotPressed together with that slot's
 * blueprint. A press on the tooltip's craft button is re-raised as OnCraftPressed, and the
 * inventory panel is refreshed afterwards. Init creates the shared lists and hands this view and a
 * new CraftPanelModel to a CraftPanelController, so it has to run before SetTab, Fill or GetSlot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Fennolix.Core;
using Fennolix.InventorySystem;

namespace Fennolix.CraftSystem
{
    public class CraftPanelView : MonoBehaviour
    {
        #region Attributes

        /// <summary>
        /// Used only by PlaySound, which passes the sound type straight through.
        /// </summary>
        [SerializeField]
        private SoundsManagerView _soundManagerView;
        /// <summary>
        /// Each tab has its own blueprint asset, and SetTab copies the Recipes of the asset that
        /// matches the chosen tab.
        /// </summary>
        [Header("Scriptable objects")]
        [SerializeField]
        private CraftBlueprintsScriptableObject _blueprintResourcesScriptableObject;
        [SerializeField]
        private CraftBlueprintsScriptableObject _blueprintImplementsScriptableObject;
        [SerializeField]
        private CraftBlueprintsScriptableObject _blueprintBuildingsScriptableObject;
        [SerializeField]
        private CraftBlueprintsScriptableObject _blueprintSmelterScriptableObject;
        [SerializeField]
        private CraftBlueprintsScriptableObject _blueprintCauldronScriptableObject;
        [SerializeField]
        private CraftBlueprintsScriptableObject _blueprintCampfireScriptableObject;
        [SerializeField]
        private CraftBlueprintsScriptableObject _blueprintAnvilScriptableObject;
        [SerializeField]
        private CraftBlueprintsScriptableObject _blueprintWorkshopScriptableObject;
        /// <summary>
        /// Each tab's Button raises OnCraftTabPressed with its own CraftTab value. Only the five
        /// device tabs, smelter through workshop, can be hidden by HideTab, and SetTab reactivates
        /// them.
        /// </summary>
        [Header("Tabs")]
        [SerializeField]
        private InventoryTabView _resourcesTab;
        [SerializeField]
        private InventoryTabView _implementsTab;
        [SerializeField]
        private InventoryTabView _buildingsTab;
        [SerializeField] 
        private InventoryTabView _smelterTab;
        [SerializeField] 
        private InventoryTabView _cauldronTab;
        [SerializeField] 
        private InventoryTabView _campfireTab;
        [SerializeField]
        private InventoryTabView _anvilTab;
        [SerializeField]
        private InventoryTabView _workshopTab;
        /// <summary>
        /// Turns blueprint result ids into Item data and is refreshed after every craft press.
        /// </summary>
        [Header("Inventory")]
        [SerializeField]
        private InventoryPanelView _inventoryPanelView;
        [SerializeField]
        private CraftTooltipView _tooltipView;
        /// <summary>
        /// Fill instantiates this prefab once per blueprint under _gridLayoutGroup's transform.
        /// </summary>
        [Header("Prefabs")]
        [SerializeField]
        private InventorySlotView _inventorySlotPrefab;
        [SerializeField]
        private GridLayoutGroup _gridLayoutGroup;
        
        /// <summary>
        /// Holds the recipes of the tab shown last; each SetTab call clears and refills it. Init
        /// creates it, so calling SetTab before Init throws a NullReferenceException.
        /// </summary>
        private List<CraftBlueprint> _craftBlueprints;
        /// <summary>
        /// Holds the slots built by the last Fill, in blueprint order; GetSlot searches this list.
        /// </summary>
        private List<InventorySlotView> _currentCraftSlots;

        #endregion
        
        #region Events

        /// <summary>
        /// Raised by tab clicks and by SetDeviceTab. The view does not switch tabs on its own, so a
        /// handler has to call SetTab for the grid to change.
        /// </summary>
        public event EventHandler<CraftPanelModel.CraftTabPressedEventArgs> OnCraftTabPressed;
        /// <summary>
        /// Raised when a grid slot is pressed; it carries the slot's item and the blueprint that
        /// slot was built from.
        /// </summary>
        public event EventHandler<InventorySlotView.CraftSlotEventArgs> OnSlotPressed;
        /// <summary>
        /// Re-raised from the tooltip's craft button, with the tooltip as sender.
        /// </summary>
        public event EventHandler OnCraftPressed;
        /// <summary>
        /// Hide raises this with IsAllTabClosed false and HideAllTabs raises it with true, both
        /// before the panel is deactivated.
        /// </summary>
        public event EventHandler<CraftPanelModel.CraftTabCloseEventArgs> OnHidden;
        
        #endregion
        
        #region Methods

        /// <summary>
        /// Run this once, before any other method, because it creates the lists and wires the
        /// listeners. A second call would add duplicate listeners to every tab button and to the
        /// tooltip event.
        /// </summary>
        public void Init()
        {
            _tooltipView.Init();
            // OnCraftPressed subscribers run before UpdateInventory, so the inventory panel is
            // redrawn after they have handled the craft.
            _tooltipView.OnCraftPressed += (sender, e) =>
            {
                OnCraftPressed?.Invoke(sender, e);
                _inventoryPanelView.UpdateInventory();
            };
            
            _craftBlueprints = new List<CraftBlueprint>();
            _currentCraftSlots = new List<InventorySlotView>();

            _resourcesTab.Button.onClick.AddListener(() => 
            {
                OnCraftTabPressed?.Invoke(this, new CraftPanelModel.CraftTabPressedEventArgs
                {
                    CraftTab = CraftPanelModel.CraftTab.Resources
                });
            });
            _implementsTab.Button.onClick.AddListener(() => 
            {
                OnCraftTabPressed?.Invoke(this, new CraftPanelModel.CraftTabPressedEventArgs
                {
                    CraftTab = CraftPanelModel.CraftTab.Implement
                });
            });
            _buildingsTab.Button.onClick.AddListener(() => 
            {
                OnCraftTabPressed?.Invoke(this, new CraftPanelModel.CraftTabPressedEventArgs
                {
                    CraftTab = CraftPanelModel.CraftTab.Constructions
                });
            });
            _smelterTab.Button.onClick.AddListener(() => 
            {
                OnCraftTabPressed?.Invoke(this, new CraftPanelModel.CraftTabPressedEventArgs
                {
                    CraftTab = CraftPanelModel.CraftTab.Smelter
                });
            });
            _cauldronTab.Button.onClick.AddListener(() => 
            {
                OnCraftTabPressed?.Invoke(this, new CraftPanelModel.CraftTabPressedEventArgs
                {
                    CraftTab = CraftPanelModel.CraftTab.Cauldron
                });
            });
            _campfireTab.Button.onClick.AddListener(() => 
            {
                OnCraftTabPressed?.Invoke(this, new CraftPanelModel.CraftTabPressedEventArgs
                {
                    CraftTab = CraftPanelModel.CraftTab.Campfire
                });
            });
            _anvilTab.Button.onClick.AddListener(() => 
            {
                OnCraftTabPressed?.Invoke(this, new CraftPanelModel.CraftTabPressedEventArgs
                {
                    CraftTab = CraftPanelModel.CraftTab.Anvil
                });
            });
            _workshopTab.Button.onClick.AddListener(() => 
            {
                OnCraftTabPressed?.Invoke(this, new CraftPanelModel.CraftTabPressedEventArgs
                {
                    CraftTab = CraftPanelModel.CraftTab.Workshop
                });
            });
            
            // The controller is not stored, so this view keeps no reference to it.
            new CraftPanelController(this, new CraftPanelModel());
        }

        /// <summary>
        /// Uses the same inventory lookup that Fill uses to turn a blueprint result id into an
        /// Item.
        /// </summary>
        public Item GetItem(int id)
        {
            return _inventoryPanelView.GetItem(id);
        }

        /// <summary>
        /// Only the five device tabs are deactivated. Resources, Implement and Constructions stay
        /// visible, and any value outside the listed cases does nothing.
        /// </summary>
        public void HideTab(CraftPanelModel.CraftTab tab)
        {
            switch (tab)
            {
                case CraftPanelModel.CraftTab.Resources:
                    break;
                case CraftPanelModel.CraftTab.Implement:
                    break;
                case CraftPanelModel.CraftTab.Constructions:
                    break;
                case CraftPanelModel.CraftTab.Smelter:
                    _smelterTab.gameObject.SetActive(false);
                    break;
                case CraftPanelModel.CraftTab.Cauldron:
                    _cauldronTab.gameObject.SetActive(false);
                    break;
                case CraftPanelModel.CraftTab.Campfire:
                    _campfireTab.gameObject.SetActive(false);
                    break;
                case CraftPanelModel.CraftTab.Anvil:
                    _anvilTab.gameObject.SetActive(false);
                    break;
                case CraftPanelModel.CraftTab.Workshop:
                    _workshopTab.gameObject.SetActive(false);
                    break;
            }
        }

        public void PlaySound(SoundsManagerView.SoundType soundType)
        {
            _soundManagerView.PlaySound(soundType);
        }

        /// <summary>
        /// Raises OnCraftTabPressed just as a tab click would, leaving the event's handlers to
        /// decide what to show.
        /// </summary>
        public void SetDeviceTab(CraftPanelModel.CraftTab tab)
        {
            OnCraftTabPressed?.Invoke(this, new CraftPanelModel.CraftTabPressedEventArgs
            {
                CraftTab = tab
            });
        }

        /// <summary>
        /// Every listed case sets exactly one of the eight IsActive flags to true and reactivates a
        /// device tab's GameObject, which undoes HideTab. For example, SetTab(Anvil) activates the
        /// anvil tab, sets only its flag, and fills the grid with the anvil asset's Recipes. An
        /// unlisted value leaves the flags as they are and clears the grid.
        /// </summary>
        public void SetTab(CraftPanelModel.CraftTab tab)
        {
            // Clearing first keeps the previous tab's recipes out of the grid.
            _craftBlueprints.Clear(); 
            
            switch (tab)
            {
                case CraftPanelModel.CraftTab.Resources:
                    _resourcesTab.IsActive = true;
                    _implementsTab.IsActive = false;
                    _buildingsTab.IsActive = false;
                    _smelterTab.IsActive = false;
                    _cauldronTab.IsActive = false;
                    _campfireTab.IsActive = false;
                    _anvilTab.IsActive = false;
                    _workshopTab.IsActive = false;
                    _craftBlueprints.AddRange(_blueprintResourcesScriptableObject.Recipes);
                    break;
                case CraftPanelModel.CraftTab.Implement:
                    _resourcesTab.IsActive = false;
                    _implementsTab.IsActive = true;
                    _buildingsTab.IsActive = false;
                    _smelterTab.IsActive = false;
                    _cauldronTab.IsActive = false;
                    _campfireTab.IsActive = false;
                    _anvilTab.IsActive = false;
                    _workshopTab.IsActive = false;
                    _craftBlueprints.AddRange(_blueprintImplementsScriptableObject.Recipes);
                    break;
                case CraftPanelModel.CraftTab.Constructions:
                    _resourcesTab.IsActive = false;
                    _implementsTab.IsActive = false;
                    _buildingsTab.IsActive = true;
                    _smelterTab.IsActive = false;
                    _cauldronTab.IsActive = false;
                    _campfireTab.IsActive = false;
                    _anvilTab.IsActive = false;
                    _workshopTab.IsActive = false;
                    _craftBlueprints.AddRange(_blueprintBuildingsScriptableObject.Recipes);
                    break;
                case CraftPanelModel.CraftTab.Smelter:
                    _resourcesTab.IsActive = false;
                    _implementsTab.IsActive = false;
                    _buildingsTab.IsActive = false;
                    _smelterTab.gameObject.SetActive(true);
                    _smelterTab.IsActive = true;
                    _cauldronTab.IsActive = false;
                    _campfireTab.IsActive = false;
                    _anvilTab.IsActive = false;
                    _workshopTab.IsActive = false;
                    _craftBlueprints.AddRange(_blueprintSmelterScriptableObject.Recipes);
                    break;
                case CraftPanelModel.CraftTab.Cauldron:
                    _resourcesTab.IsActive = false;
                    _implementsTab.IsActive = false;
                    _buildingsTab.IsActive = false;
                    _smelterTab.IsActive = false;
                    _cauldronTab.gameObject.SetActive(true);
                    _cauldronTab.IsActive = true;
                    _campfireTab.IsActive = false;
                    _anvilTab.IsActive = false;
                    _workshopTab.IsActive = false;
                    _craftBlueprints.AddRange(_blueprintCauldronScriptableObject.Recipes);
                    break;
                case CraftPanelModel.CraftTab.Campfire:
                    _resourcesTab.IsActive = false;
                    _implementsTab.IsActive = false;
                    _buildingsTab.IsActive = false;
                    _smelterTab.IsActive = false;
                    _cauldronTab.IsActive = false;
                    _campfireTab.gameObject.SetActive(true);
                    _campfireTab.IsActive = true;
                    _anvilTab.IsActive = false;
                    _workshopTab.IsActive = false;
                    _craftBlueprints.AddRange(_blueprintCampfireScriptableObject.Recipes);
                    break;
                case CraftPanelModel.CraftTab.Anvil:
                    _resourcesTab.IsActive = false;
                    _implementsTab.IsActive = false;
                    _buildingsTab.IsActive = false;
                    _smelterTab.IsActive = false;
                    _cauldronTab.IsActive = false;
                    _campfireTab.IsActive = false;
                    _anvilTab.gameObject.SetActive(true);
                    _anvilTab.IsActive = true;
                    _workshopTab.IsActive = false;
                    _craftBlueprints.AddRange(_blueprintAnvilScriptableObject.Recipes);
                    break;
                case CraftPanelModel.CraftTab.Workshop:
                    _resourcesTab.IsActive = false;
                    _implementsTab.IsActive = false;
                    _buildingsTab.IsActive = false;
                    _smelterTab.IsActive = false;
                    _cauldronTab.IsActive = false;
                    _campfireTab.IsActive = false;
                    _anvilTab.IsActive = false;
                    _workshopTab.gameObject.SetActive(true);
                    _workshopTab.IsActive = true;
                    _craftBlueprints.AddRange(_blueprintWorkshopScriptableObject.Recipes);
                    break;
            }

            // Fill gets the same list instance that _craftBlueprints holds.
            Fill(_craftBlueprints);
        }

        /// <summary>
        /// Rebuilds the grid from scratch: every existing child is destroyed, then one slot is
        /// created per blueprint in list order. An empty list leaves the grid empty.
        /// </summary>
        public void Fill(List<CraftBlueprint> blueprints)
        {
            foreach (Transform child in _gridLayoutGroup.transform) 
            {
                // Unity defers Destroy until the end of the frame, so the old children stay under
                // the transform briefly. Clearing _currentCraftSlots makes GetSlot see only the
                // new slots.
                Destroy(child.gameObject);
            }
            
            _currentCraftSlots.Clear();
            
            foreach (var blueprint in blueprints)
            {
                var inventorySlotView = Instantiate(_inventorySlotPrefab, _gridLayoutGroup.transform);
                // The slot shows the blueprint's result item and its Count, not the ingredients.
                var item = _inventoryPanelView.GetItem(blueprint.ResultItem.ItemdId);
                
                inventorySlotView.Init();
                inventorySlotView.SetItem(item, blueprint.ResultItem.Count, string.Empty, 0);
                // Since C# 5 each foreach iteration has its own variable, so each slot's lambda
                // captures its own blueprint and reports its own recipe.
                inventorySlotView.OnSlotPressed += (sender, e) =>
                {
                    OnSlotPressed?.Invoke(sender, new InventorySlotView.CraftSlotEventArgs()
                    {
                        Item = e.Item,
                        Blueprint = blueprint
                    });
                };
                
                _currentCraftSlots.Add(inventorySlotView);
            }
        }

        /// <summary>
        /// Returns null when no current slot has this id; if several match, it returns the first in
        /// grid order.
        /// </summary>
        public InventorySlotView GetSlot(int id)
        {
            return _currentCraftSlots.FirstOrDefault(x => x.GetId() == id);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// The tooltip is hidden first, then OnHidden is raised while the panel is still active,
        /// and only then is the panel deactivated.
        /// </summary>
        public void Hide()
        {
            _tooltipView.Hide();
            
            OnHidden?.Invoke(this, new CraftPanelModel.CraftTabCloseEventArgs
            {
                IsAllTabClosed = false
            });
            
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs the same sequence as Hide but reports IsAllTabClosed true, which lets handlers tell
        /// the two kinds of closing apart.
        /// </summary>
        public void HideAllTabs()
        {
            _tooltipView.Hide();
            
            OnHidden?.Invoke(this, new CraftPanelModel.CraftTabCloseEventArgs
            {
                IsAllTabClosed = true
            });
            
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The craftEnabled flag only decides whether the tooltip shows its craft button.
        /// </summary>
        public void ShowTooltip(Item item, List<RecipeListItemModel> recipeItems, bool craftEnabled)
        {
            _tooltipView.Show(
                item, 
                recipeItems,
                craftEnabled
            );
        }
        
        public void HideTooltip()
        {
            _tooltipView.Hide();
        }
        
        /// <summary>
        /// The tooltip changes the button caption and also enables or disables the button.
        /// </summary>
        public void SetInventoryMaxCaption(bool isMax)
        {
            _tooltipView.SetInventoryMaxCaption(isMax);
        }
        
        #endregion
    }
}
