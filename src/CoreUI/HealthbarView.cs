/*
 * Shows health by sliding a progress rect to the left in proportion to lost health, and switches a
 * danger effect on at or below 20 points. Init records the full position and an empty position one
 * bar-width to the left, so it must run before SetValue.
 */
namespace Fennolix.CoreUI
{
    using Fennolix.Components;
    using Fennolix.Environment.Player;
    using UnityEngine;
    using UnityEngine.UI;

    public class HealthbarView : MonoBehaviour
    {
        [Header("Components")]
        [SerializeField]
        private RectTransform _progressbarRectTransform;
        [SerializeField]
        private DangerBarComponent _dangerBarComponent;
        
        private const int DangerValue = 20;
        
        private bool _isShowingDanger;
        private int _currentValue;

        private Vector2 _fullPosition;
        private Vector2 _emptyPosition;

        public void Init()
        {
            this._fullPosition = this._progressbarRectTransform.anchoredPosition;
            // The empty position is the full position moved left by the bar's width. For example,
            // a bar at x = 0 that is 200 wide empties at x = -200.
            this._emptyPosition = new Vector2(this._progressbarRectTransform.anchoredPosition.x - _progressbarRectTransform.sizeDelta.x, this._progressbarRectTransform.anchoredPosition.y);
            this._currentValue = PlayerModel.MaxHealthPoints;
            
            CalculateProgressbarPosition();
        }

        public void SetValue(int value)
        {
            this._currentValue = value;
            CalculateProgressbarPosition();
            
            // The flag means the effect changes only when the threshold is crossed. Going from 25
            // to 20 turns it on, 20 to 15 makes no call, and 15 to 21 turns it off.
            if (value <= DangerValue && !this._isShowingDanger)
            {
                this._isShowingDanger = true;
                this._dangerBarComponent.IsShowingDangerEffect(true);
            }
            else if (value > DangerValue && this._isShowingDanger)
            {
                this._isShowingDanger = false;
                _dangerBarComponent.IsShowingDangerEffect(false);
            }
        }

        private void CalculateProgressbarPosition()
        {
            // The float cast avoids integer division, which would give 0 for any value below the
            // maximum. Vector2.Lerp clamps the fraction to the range 0 to 1, so values above the
            // maximum pin the bar full and negative values pin it empty.
            var percentage = this._currentValue / (float)PlayerModel.MaxHealthPoints;
            this._progressbarRectTransform.anchoredPosition = Vector2.Lerp(this._emptyPosition, this._fullPosition, percentage);
        }
    }
}
