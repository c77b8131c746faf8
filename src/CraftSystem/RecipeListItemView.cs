/*
 * Fills one recipe list row from a plain data model. The view shows a localized item name, a
 * current-over-required count and the item's sprite in its UI elements.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fennolix.CraftSystem
{
    public class RecipeListItemModel
    {
        public string ItemName;
        public int Count;
        public int CurrentCount;
        public Sprite ItemSprite;
    }
    public class RecipeListItemView : MonoBehaviour
    {
        [SerializeField] private Text _itemNameText;
        [SerializeField] private Text _itemCountText;
        [SerializeField] private Image _itemImage;

        public void SetInfo(RecipeListItemModel model)
        {
            // ItemName is passed as a lookup key to the language manager rather than shown
            // directly.
            _itemNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(model.ItemName);
            // With CurrentCount 2 and Count 5, the label reads 2/5.
            _itemCountText.text = model.CurrentCount + "/" + model.Count;
            _itemImage.sprite = model.ItemSprite;
        }
    }
}
