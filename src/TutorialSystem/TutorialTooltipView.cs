/*
 * Slides a localized tooltip down out of view and back up to the resting position recorded by
 * Init. Init must run before Show or ShowAndHide.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

namespace Fennolix.TutorialSystem
{
    public class TutorialTooltipView: MonoBehaviour
    {
        public const float HideTime = 0.3f;
        private const float HideDistance = 150f;
        
        [SerializeField] private Text _text;
        [SerializeField] private RectTransform _tooltipRectTransform;

        private Vector3 _initPos;

        public void Init()
        {
            Debug.Log("Local position: " + _tooltipRectTransform.localPosition);
            _initPos = _tooltipRectTransform.localPosition;
        }

        public void Show(string text)
        {
            // At the resting spot the old text is visible, so the tooltip slides down 150 units
            // first and changes its text only once hidden. At any other position, including one
            // mid-slide, the text changes at once.
            if (_tooltipRectTransform.localPosition == _initPos)
            {
                LeanTween.moveLocalY(_tooltipRectTransform.gameObject, _initPos.y - HideDistance, HideTime).setOnComplete(() =>
                {
                    _text.text = LanguageManager.Instance.GetTextValue(text);
                    LeanTween.moveLocalY(_tooltipRectTransform.gameObject, _initPos.y, HideTime);
                });
            }
            else
            {
                _text.text = LanguageManager.Instance.GetTextValue(text);
                LeanTween.moveLocalY(_tooltipRectTransform.gameObject, _initPos.y, HideTime);
            }
        }

        public void ShowAndHide(string text)
        {
            // Cancelling stops pending slides and any earlier delayed hide before a zero-length
            // tween sends the tooltip down.
            LeanTween.cancel(_tooltipRectTransform.gameObject);
            LeanTween.moveLocalY(_tooltipRectTransform.gameObject, _initPos.y - HideDistance, 0);
            _text.text = LanguageManager.Instance.GetTextValue(text);
            LeanTween.moveLocalY(_tooltipRectTransform.gameObject, _initPos.y, HideTime).setOnComplete(() =>
            {
                // The tooltip stays up for 4 seconds before sliding away.
                LeanTween.delayedCall(_tooltipRectTransform.gameObject, 4, () =>
                {
                    LeanTween.moveLocalY(_tooltipRectTransform.gameObject, _initPos.y - HideDistance, HideTime);
                });
            });
        }
    }
}
