/*
 * Runs the construction picker panel. It lists the building and device items the player owns,
 * steps through them with next and previous buttons, and raises events for the current choice.
 * Init must run first; it merges both item catalogues and wires the buttons.
 * UpdateSelectingConstructions rebuilds the owned list from the saved inventory, keeps the
 * remembered id while it is still owned, otherwise falls back to the item at the current index,
 * and shows that item with its count. OnSelectedConstruction fires on every refresh, with null
 * when nothing is owned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fennolix.InventorySystem;
using Fennolix.SavingSystem.Repositories;
using UnityEngine;
using UnityEngine.UI;

namespace Fennolix.BuildSystem
{
    public class SelectConstructionView : MonoBehaviour
    {
        [SerializeField] private Button _setConstructionButton;
        [SerializeField] private Button _nextConstructionButton;
        [SerializeField] private Button _previousConstructionButton;

        [SerializeField] private InventorySlotView _currentConstructionSlotView;

        [Header("Scriptable objects")]
        [SerializeField] private ConstructionsItemsScriptableObject _constuctionsItems;
        [SerializeField] private DevicesItemsScriptableObject _devicesItems;
        
        [Header("Inventory")]
        [SerializeField] private InventoryPanelView _inventoryPanelView;
        
        public event EventHandler <SelectConstructionModel.SelectConstructionEventArgs> OnSetConstructionButtonPressed;
        public event EventHandler <SelectConstructionModel.SelectConstructionEventArgs> OnSelectedConstruction;

        private List<Item> _itemsToBuild;
        /// <summary>
        /// Id of the item shown; it survives refreshes and Show while still owned, and is null when
        /// nothing is owned.
        /// </summary>
        private int? _cachedConstructionId;

        private int _currentSlotIndex;

        private List<Item> _playerConstructionItems;

        public void Init()
        {
            _itemsToBuild = new List<Item>();
            _itemsToBuild.AddRange(_constuctionsItems.Items);
            _itemsToBuild.AddRange(_devicesItems.Items);

            _setConstructionButton.onClick.AddListener(() =>
            {
                // Reading .Value relies on the id set by the last refresh; the branch that clears
                // it also hides this button.
                OnSetConstructionButtonPressed?.Invoke(this, new SelectConstructionModel.SelectConstructionEventArgs{ SelectedId = _cachedConstructionId.Value});
            });
            
            _previousConstructionButton.onClick.AddListener(() =>
            {
                PreviousConstructionItem();
            });
            
            _nextConstructionButton.onClick.AddListener(() =>
            {
                NextConstructionItem();
            });

            _playerConstructionItems = new List<Item>();
        }
        
        public void IsShowingBuildMode(bool isShowing)
        {
            if (isShowing) Show();
            else           Hide();
        }
        
        public void Show()
        {
            // The index resets to zero, but a cached id that is still owned moves it back to that
            // item during the refresh.
            _currentSlotIndex = 0;

            UpdateSelectingConstructions();
            gameObject.SetActive(true);
        }

        public void UpdateSelectingConstructions()
        {
            var playerItems = InventorySaveRepository.GetAll();
            // Intersect keeps catalogue order and drops duplicates: catalogue [3, 7, 9] and
            // inventory [9, 3, 3] give [3, 9].
            var playerConstructionItemIds = _itemsToBuild.Select(x => x.Id).Intersect(playerItems.Select(x => x.ItemId)).ToList();

            _playerConstructionItems = new List<Item>();

            foreach (var playerConstructionItemId in playerConstructionItemIds)
            {
                _playerConstructionItems.Add(_inventoryPanelView.GetItem(playerConstructionItemId));
            }

            if (_playerConstructionItems.Count == 0)
            {
                _currentConstructionSlotView.SetEmpty();
                _setConstructionButton.gameObject.SetActive(false);
                OnSelectedConstruction?.Invoke(this, new SelectConstructionModel.SelectConstructionEventArgs()
                {
                    SelectedId = null
                });
                _cachedConstructionId = null;
                return;
            }
            
            // Clamp after the list shrinks, e.g. index 4 with three owned items becomes 2.
            if (_currentSlotIndex >= _playerConstructionItems.Count)
                _currentSlotIndex = _playerConstructionItems.Count - 1;

            if (_cachedConstructionId == null || !_playerConstructionItems.Select(x => x.Id).Contains(_cachedConstructionId.Value))
            {
                _cachedConstructionId = _playerConstructionItems[_currentSlotIndex].Id;
            }
            // The index follows the kept choice, so next and previous step from the item shown.
            _currentSlotIndex = _playerConstructionItems.FindIndex(x => x.Id == _cachedConstructionId.Value);

            var itemToSet = _playerConstructionItems[_currentSlotIndex];
            // The count shown is the saved inventory total for this id.
            var playerItemCount = InventorySaveRepository.GetCountOfItem(_cachedConstructionId.Value);
            
            _currentConstructionSlotView.SetItem(itemToSet, playerItemCount, string.Empty, 0);
            _setConstructionButton.gameObject.SetActive(true);

            OnSelectedConstruction?.Invoke(this, new SelectConstructionModel.SelectConstructionEventArgs()
            {
                SelectedId = itemToSet.Id
            });
        }

        private void PreviousConstructionItem()
        {
            if (_playerConstructionItems.Count == 0) return;
            
            // Wraps from the first item to the last; the id is cached before the refresh so it
            // takes precedence over the index.
            _currentSlotIndex = _currentSlotIndex - 1 >= 0 
                                ? _currentSlotIndex - 1 
                                : _playerConstructionItems.Count - 1;
            _cachedConstructionId = _playerConstructionItems[_currentSlotIndex].Id;
            UpdateSelectingConstructions();
        }
        
        private void NextConstructionItem()
        {
            if (_playerConstructionItems.Count == 0) return;
            // Wraps past the last item to index 0, e.g. with three items index 2 goes to 0.
            _currentSlotIndex = _playerConstructionItems.Count <= _currentSlotIndex + 1
                                ? 0
                                : _currentSlotIndex + 1;
            _cachedConstructionId = _playerConstructionItems[_currentSlotIndex].Id;
            UpdateSelectingConstructions();
        }

        public void Hide()
        {
            // Hiding keeps the cached id, so a later Show returns to the same item if it is still
            // owned.
            _setConstructionButton.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }
    }
}
