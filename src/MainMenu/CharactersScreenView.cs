/*
 * Unity view for the character list screen. It turns button clicks, popup results and per-item
 * presses into its own events, and it owns the slot list drawn from SavingManager's saved
 * characters. Init must run first: it initialises the popup, wires the listeners, and then creates
 * the controller, which subscribes to these events and fills the slots.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Fennolix.SavingSystem;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.MainMenu
{
	public class CharactersScreenView : MonoBehaviour
	{
		public event EventHandler OnBackButtonPressed;
		public event EventHandler OnCreateCharacterButtonPressed;
		public event EventHandler<CharacterPopupView.ConfirmRemovingCharacterPopupEventArgs> OnRemovingConfirmed;
		public event EventHandler<CharacterPopupView.CreateCharacterPopupEventArgs> OnNameEnteredAndClosed;
		public event EventHandler<CharacterListItemView.CharacterListItemEventArgs> OnCharacterItemPressed;
		public event EventHandler<CharacterListItemView.CharacterListItemEventArgs> OnRemoveItemPressed;

		[SerializeField] private Button _backButton;
		[SerializeField] private Button _createCharacterButton;
		[SerializeField] private VerticalLayoutGroup _slotsLayoutGroup;
		[SerializeField] private CharacterPopupView _createCharacterPopupView;
		[SerializeField] private CharacterListItemView _characterListItemPrefab;

		public void Init()
		{
			_createCharacterPopupView.Init();
			
			_backButton.onClick.AddListener(() => OnBackButtonPressed?.Invoke(this, EventArgs.Empty));
			_createCharacterButton.onClick.AddListener(() => OnCreateCharacterButtonPressed?.Invoke(this, EventArgs.Empty));
			
			_createCharacterPopupView.OnNameEnteredAndClosed += (object sender, CharacterPopupView.CreateCharacterPopupEventArgs e) =>
				OnNameEnteredAndClosed?.Invoke(sender, e);
			_createCharacterPopupView.OnRemovingConfirmed += (object sender, CharacterPopupView.ConfirmRemovingCharacterPopupEventArgs e) =>
				OnRemovingConfirmed?.Invoke(sender, e);
			
			// The controller is not stored here. Its handlers are attached to this view's events,
			// which keeps it reachable for as long as the view is.
			new CharactersScreenController(this, new CharactersScreenModel());
		}

		public void ShowCreateCharacterPopup(CharacterPopupView.PopupType popupType, Character character = null)
		{
			_createCharacterPopupView.Show(popupType, character);
		}

		public void HideCharactersPopup()
		{
			_createCharacterPopupView.Hide();
		}
		
		public void UpdateSlots()
		{
			// Rebuilds the list from scratch. Every existing slot is destroyed and one item is
			// instantiated per saved character, in list order, so after each call the slots match
			// the save data.
			foreach (Transform child in _slotsLayoutGroup.transform)
				Destroy(child.gameObject);

			foreach (var character in SavingManager.Instance.SaveData.Characters)
			{
				var listItemView = Instantiate(_characterListItemPrefab, _slotsLayoutGroup.transform);
				listItemView.Id = character.Id;
				listItemView.NameText.text = character.Name;
				listItemView.GoldCountText.text = character.Gold.ToString();
				// Id and texts are set before Init.
				listItemView.Init();
				// Each new item's presses are forwarded, so subscribers attach once to this view
				// rather than to every item.
				listItemView.OnItemPressed += (object sender, CharacterListItemView.CharacterListItemEventArgs e) =>
					OnCharacterItemPressed?.Invoke(sender, e);
				listItemView.OnRemoveItemPressed += (object sender, CharacterListItemView.CharacterListItemEventArgs e) =>
					OnRemoveItemPressed?.Invoke(sender, e);
			}
		}
	}
}
