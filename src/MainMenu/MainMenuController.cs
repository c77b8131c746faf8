/*
 * Drives main-menu navigation as a small state machine. Each view event sets
 * MainMenuModel.CurrentState and then calls the view's Show with the same state, which keeps the
 * model and the visible screen in step. The forward path runs from the main screen to Characters,
 * then to Worlds once a character is picked; Settings branches off the main screen. Back buttons
 * and the device back key walk the same path in reverse.
 */
using System;
using System.Linq;
using Fennolix.SavingSystem;

namespace Fennolix.MainMenu
{
    public class MainMenuController
    {
        private MainMenuModel _model;

        private MainMenuView _view;

        public MainMenuController(MainMenuView view, MainMenuModel model)
        {
            _view = view;
            _model = model;

            _view.OnPlayButtonPressed += HandlePlayButtonPressed;
            _view.OnSettingsButtonPressed += HandleSettingsButtonPressed;
            _view.OnCharactersBackButtonPressed += HandleCharactersBackButtonPressed;
            _view.OnWorldsBackButtonPressed += HandleWorldsBackButtonPressed;
            _view.OnCharacterItemPressed += HandleCharacterItemPressed;
            _view.OnSettingsBackButtonPressed += HandleSettingsBackButtonPressed;
            _view.OnBackDeviceButtonPressed += HandleBackDeviceButtonPressed;

            // Starts on the main screen. This matches the model's default state, since MainScreen
            // is the enum's first value.
            _view.Show(MainMenuModel.MainMenuState.MainScreen);
        }

        /// <summary>
        /// Maps each state to its parent: Worlds returns to Characters, Characters and Settings
        /// return to the main screen, and on the main screen the application quits.
        /// </summary>
        private void HandleBackDeviceButtonPressed(object sender, EventArgs e)
        {
            switch (_model.CurrentState)
            {
                case MainMenuModel.MainMenuState.MainScreen:
                    _view.Exit();
                    break;

                case MainMenuModel.MainMenuState.Characters:
                    _model.CurrentState = MainMenuModel.MainMenuState.MainScreen;
                    _view.Show(MainMenuModel.MainMenuState.MainScreen);
                    break;
                
                case MainMenuModel.MainMenuState.Worlds:
                    _model.CurrentState = MainMenuModel.MainMenuState.Characters;
                    _view.Show(MainMenuModel.MainMenuState.Characters);
                    break;
                
                case MainMenuModel.MainMenuState.Settings:
                    _model.CurrentState = MainMenuModel.MainMenuState.MainScreen;
                    _view.Show(MainMenuModel.MainMenuState.MainScreen);
                    break;
            }
        }

        private void HandleSettingsButtonPressed(object sender, EventArgs e)
        {
            _model.CurrentState = MainMenuModel.MainMenuState.Settings;
            _view.Show(MainMenuModel.MainMenuState.Settings);
        }

        private void HandleSettingsBackButtonPressed(object sender, EventArgs e)
        {
            _model.CurrentState = MainMenuModel.MainMenuState.MainScreen;
            _view.Show(MainMenuModel.MainMenuState.MainScreen);
        }

        private void HandleWorldsBackButtonPressed(object sender, EventArgs e)
        {
            _model.CurrentState = MainMenuModel.MainMenuState.Characters;
            _view.Show(MainMenuModel.MainMenuState.Characters);
        }

        private void HandleCharacterItemPressed(object sender, CharacterListItemView.CharacterListItemEventArgs e)
        {
            // Picks the saved character whose id matches the pressed item and makes it the current
            // one before the worlds screen opens. If nothing matches, CurrentCharacter becomes
            // null.
            SavingManager.Instance.SaveData.CurrentCharacter = SavingManager.Instance.SaveData.Characters.FirstOrDefault(x => x.Id == e.Id);

            _model.CurrentState = MainMenuModel.MainMenuState.Worlds;
            _view.Show(MainMenuModel.MainMenuState.Worlds);
        }

        private void HandleCharactersBackButtonPressed(object sender, EventArgs e)
        {
            _model.CurrentState = MainMenuModel.MainMenuState.MainScreen;
            _view.Show(MainMenuModel.MainMenuState.MainScreen);
        }

        private void HandlePlayButtonPressed(object sender, EventArgs e)
        {
            _model.CurrentState = MainMenuModel.MainMenuState.Characters;
            _view.Show(MainMenuModel.MainMenuState.Characters);
        }
    }
}
