/*
 * A sliding popup with two panels: one to enter a new character's name and one to confirm removing
 * a character. LeanTween moves it between top, middle and bottom points. Show places the popup at
 * the top, turns on the dark background and the chosen panel, then slides it to the middle. Okay
 * with a non-blank name slides it down and raises OnNameEnteredAndClosed; close slides it up, and
 * both hide the popup and background when the tween ends. Confirm and cancel only raise
 * OnRemovingConfirmed and do not move the popup, so a subscriber must call Hide.
 */
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Fennolix.SavingSystem;

namespace Fennolix.MainMenu {
    public class CharacterPopupView : MonoBehaviour
    {
        /// <summary>
        /// Seconds that each slide tween lasts.
        /// </summary>
        private const float MovingTime = 0.5f;
        
        [SerializeField] private Transform _topPopupPoint;
        [SerializeField] private Transform _bottomPopupPoint;
        [SerializeField] private Transform _middlePopupPoint;
        [SerializeField] private GameObject _darkEffectBackground;
        
        [Header("Create character")]
        [SerializeField] private InputField _nameInputField;
        [SerializeField] private Button _okayButton;
        [SerializeField] private GameObject _createCharacterPanel;
        [SerializeField] private Button _closeButton;
        
        [Header("Confirm removing world")]
        [SerializeField] private Text _confirmText;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private GameObject _confirmPanel;

        public event EventHandler<CreateCharacterPopupEventArgs> OnNameEnteredAndClosed; 
        public event EventHandler<ConfirmRemovingCharacterPopupEventArgs> OnRemovingConfirmed; 
        public event EventHandler OnClosePressed; 

        /// <summary>
        /// Run once before Show; it adds the button listeners and starts with the popup and
        /// background hidden.
        /// </summary>
        public void Init() {
            _okayButton.onClick.AddListener(() => CheckNameAndHide());
            _closeButton.onClick.AddListener(() => ClosePopup());
            
            _confirmButton.onClick.AddListener(() => OnRemovingConfirmed?.Invoke(this, new ConfirmRemovingCharacterPopupEventArgs { IsConfirm = true }));
            _cancelButton.onClick.AddListener(() => OnRemovingConfirmed?.Invoke(this, new ConfirmRemovingCharacterPopupEventArgs { IsConfirm = false }));
            
            gameObject.SetActive(false);
            _darkEffectBackground.SetActive(false);
        }

        private void ClosePopup() {
            LeanTween.move(gameObject, _topPopupPoint.position, MovingTime).setOnComplete(l => {
                HandleHidden();
            });
        }

        private void CheckNameAndHide() {
            // Trimming rejects a name of only spaces and keeps the popup open, but the event later
            // sends the untrimmed text.
            if (_nameInputField.text.Trim() == string.Empty) {
                return;
            }

            LeanTween.move(gameObject, _bottomPopupPoint.position, MovingTime).setOnComplete(l => {
                HandleNameCheckingHidden();
            });
        }

        public void Hide() {
            // Hide slides down like an accepted name, while the close button slides up.
            LeanTween.move(gameObject, _bottomPopupPoint.position, MovingTime).setOnComplete(l => {
                HandleHidden();
            });
        }

        private void HandleHidden() {
            gameObject.SetActive(false);
            
            _darkEffectBackground.SetActive(false);
        }

        private void HandleNameCheckingHidden() {
            // The field is read when the tween ends, so the name sent is whatever the field holds
            // at that moment.
            OnNameEnteredAndClosed?.Invoke(this, new CreateCharacterPopupEventArgs {Name = _nameInputField.text});
         
            HandleHidden();
        }
      
        public void Show(PopupType popupType, Character character) {
            // The field is cleared for both popup types, so a create popup always opens blank.
            _nameInputField.text = string.Empty;
            
            // Starting at the top point makes every Show slide in from above, wherever the last
            // hide left the popup.
            transform.position = _topPopupPoint.position;
            
            _darkEffectBackground.SetActive(true);

            switch (popupType) {
                case PopupType.CreateCharacter:
                    _createCharacterPanel.SetActive(true);
                    _confirmPanel.SetActive(false);
                    break;
                case PopupType.ConfirmRemoving:
                    _createCharacterPanel.SetActive(false);
                    _confirmPanel.SetActive(true);
                    // The character is read only in this case, so CreateCharacter calls never
                    // touch it.
                    _confirmText.text = $"{LanguageManager.Instance.GetTextValue("#DO_YOU_WANT_TO_DELETE")} {character.Name}?";
                    break;
            }

            gameObject.SetActive(true);

            LeanTween.move(gameObject, _middlePopupPoint.position, MovingTime);
        }

        public enum PopupType {
            CreateCharacter,
            ConfirmRemoving
        }
        
        public class CreateCharacterPopupEventArgs : EventArgs {
            public string Name { get; set; }
        }
        
        public class ConfirmRemovingCharacterPopupEventArgs : EventArgs {
            public bool IsConfirm { get; set; }
        }
    }
}
