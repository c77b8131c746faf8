/*
 * Shows durability by sliding a bar rectangle to the left as the value drops. Init records the
 * bar's current anchored position as full and one bar width to the left as empty. It therefore
 * runs once, with the bar in its full place, before any SetValue call.
 */
using UnityEngine;
using UnityEngine.UI;
using Fennolix.SavingSystem;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.InventorySystem
{
    public class DurabilitybarView : MonoBehaviour
    {
        [Header("Components")]
        [SerializeField] private RectTransform _progressbarRectTransform;

        private const int DangerValue = 20;
        
        private bool _isShowingDanger;
        
        private int _maxValue;
        private int _currentValue;
        private Vector2 _fullPosition;
        private Vector2 _emptyPosition;

        public void Init(int maxDurability)
        {
            _fullPosition = _progressbarRectTransform.anchoredPosition;
            _emptyPosition = new Vector2(_progressbarRectTransform.anchoredPosition.x - _progressbarRectTransform.sizeDelta.x,
                _progressbarRectTransform.anchoredPosition.y);

            _currentValue = maxDurability;
            _maxValue = maxDurability;

            Debug.Log("MAX DURABILITY: " + _maxValue);
            
            CalculateProgressbarPosition();
        }

        public void SetValue(int value)
        {
            _currentValue = value;
            CalculateProgressbarPosition();
        }
        
        private void CalculateProgressbarPosition()
        {
            // With a 200-wide bar at x 0 and a maximum of 100, a value of 25 puts the bar at x
            // -150; Vector2.Lerp clamps the fraction to 0..1.
            var fraction = (float)_currentValue / _maxValue;
            _progressbarRectTransform.anchoredPosition = Vector2.Lerp(_emptyPosition, _fullPosition, fraction);        
        }
    }
}
