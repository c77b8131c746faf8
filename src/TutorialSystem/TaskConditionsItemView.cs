/*
 * Shows one tutorial goal as an item icon beside a count text, for example 3/5 for currentCount 3
 * and conditionCount 5.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fennolix.TutorialSystem
{
    public class TaskConditionsItemView: MonoBehaviour
    {
        [SerializeField] private Image _itemImage;
        [SerializeField] private Text _countAndCondtion;

        public void Set(Sprite itemSprite, int currentCount, int conditionCount)
        {
            _itemImage.sprite = itemSprite;
            _countAndCondtion.text = $"{currentCount}/{conditionCount}";
        }
    }
}
