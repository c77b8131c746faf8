/*
 * Drives the tab bar that switches between inventory and crafting. A tab click only raises
 * OnTabPressed with the chosen State. The highlighted tab changes only when Show(state) is called,
 * which also reveals the bar. IsActive is flipped by Toggle and is not read anywhere in this
 * class.
 */
using System;
using UnityEngine;

namespace Fennolix.InventorySystem
{
    public class InventoryCraftTabsView : MonoBehaviour
    {
        public enum State
        {
            Inventory,
            Craft
        }

        [SerializeField]
        private InventoryTabView _inventoryTabButton;
        [SerializeField]
        private InventoryTabView _craftTabButton;

        /// <summary>
        /// Show and Hide leave this flag untouched; only Toggle changes it here.
        /// </summary>
        public bool IsActive;

        public void Toggle()
        {
            IsActive = !IsActive;
        }

        public event EventHandler<InventoryCraftEventArgs> OnTabPressed;
        /// <summary>
        /// Carries which tab was clicked to OnTabPressed listeners.
        /// </summary>
        public class InventoryCraftEventArgs:EventArgs
        {
            public State SelectedState;
        }


        public void Init()
        {
            // Each click builds a new args object, so a listener cannot change what later clicks
            // report.
            _inventoryTabButton.Button.onClick.AddListener(()=>OnTabPressed?.Invoke(this, new InventoryCraftEventArgs
            {
                SelectedState = State.Inventory
            }));
            _craftTabButton.Button.onClick.AddListener(()=>OnTabPressed?.Invoke(this, new InventoryCraftEventArgs
            {
                SelectedState = State.Craft
            }));
        }

        public void Show(State state)
        {
            // A value outside Inventory or Craft leaves both tab flags unchanged but still shows
            // the bar.
            switch (state)
            {
                case State.Inventory:
                    _inventoryTabButton.IsActive = true;
                    _craftTabButton.IsActive = false;
                    break;
                case State.Craft:
                    _inventoryTabButton.IsActive = false;
                    _craftTabButton.IsActive = true;
                    break;
            }

            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }

}
