/*
 * Shows a pulsing danger state on a bar image using LeanTween. Enabling sets the danger colour and
 * fades to a faint copy in 0.2s. It then loops between full and faint in 0.5s steps, each tween's
 * completion starting the next. Disabling cancels the tweens on the rect and restores both images'
 * colours captured in Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fennolix.Components
{
    public class DangerBarComponent : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private Image _progressbarImage;
        [SerializeField] private RectTransform _imageRectTransform;
        
        [SerializeField] private Color _dangerColor;

        private Color _initialColor;
        private Color _progressbarInitialColor;
        private Color _dangerColorEmpty;

        private void Start()
        {
            _initialColor = _image.color;
            _progressbarInitialColor = _progressbarImage.color;
            // The faint copy keeps the danger RGB with alpha 0.1, the low end of the pulse.
            _dangerColorEmpty = new Color(_dangerColor.r, _dangerColor.g, _dangerColor.b, .1f);

        }

        public void IsShowingDangerEffect(bool isEnable)
        {
            if (isEnable)
            {
                Debug.Log("isEnable");
                _image.color = _dangerColor;
                LeanTween.color(_imageRectTransform, _dangerColorEmpty, .2f).setOnComplete(() =>
                {
                    IncreaseAlpha();
                });
            }
            else
            {
                Debug.Log("isDisabled");
                // Cancelling stops the chain; otherwise each completion callback would start the
                // next tween.
                LeanTween.cancel(_imageRectTransform);
                _image.color = _initialColor;
                _progressbarImage.color = _progressbarInitialColor;
            }
        }

        private void IncreaseAlpha()
        {
            Debug.Log("IncreaseAlpha");
            LeanTween.color(_imageRectTransform, _dangerColor, .5f).setOnComplete(() =>
            {
                DecreaseAlpha();
            });
        }

        private void DecreaseAlpha()
        {
            Debug.Log("DecreaseAlpha");
            LeanTween.color(_imageRectTransform, _dangerColorEmpty, .5f).setOnComplete(() =>
            {
                IncreaseAlpha();
            });
        }
    }
}
