/*
 * Drives the hunger bar by sliding its fill RectTransform between a full position and an empty
 * one, and toggles a danger effect when the value crosses a threshold. Init must run once, with
 * the bar at its full position, before any SetValue; each SetValue stores the value, repositions
 * the bar, then updates the danger state.
 */
using UnityEngine;
using Fennolix.Components;
using Fennolix.Environment.Player;

namespace Fennolix.CoreUI
{
    public class HungerbarView : MonoBehaviour
    {
        [Header("Components")]
        [SerializeField]
        private RectTransform _progressbarRectTransform;
        [SerializeField]
        private DangerBarComponent _dangerBarComponent;

        private const int DangerValue = 20;

        /// <summary>
        /// Tracks the effect's state so it is toggled only on a crossing: values 25, 18, 15, 21
        /// turn it on at 18 and off at 21.
        /// </summary>
        private bool _isShowingDanger = false;
        private int _currentValue;
        private Vector2 _fullPosition;
        private Vector2 _emptyPosition;

        public void Init()
        {
            _fullPosition = _progressbarRectTransform.anchoredPosition;
            // Empty is the full position shifted left by the bar's own width: full x 0 and width
            // 200 give empty x -200.
            _emptyPosition = new Vector2(_progressbarRectTransform.anchoredPosition.x - _progressbarRectTransform.sizeDelta.x, _progressbarRectTransform.anchoredPosition.y);
            _currentValue = PlayerModel.MaxHungryPoints;
            CalculateProgressbarPosition();
        }

        public void SetValue(int value)
        {
            _currentValue = value;
            CalculateProgressbarPosition();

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
            // The scale is 0 to 100, so 50 gives k = 0.5, halfway between empty and full; values
            // outside the range are clamped by Lerp.
            var k = _currentValue / (float)PlayerModel.MaxHungryPoints;
            _progressbarRectTransform.anchoredPosition = Vector2.Lerp(_emptyPosition, _fullPosition, k);
        }
    }
}
