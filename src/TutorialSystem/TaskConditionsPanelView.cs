/*
 * Panel with two goal rows, each filled from an item's sprite and a TaskCondition's counts. Show
 * and Hide pop it in from a tenth of its size and shrink it out over half a second.
 */
using Fennolix.InventorySystem;
using UnityEngine;

namespace Fennolix.TutorialSystem
{
    public class TaskConditionsPanelView: MonoBehaviour
    {
        [SerializeField] private TaskConditionsItemView _firstConditionItemView;
        [SerializeField] private TaskConditionsItemView _secondConditionItemView;
        
        public void SetFirstCondition(Item item, TaskCondition taskCondition)
        {
            _firstConditionItemView.Set(item.Sprite, taskCondition.CurrentCount, taskCondition.ConditionCount);
        }
        
        public void SetSecondCondition(Item item, TaskCondition taskCondition)
        {
            _secondConditionItemView.Set(item.Sprite, taskCondition.CurrentCount, taskCondition.ConditionCount);
        }

        public void Show()
        {
            // Cancelling first keeps an unfinished Hide from deactivating the panel after it has
            // been shown again.
            LeanTween.cancel(gameObject);
            transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            gameObject.SetActive(true);
            LeanTween.scale(gameObject, Vector3.one, 0.5f);
        }

        public void Hide()
        {
            LeanTween.scale(gameObject, new Vector3(0.1f, 0.1f, 0.1f), 0.5f).setOnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        }
    }
}
