/*
 * Runs the character list screen. The view raises events for creating a character, entering a
 * name, pressing remove and confirming a removal. Each handler edits the character list held by
 * SavingManager, saves it, and asks the view to rebuild its slots. Removal takes two steps: the
 * remove press stores the character's id in the model, and the later confirmation looks that id up
 * again and deletes that character.
 */
using System;
using System.Linq;
using Fennolix.SavingSystem;
using Fennolix.Environment.Player;

namespace Fennolix.MainMenu
{
	public class CharactersScreenController
	{
		private CharactersScreenModel _model;
		
		private CharactersScreenView _view;
		
		public CharactersScreenController(CharactersScreenView view, CharactersScreenModel model)
		{
			_view = view;
			_model = model;
			
			_view.OnCreateCharacterButtonPressed += HandleCreateCharacterButtonPressed;
			_view.OnNameEnteredAndClosed += HandleNameEnteredAndClosed;
			_view.OnRemoveItemPressed += HandleRemoveItemPressed;
			_view.OnRemovingConfirmed += HandleRemovingConfirmed;

			// Builds the first slot list from saved data once all four handlers are attached.
			_view.UpdateSlots();
		}

		private void HandleRemovingConfirmed(object sender, CharacterPopupView.ConfirmRemovingCharacterPopupEventArgs e)
		{
			if (!e.IsConfirm)
			{
				_view.HideCharactersPopup();
				return;
			}

			var character =
				SavingManager.Instance.SaveData.Characters.FirstOrDefault(x => x.Id == _model.CurrentPopupCharacterId);
			
			SavingManager.Instance.SaveData.Characters.Remove(character);
			SavingManager.Instance.Save();

			// The id is cleared after deletion. A cancelled confirmation leaves the stored id in
			// place until the next remove press overwrites it.
			_model.CurrentPopupCharacterId = null;
			
			_view.UpdateSlots();
			_view.HideCharactersPopup();
		}

		private void HandleRemoveItemPressed(object sender, CharacterListItemView.CharacterListItemEventArgs e)
		{
			var character =
				SavingManager.Instance.SaveData.Characters.FirstOrDefault(x => x.Id == e.Id);

			_model.CurrentPopupCharacterId = character.Id;
			
			_view.ShowCreateCharacterPopup(CharacterPopupView.PopupType.ConfirmRemoving, character);
		}

		private void HandleNameEnteredAndClosed(object sender, CharacterPopupView.CreateCharacterPopupEventArgs e)
		{
			// A new character gets a fresh GUID string id, zero gold, and full health, hunger and
			// oxygen taken from PlayerModel's maxima.
			SavingManager.Instance.SaveData.Characters.Add(new Character()
			{
				Id = Guid.NewGuid().ToString(),
				Name = e.Name,
				Gold = 0,
				Hp = PlayerModel.MaxHealthPoints,
				HnP = PlayerModel.MaxHungryPoints,
				Oxygen = PlayerModel.MaxOxygen
			});
			SavingManager.Instance.Save();
			
			_view.UpdateSlots();
		}

		private void HandleCreateCharacterButtonPressed(object sender, EventArgs e)
		{
			_view.ShowCreateCharacterPopup(CharacterPopupView.PopupType.CreateCharacter);
		}
	}
}
