/*
 * Shows details of a chosen craft result: a localized name and description, the item sprite, one
 * row per recipe ingredient model, and a craft button. A click on that button raises
 * OnCraftPressed. Call Init once to wire the button; the tooltip then stays hidden until Show.
 */
using System;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Fennolix.InventorySystem;

namespace Fennolix.CraftSystem
{
    public class CraftTooltipView : MonoBehaviour
    {
        #region Attributes
        
        [Header("Prefab")]
        [SerializeField]
        private RecipeListItemView _recipeListItem;
        [SerializeField]
        private Text _itemName;
        [SerializeField]
        private Text _itemDescription;
        [SerializeField]
        private Image _itemImage;
        [SerializeField]
        private VerticalLayoutGroup _verticalLayoutGroup;
        [SerializeField]
        private Button _craftButton;
        [SerializeField]
        private Text _craftButtonText;
        
        #endregion
        
        #region Events
        
        public event EventHandler OnCraftPressed;
        
        #endregion

        #region Methods

        /// <summary>
        /// Ends by hiding the tooltip, so it starts out invisible.
        /// </summary>
        public void Init()
        {
            _craftButton.onClick.AddListener(() =>
            {
                OnCraftPressed?.Invoke(this, EventArgs.Empty);
            });
            
            Hide();
        }
        
        /// <summary>
        /// A true value swaps in the full-inventory caption and disables the Button component so
        /// clicks do nothing. Whether the button is visible is decided separately by Show.
        /// </summary>
        public void SetInventoryMaxCaption(bool isMax)
        {
            if (isMax)
            {
                _craftButtonText.text = LanguageManager.Instance.GetTextValue("#INVENTORY_IS_FULL");
                _craftButton.enabled = false;
            }
            else
            {
                _craftButtonText.text = LanguageManager.Instance.GetTextValue("#CRAFT");
                _craftButton.enabled = true;
            }
        }
        
        /// <summary>
        /// The item's Name and Description are localization keys resolved through LanguageManager.
        /// The ingredient rows are destroyed and rebuilt from recipeItems on every call.
        /// </summary>
        public void Show(Item item, List<RecipeListItemModel> recipeItems, bool craftEnabled)
        {
            _itemName.text = LanguageManager.Instance.GetTextValue(item.Name);
            _itemImage.sprite = item.Sprite;
            _itemDescription.text = LanguageManager.Instance.GetTextValue(item.Description);

            foreach (Transform child in _verticalLayoutGroup.transform) 
            {
                Destroy(child.gameObject);
            }
            
            foreach (var model in recipeItems)
            {
                var recipeItem = Instantiate(_recipeListItem, _verticalLayoutGroup.transform);
                recipeItem.SetInfo(model);
            }

            // Showing or hiding the button is independent of the enabled state that
            // SetInventoryMaxCaption sets.
            _craftButton.gameObject.SetActive(craftEnabled);
            
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
        
        #endregion
    }
}
