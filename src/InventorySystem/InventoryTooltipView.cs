/*
 * A Unity tooltip panel that shows one inventory item's localized name, description and sprite,
 * and picks its action buttons by item type. Init wires the three buttons to C# events and hides
 * the panel. Show then fills the panel and makes it visible, and Hide deactivates it. For
 * implements, Show asks the equipment save repository whether the item is equipped under the given
 * unique code and stores an equip state, which the equip button's event later passes to listeners.
 * The drop button's visibility is not changed here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.InventorySystem
{
    public class InventoryTooltipView : MonoBehaviour
    {
        [SerializeField]
        private Text _itemName;
        [SerializeField]
        private Text _itemDescription;
        [SerializeField]
        private Image _itemImage;
        [SerializeField]
        private Button _dropButton;
        [SerializeField]
        private Button _useButton;
        [SerializeField]
        private Button _equipButton;
        [SerializeField]
        private Text _equipButtonText;
        public event EventHandler OnUsePressed;
        public event EventHandler<InventoryTooltipModel.EquipEventArgs> OnEquipPressed;
        public event EventHandler OnDropPressed;

        /// <summary>
        /// Set only in the Implement branch of Show, so it holds the state of the last implement
        /// shown.
        /// </summary>
        private InventoryTooltipModel.EquipState _currentEquipState;

        /// <summary>
        /// Call once, before Show, so that clicks raise the events. A second call would add the
        /// listeners again, and each click would then raise its event twice.
        /// </summary>
        public void Init()
        {
            _dropButton.onClick.AddListener(delegate
            {
                OnDropPressed?.Invoke(this, EventArgs.Empty);
            });
            _useButton.onClick.AddListener(delegate
            {
                OnUsePressed?.Invoke(this, EventArgs.Empty);
            });
            _equipButton.onClick.AddListener(delegate
            {
                // The args are built at click time, so they carry the equip state from the latest
                // Show, not the state when Init ran.
                OnEquipPressed?.Invoke(this, new InventoryTooltipModel.EquipEventArgs()
                {
                    EquipState = _currentEquipState
                });
            });
            // The panel starts hidden until Show is called.
            Hide();
        }

        public void Show(Item item, string uniqueCode)
        {
            switch (item.Type)
            {
                case Item.ItemType.Consumable:
                    _useButton.gameObject.SetActive(true);
                    _equipButton.gameObject.SetActive(false);
                    break;
                case Item.ItemType.Implement:
                    // For example, an equipped implement gets the "#UNEQUIP" label and the Unequip
                    // state, so a click asks listeners to unequip it.
                    if (EquipmentSaveRepository.IsEquipped(item.Id, uniqueCode))
                    {
                        _useButton.gameObject.SetActive(false);
                        _equipButton.gameObject.SetActive(true);
                        _equipButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("#UNEQUIP");
                        _currentEquipState = InventoryTooltipModel.EquipState.Unequip;
                    }
                    else
                    {
                        _useButton.gameObject.SetActive(false);
                        _equipButton.gameObject.SetActive(true);
                        _equipButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("#EQUIP");
                        _currentEquipState = InventoryTooltipModel.EquipState.Equip;
                    }
                    break;
                case Item.ItemType.Resource:
                    _useButton.gameObject.SetActive(false);
                    _equipButton.gameObject.SetActive(false);
                    break;
                case Item.ItemType.Construction:
                    _useButton.gameObject.SetActive(false);
                    _equipButton.gameObject.SetActive(false);
                    break;
                case Item.ItemType.Device:
                    _useButton.gameObject.SetActive(false);
                    _equipButton.gameObject.SetActive(false);
                    break;
                // Any other type keeps the button visibility left by the previous Show.
                default:
                    break;
            }

            // The item's Name and Description are used as localization keys, not as display text.
            _itemName.text = SmartLocalization.LanguageManager.Instance.GetTextValue(item.Name);
            _itemImage.sprite = item.Sprite;
            _itemDescription.text = SmartLocalization.LanguageManager.Instance.GetTextValue(item.Description);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
