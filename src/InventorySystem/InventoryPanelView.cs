/*
 * Shows the inventory as a grid of slots built from saved cells and passes UI events on to whoever
 * subscribes. Init merges five item catalogues into one list, which every lookup by id uses. It
 * forwards the tooltip's buttons as the panel's own events and hands this view, plus a model
 * holding the player transform, to a new InventoryPanelController. Methods such as
 * UpdateInventory, UpdatePlayerUI and DropAll only raise events, so the work happens in
 * subscribers. Call Fill before any slot lookup or selection, since those methods read the list of
 * filled slots that Fill rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Fennolix.Ads;
using Fennolix.CraftSystem;
using Fennolix.SavingSystem;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.InventorySystem {
    public class InventoryPanelView : MonoBehaviour {
        /// <summary>
        /// Number of slots in the grid; Fill pads with empty slots up to this count and adds none
        /// once the cell list reaches it.
        /// </summary>
        public const int MaxSize = 16;

        [SerializeField] private GoogleAdsManager _googleAdsManager;
        
        /// <summary>
        /// Counts Show calls since the last interstitial ad; it is not saved, so it starts at zero
        /// for each instance.
        /// </summary>
        private int _inventoryOpenCounter;
        /// <summary>
        /// With 20, the 20th Show resets the counter and shows an ad, and another 20 opens are then
        /// needed for the next one.
        /// </summary>
        private const int OpensToAds = 20;
        
        [Header("Current World Holder")]
        [SerializeField] private Transform _currentWorldHolder;
        
        [Header("Scriptable objects")]
        [SerializeField] private ResourcesItemsScriptableObject _resourcesItems;
        [SerializeField] private ConsumablesItemsScriptableObject _consumablesItems;
        [SerializeField] private ImplementsItemsScriptableObject _implementsItems;
        [SerializeField] private ConstructionsItemsScriptableObject _constuctionsItems;
        [SerializeField] private DevicesItemsScriptableObject _devicesItems;
        
        [Header("Prefabs")]
        [SerializeField] private InventorySlotView _inventorySlotPrefab;
        
        [SerializeField] private GridLayoutGroup _gridLayoutGroup;
        [SerializeField] private InventoryTooltipView _tooltipView;

        [SerializeField] private Text _goldCountText;

        public event EventHandler<InventorySlotView.InventorySlotEventArgs> OnSlotPressed;
        public event EventHandler OnTooltipDropPressed;
        public event EventHandler<InventoryTooltipModel.EquipEventArgs> OnTooltipEquipPressed;
        public event EventHandler<InventoryTooltipModel.EquipEventArgs> OnEquipped;
        public event EventHandler OnTooltopUsePressed;
        public event EventHandler OnShowed;
        public event EventHandler OnHidden;
        public event EventHandler<InventoryPanelModel.InventoryUpdateEventArgs> OnInventoryUpdateRequested;
        public event EventHandler OnPlayerUIUpdateRequested;
        public event EventHandler OnAllDropped;

        /// <summary>
        /// Every item definition, in the order resources, consumables, implements, constructions,
        /// devices; lookups take the first match by Id, so a repeated Id in a later catalogue is
        /// never returned.
        /// </summary>
        private List<Item> _items;
        
        /// <summary>
        /// Only the slots that hold items, in the order of the cells given to Fill; the padding
        /// slots are not kept here, so an index here matches a position in that cell list.
        /// </summary>
        private List<InventorySlotView> _currentInventorySlots;

        /// <summary>
        /// Creates both lists, so it must run before any other member; a second call would add
        /// another set of tooltip forwarders and another controller.
        /// </summary>
        public void Init(Transform player) {
            _items = new List<Item>();
            _currentInventorySlots = new List<InventorySlotView>();
                
            _items.AddRange(_resourcesItems.Items);
            _items.AddRange(_consumablesItems.Items);
            _items.AddRange(_implementsItems.Items);
            _items.AddRange(_constuctionsItems.Items);
            _items.AddRange(_devicesItems.Items);
                
            _tooltipView.Init();
            _tooltipView.OnDropPressed += (sender, e) => OnTooltipDropPressed?.Invoke(sender, e);
            _tooltipView.OnUsePressed += (sender, e) => OnTooltopUsePressed?.Invoke(sender, e);
            _tooltipView.OnEquipPressed += (sender, e) => OnTooltipEquipPressed?.Invoke(sender, e);
            new InventoryPanelController(this, new InventoryPanelModel() {PlayerTransform = player});
        }
        
        public void SendEquippedEvent(InventoryTooltipModel.EquipEventArgs e) {
            OnEquipped?.Invoke(this, e);
        }

        public void InstantiateItem(int id, Transform playerTransform, string uniqueCode, int durability) {
            // Spawns the prefab of the item with this id one unit in front of the player, because
            // forward is a unit vector.
            var item = Instantiate(_items.FirstOrDefault(x => x.Id == id).ItemObject);
            item.transform.parent = _currentWorldHolder;
            item.transform.position = playerTransform.position + playerTransform.forward;
            item.UniqueCode = uniqueCode;
            item.Durability = durability;
            // Registers the spawned object in the current world's save data so it is tracked with
            // the world.
            WorldSaveRepository.GetCurrentWorld().ItemsInWorldHolder.AddItemInWorld(item);
        }

        public InventorySlotView GetSlot(int id) {
            return _currentInventorySlots.FirstOrDefault(x => x.GetId() == id);
        }

        public Item GetItem(int id) {
            return _items.FirstOrDefault(x => x.Id == id);
        }

        public List<Item> GetAllItems() {
            return _items;
        }

        public void UpdateGold(int goldCount) {
            // Concatenating with an empty string turns the count into its decimal text.
            _goldCountText.text = string.Empty + goldCount;
        }

        public void UpdateInventory() {
            // Unlike the overload below, this request names no item, so both fields are left null.
            OnInventoryUpdateRequested?.Invoke(this, new InventoryPanelModel.InventoryUpdateEventArgs {ItemId = null, UniqueCode = null});
        }
        
        public void UpdatePlayerUI() {
            OnPlayerUIUpdateRequested?.Invoke(this, EventArgs.Empty);
        }
        
        public void UpdateInventory(int id, string uniqueCode) {
            OnInventoryUpdateRequested?.Invoke(this, new InventoryPanelModel.InventoryUpdateEventArgs {ItemId = id, UniqueCode = uniqueCode});
        }
        
        public void DropAll() {
            OnAllDropped?.Invoke(this, EventArgs.Empty);
        }
            
        public void Fill(List<InventoryCell> cells) {
            // Removes every grid child, padding slots included; Destroy takes effect at the end of
            // the frame, so the old children still exist for the rest of this call.
            foreach (Transform child in _gridLayoutGroup.transform) {
                Destroy(child.gameObject);
            }

            // The tracked slots were just destroyed, so the list is rebuilt from the new cells.
            _currentInventorySlots.Clear();

            foreach (var cell in cells) {
                var item = _items.FirstOrDefault(x => x.Id == cell.ItemId);
                var slot = Instantiate(_inventorySlotPrefab, _gridLayoutGroup.transform);
                slot.Init();
                slot.SetItem(item, cell.Count, cell.UniqueCode, cell.Durability);

                // The equipped check uses both the item id and the cell's unique code, so only the
                // matching copy of an item gets the mark.
                if (EquipmentSaveRepository.IsEquipped(item.Id, cell.UniqueCode)) {
                    slot.SetEquippedMark();
                }
                
                slot.OnSlotPressed += (sender, e) => OnSlotPressed?.Invoke(sender, e);
                _currentInventorySlots.Add(slot);
            }
                
            // With 10 cells this adds 6 empty slots; with 16 or more it adds none.
            var left = MaxSize - cells.Count;
            if(left <= 0) return;
            // Padding slots are not tracked and get no press forwarding, and their own click
            // handler ignores presses because they hold no item.
            for (var i = 0; i < left; i++) {
                var slot = Instantiate(_inventorySlotPrefab, _gridLayoutGroup.transform);
                slot.Init();
                slot.SetEmpty();
            }
        }
        
        /// <summary>
        /// Returns -1 for a slot that is not tracked, such as an empty padding slot.
        /// </summary>
        public int GetSlotIndex(InventorySlotView slot) {
            return _currentInventorySlots.IndexOf(slot);
        }

        /// <summary>
        /// The index must fall within the filled slots, as the list indexer checks it.
        /// </summary>
        public void SelectByIndex(int index) {
            _currentInventorySlots[index].SelectSlot();
        }
        
        public void DeselectByIndex(int index) {
            _currentInventorySlots[index].DeselectSlot();
        }

        public void DeselectAll() {
            _currentInventorySlots.ForEach(x => x.DeselectSlot());
        }

        public void UpdateCell(int id, string uniqueCode) {
            // Both the id and the unique code must match, because several slots can show the same
            // item id.
            var slot = _currentInventorySlots.FirstOrDefault(x => x.GetId() == id && x.GetUniqueCode() == uniqueCode);
            if(slot == null) return;
            // The new durability is read from the inventory save, not passed in, so the save must
            // be updated before this call.
            slot.UpdateDurability(InventorySaveRepository.Get(id, uniqueCode).Durability);
        }
        
        public void ShowTooltip(Item item, string uniqueCode) {
            _tooltipView.Show(item, uniqueCode);
        }
        
        public void HideTooltip() {
            _tooltipView.Hide();
        }

        /// <summary>
        /// Subscribers hear OnShowed before the panel becomes active.
        /// </summary>
        public void Show() {
            OnShowed?.Invoke(this, EventArgs.Empty);
            gameObject.SetActive(true);
            
            _inventoryOpenCounter++;

            if (_inventoryOpenCounter >= OpensToAds) {
                _inventoryOpenCounter = 0;
                _googleAdsManager.ShowInterstitial();
            }
        }

        public void Hide() {
            // Closing the tooltip first means the next Show opens without a stale tooltip.
            _tooltipView.Hide();
            OnHidden?.Invoke(this, EventArgs.Empty);
            gameObject.SetActive(false);
        }
    }
}
