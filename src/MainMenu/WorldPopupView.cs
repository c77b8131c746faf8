/*
 * Sliding popup for the worlds screen with two panels: one collects a new world's name and
 * tutorial choice, and the other asks to confirm a removal. Show resets the create controls,
 * places the popup at the top point and tweens it to the middle with LeanTween. ClosePopup slides
 * it up and Hide slides it down, and both finish in HandleHidden. Okay raises OnOkayPressed and
 * leaves the popup open showing progress text, which SetPercentCompleted updates until Hide or the
 * close button dismisses it.
 */
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Fennolix.SavingSystem;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.MainMenu
{
	public class WorldPopupView : MonoBehaviour
	{
		public class CreateWorldPopupEventArgs : EventArgs
		{
			public string Name { get; set; }
			public bool IsTutorialEnabled { get; set; }
		}
		
		public class ConfirmRemovingWorldPopupEventArgs : EventArgs
		{
			public bool IsConfirm { get; set; }
		}
		
		public enum PopupType
		{
			CreateWorld,
			ConfirmRemoving
		}

		public event EventHandler<CreateWorldPopupEventArgs> OnOkayPressed;
		public event EventHandler OnNameEnteredAndClosed;
		public event EventHandler OnClosePressed;
		public event EventHandler<ConfirmRemovingWorldPopupEventArgs> OnRemovingConfirmed;

		/// <summary>
		/// Duration, in seconds, of each slide in or out.
		/// </summary>
		private const float MovingTime = 0.5f;
		
		[SerializeField] private Transform _topPopupPoint;
		[SerializeField] private Transform _bottomPopupPoint;
		[SerializeField] private Transform _middlePopupPoint;
		[SerializeField] private GameObject _darkEffectBackground;

		[Header("Create world")]
		[SerializeField] private InputField _nameInputField;
		[SerializeField] private Button _okayButton;
		[SerializeField] private Text _okayButtonText;
		[SerializeField] private Text _percentCompletedText;
		[SerializeField] private Toggle _enableTutorialToggle;
		[SerializeField] private GameObject _createWorldPanel;

		[SerializeField] private Button _closeButton;
		
		[Header("Confirm removing world")]
		[SerializeField] private Text _confirmText;
		[SerializeField] private Button _confirmButton;
		[SerializeField] private Button _cancelButton;
		[SerializeField] private GameObject _confirmPanel;
		
		public void Init()
		{
			_okayButton.onClick.AddListener(() => Okay());
			_closeButton.onClick.AddListener(() => ClosePopup());
			_confirmButton.onClick.AddListener(() => OnRemovingConfirmed?.Invoke(this, new ConfirmRemovingWorldPopupEventArgs()
			{
				IsConfirm = true
			}));
			_cancelButton.onClick.AddListener(() => OnRemovingConfirmed?.Invoke(this, new ConfirmRemovingWorldPopupEventArgs()
			{
				IsConfirm = false
			}));
			
			// The popup and its dimming background stay hidden until Show is called.
			gameObject.SetActive(false);
			_darkEffectBackground.SetActive(false);
		}
		
		private void ClosePopup()
		{
			LeanTween.move(gameObject, _topPopupPoint.position, MovingTime).setOnComplete(l =>
			{
				HandleHidden();
			});
		}

		private void Okay()
		{
			// Whitespace-only names are ignored: a name such as "  " trims to empty and nothing
			// happens. The untrimmed text is what gets sent.
			if (_nameInputField.text.Trim() == string.Empty)
				return;

			_okayButtonText.text = LanguageManager.Instance.GetTextValue("#PLEASE_WAIT...");
			// Disabling the button stops repeated presses while progress is shown. Show re-enables
			// it.
			_okayButton.interactable = false;
			_percentCompletedText.gameObject.SetActive(true);
			
			OnOkayPressed?.Invoke(this, new CreateWorldPopupEventArgs()
			{
				Name = _nameInputField.text,
				IsTutorialEnabled = _enableTutorialToggle.isOn
			});
		}

		public void Hide()
		{
			LeanTween.move(gameObject, _bottomPopupPoint.position, MovingTime).setOnComplete(l =>
			{
				HandleHidden();
			});
		}

		public void SetPercentCompleted(int percent)
		{
			// For example, 45 yields the localized prefix followed by " 45/100".
			_percentCompletedText.text = LanguageManager.Instance.GetTextValue("#GENERATING_WORLD:") + " " + percent + "/100";
		}

		private void HandleHidden()
		{
			// Raised on every close, whether from the close button or from Hide, before the object
			// is deactivated.
			OnNameEnteredAndClosed?.Invoke(this, EventArgs.Empty);
			gameObject.SetActive(false);
			_darkEffectBackground.SetActive(false);
		}
		
		public void Show(PopupType popupType, WorldInfo world)
		{
			_nameInputField.text = string.Empty;
			_okayButtonText.text = "OK";
			_percentCompletedText.gameObject.SetActive(false);
			_okayButton.interactable = true;

			// The tutorial option is offered only when the inventory repository is empty. Once any
			// entry exists, the toggle is forced off and locked.
			if (InventorySaveRepository.GetAll().Count > 0)
			{
				_enableTutorialToggle.isOn = false;
				_enableTutorialToggle.interactable = false;
			}
			else
			{
				_enableTutorialToggle.isOn = true;
				_enableTutorialToggle.interactable = true;
			}

			// Starting from the top point makes every show slide down into the middle.
			transform.position = _topPopupPoint.position;
			_darkEffectBackground.SetActive(true);
			switch (popupType)
			{
				case PopupType.CreateWorld:
					SetPercentCompleted(0);
					_createWorldPanel.SetActive(true);
					_confirmPanel.SetActive(false);
					break;
				
				case PopupType.ConfirmRemoving:
					_createWorldPanel.SetActive(false);
					_confirmPanel.SetActive(true);
					// world is read only in this branch, so the create path can pass null.
					_confirmText.text = LanguageManager.Instance.GetTextValue("#DO_YOU_WANT_TO_DELETE") + " " + world.Name + " ?";
					break;
			}
			gameObject.SetActive(true);
			LeanTween.move(gameObject, _middlePopupPoint.position, MovingTime);
		}
	}
}
