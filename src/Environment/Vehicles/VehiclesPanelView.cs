/*
 * Turns four hold-style direction buttons into horizontal and vertical axis values, and relays the
 * exit button click as OnExitButtonPressed. Init must run once before any event fires. Each press
 * sends that direction's value, and each release sends 0. Show and Hide switch the panel's
 * GameObject on and off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Fennolix.Environment.Vehicles
{
    public class VehiclesPanelView : MonoBehaviour
    {
        [SerializeField]
        private VehicleButtonView _leftButton;
        [SerializeField]
        private VehicleButtonView _rightButton;
        [SerializeField]
        private VehicleButtonView _forwardButton;
        [SerializeField]
        private VehicleButtonView _backButton;
        [SerializeField]
        private Button _exitButton;
        public event Action<float> OnHorizontalValueChanged;
        public event Action<float> OnVerticalValueChanged;

        public event Action OnExitButtonPressed;

        /// <summary>
        /// Handlers add up on each call, so calling Init twice would raise every event twice per
        /// press.
        /// </summary>
        public void Init()
        {
            _leftButton.OnPressed += () => OnHorizontalValueChanged?.Invoke(-1);
            _rightButton.OnPressed += () => OnHorizontalValueChanged?.Invoke(1);
            // Releasing either button sends 0, even if the opposite button is still held.
            _leftButton.OnReleased += () => OnHorizontalValueChanged?.Invoke(0);
            _rightButton.OnReleased += () => OnHorizontalValueChanged?.Invoke(0);
            _forwardButton.OnPressed += () => OnVerticalValueChanged?.Invoke(1);
            // Backward input has half the magnitude of forward input (1).
            _backButton.OnPressed += () => OnVerticalValueChanged?.Invoke(-0.5f);
            _forwardButton.OnReleased += () => OnVerticalValueChanged?.Invoke(0);
            _backButton.OnReleased += () => OnVerticalValueChanged?.Invoke(0);
            _exitButton.onClick.AddListener(() => OnExitButtonPressed?.Invoke());
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
