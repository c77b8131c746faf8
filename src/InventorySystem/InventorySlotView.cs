/*
 * One inventory grid cell that shows an item's sprite, a stack count for stackable items and a
 * durability bar for implements. SetItem and SetEmpty set the cached item and unique code, and a
 * press sends them with the slot's world position. A press on an empty slot raises nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Fennolix.CraftSystem;

namespace Fennolix.InventorySystem {
    public class InventorySlotView : MonoBehaviour {
        [SerializeField] private Color _selectedColor;
        [SerializeField] private Button _button;
        [SerializeField] private Image _contentImage;
        [SerializeField] private Text _countText;
        [SerializeField] private Image _slotImage;
        [SerializeField] private DurabilitybarView _durabilityBarView;

        private Item _cachedItem;
        private string _cachedUniqueCode;

        public event EventHandler<InventorySlotEventArgs> OnSlotPressed;
        
        /// <summary>
        /// Each call adds another listener, so calling Init twice would raise the event twice per
        /// press.
        /// </summary>
        public void Init() {
            _button.onClick.AddListener(() => {
                // The press handler reads the cached fields at click time, so it always reflects
                // the latest SetItem or SetEmpty.
                if (_cachedItem != null) OnSlotPressed?.Invoke(this, new InventorySlotEventArgs
                    {Slot = this, Item = _cachedItem, Position = transform.position, UniqueCode = _cachedUniqueCode});
            });
        }

        /// <summary>
        /// Call this only on a slot filled by SetItem, since SetEmpty leaves no item to read.
        /// </summary>
        public int GetId() {
            return _cachedItem.Id;
        }
        
        public string GetUniqueCode() {
            return _cachedUniqueCode;
        }

        public void UpdateDurability(int durability) {
            _durabilityBarView.SetValue(durability);
        }
        
        /// <summary>
        /// The durability argument only matters for implements; other types ignore it.
        /// </summary>
        public void SetItem(Item item, int count, string uniqueCode, int durability = 0) {
            _cachedItem = item;
            _cachedUniqueCode = uniqueCode;
            _contentImage.sprite = item.Sprite;
            _contentImage.color = Color.white;
            _contentImage.gameObject.SetActive(true);

            // Implements set the bar's range from the definition's Durability and then show the
            // current value; every other type hides the bar.
            switch (item.Type) {
                case Item.ItemType.Consumable:
                case Item.ItemType.Resource:
                case Item.ItemType.Construction:
                case Item.ItemType.Device:
                    _durabilityBarView.gameObject.SetActive(false);
                    break;
                case Item.ItemType.Implement:
                    _durabilityBarView.gameObject.SetActive(true);
                    _durabilityBarView.Init(item.Durability);
                    _durabilityBarView.SetValue(durability);
                    break;
            }

            // The count is shown only for stackable items, so a non-stackable item never shows a
            // number.
            if (item.IsStackable) {
                _countText.text = count.ToString();
                _countText.gameObject.SetActive(true);
            }
            else {
                _countText.gameObject.SetActive(false);
            }
        }

        public void SetEmpty() {
            // With no cached item, the click handler does nothing; the cached unique code is left
            // as it was.
            _cachedItem = null;
            _durabilityBarView.gameObject.SetActive(false);
            _contentImage.gameObject.SetActive(false);
            _countText.gameObject.SetActive(false);
        }
        
        public void SelectSlot() {
            _slotImage.color = _selectedColor;
        }
        
        /// <summary>
        /// Deselecting always paints white, not a stored earlier colour.
        /// </summary>
        public void DeselectSlot() {
            _slotImage.color = Color.white;
        }

        public void SetEquippedMark() {
            // The equipped mark is a black tint; SetItem puts the plain colour back.
            _contentImage.color = Color.black;
        }

        public class InventorySlotEventArgs : EventArgs {
            public InventorySlotView Slot;
            public Item Item;
            public string UniqueCode;
            public Vector3 Position;
        }
        
        public class CraftSlotEventArgs : EventArgs {
            public Item Item;
            public CraftBlueprint Blueprint;
        }
    }
}
