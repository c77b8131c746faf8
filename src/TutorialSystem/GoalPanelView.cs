/*
 * Pops in a panel showing two item sprites by scaling it up from a tenth of its size, and shrinks
 * it away before deactivating it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fennolix.TutorialSystem
{
    public class GoalPanelView : MonoBehaviour
    {
        [SerializeField] private Image _firstItem;
        [SerializeField] private Image _secondItem;
        
        public void Show(Sprite first, Sprite second)
        {
            _firstItem.sprite = first;
            _secondItem.sprite = second;
            
            // Stops a running Hide so that its completion cannot deactivate the panel that was
            // just shown.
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
