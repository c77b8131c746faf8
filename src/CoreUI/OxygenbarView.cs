/*
 * Drives the oxygen bar the same way: the fill RectTransform slides between a full and an empty
 * position in proportion to the value, and a danger effect turns on at or below 10 and off above
 * it. Setup happens in Awake instead of an Init call, and the bar starts at PlayerModel.MaxOxygen.
 */
using UnityEngine;
using Fennolix.Components;
using Fennolix.Environment.Player;

namespace Fennolix.CoreUI
{
    public class OxygenbarView : MonoBehaviour
    {
        [Header("Components")]
        [SerializeField]
        private RectTransform _progressbarRectTransform;
        [SerializeField]
        private DangerBarComponent _dangerBarComponent;

        private const int DangerValue = 10;

        private bool _isShowingDanger = false;
        private int _currentValue;
        private Vector2 _fullPosition;
        private Vector2 _emptyPosition;

        /// <summary>
        /// Positions are captured in Awake, when the bar is first activated, so they are set before
        /// the first SetValue.
        /// </summary>
        public void Awake()
        {
            _fullPosition = _progressbarRectTransform.anchoredPosition;
            // Shifting left by the width puts a value of 0 one bar-width off the full place; with
            // full x 0 and width 200, k 0.5 puts the fill 100 to the left.
            _emptyPosition = new Vector2(_progressbarRectTransform.anchoredPosition.x - _progressbarRectTransform.sizeDelta.x, _progressbarRectTransform.anchoredPosition.y);
            _currentValue = PlayerModel.MaxOxygen;
            CalculateProgressbarPosition();
        }

        public void SetValue(int value)
        {
            _currentValue = value;
            CalculateProgressbarPosition();

            // The flag makes this fire only on a crossing, so repeated low values do not
            // re-trigger the effect.
            if (value <= DangerValue && !_isShowingDanger)
            {
                _isShowingDanger = true;
                _dangerBarComponent.IsShowingDangerEffect(true);
            }
            else if (value > DangerValue && _isShowingDanger)
            {
                _isShowingDanger = false;
                _dangerBarComponent.IsShowingDangerEffect(false);
            }
        }


        private void CalculateProgressbarPosition()
        {
            var k = _currentValue / (float)PlayerModel.MaxOxygen;
            _progressbarRectTransform.anchoredPosition = Vector2.Lerp(_emptyPosition, _fullPosition, k);
        }
    }
}
