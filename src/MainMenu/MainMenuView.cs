/*
 * Root Unity view of the main menu. On Awake it sets the language and frame rate; on Start it
 * initialises the child screen views, re-raises their events as its own, and then creates
 * MainMenuController. Show switches which screen is active, and Update turns the Escape key into
 * the back event. The controller decides what to show, while this class only toggles objects and
 * forwards input.
 */
using System;
using SmartLocalization;
using UnityEngine;
using Fennolix.Core;

namespace Fennolix.MainMenu
{
	public class MainMenuView : MonoBehaviour
	{
		public event EventHandler OnPlayButtonPressed;
		public event EventHandler OnSettingsButtonPressed;
		public event EventHandler OnCharactersBackButtonPressed;
		public event EventHandler OnWorldsBackButtonPressed;
		public event EventHandler OnSettingsBackButtonPressed;
		public event EventHandler<CharacterListItemView.CharacterListItemEventArgs> OnCharacterItemPressed;
		public event EventHandler OnBackDeviceButtonPressed;

		[SerializeField] private CoreGameView _coreGameView;
		[SerializeField] private MainScreenView _mainScreenView;
		[SerializeField] private CharactersScreenView _charactersScreenView;
		[SerializeField] private WorldsScreenView _worldsScreenView;
		[SerializeField] private SettingsScreenView _settingsScreenView;

		private void Awake()
		{
			// Select your language here
			switch (Application.systemLanguage)
			{
				// Russian and Spanish system languages get their own localization; every other
				// language falls back to English.
				case SystemLanguage.Russian:
					LanguageManager.Instance.ChangeLanguage("ru");
					break;
					
				case SystemLanguage.Spanish:
					LanguageManager.Instance.ChangeLanguage("es");
					break;
				
				default:
					LanguageManager.Instance.ChangeLanguage("en");
					break;
			}
			
			// Asks Unity to cap rendering at 60 frames per second.
			Application.targetFrameRate = 60;
		}
		
		private void Start()
		{
			_mainScreenView.Init();
			_charactersScreenView.Init();
			_worldsScreenView.Init();
			_settingsScreenView.Init();
			
			// The core game view is switched on just for its Init and then hidden again, so it is
			// set up in advance without showing during the menu.
			_coreGameView.gameObject.SetActive(true);
			_coreGameView.Init();
			_coreGameView.gameObject.SetActive(false);

			_mainScreenView.OnPlayButtonPressed += (object sender, EventArgs e) =>
				OnPlayButtonPressed?.Invoke(sender, e);
			_mainScreenView.OnSettingsButtonPressed += (object sender, EventArgs e) =>
				OnSettingsButtonPressed?.Invoke(sender, e);
			_charactersScreenView.OnBackButtonPressed += (object sender, EventArgs e) =>
				OnCharactersBackButtonPressed?.Invoke(sender, e);
			_charactersScreenView.OnCharacterItemPressed += (object sender, CharacterListItemView.CharacterListItemEventArgs e) =>
				OnCharacterItemPressed?.Invoke(sender, e);
			_worldsScreenView.OnBackButtonPressed += (object sender, EventArgs e) =>
				OnWorldsBackButtonPressed?.Invoke(sender, e);
			_settingsScreenView.OnBackButtonPressed += (object sender, EventArgs e) =>
				OnSettingsBackButtonPressed?.Invoke(sender, e);
			
			// Created last, after every forwarding handler is attached, because its constructor
			// subscribes to these events and immediately calls Show.
			new MainMenuController(this, new MainMenuModel());
		}

		public void Update()
		{
			// On Android the hardware back button is reported as Escape, so this one check covers
			// both the keyboard and the device back key.
			if (Input.GetKeyDown(KeyCode.Escape))
				OnBackDeviceButtonPressed?.Invoke(this, EventArgs.Empty);
		}

		public void Exit()
		{
			Application.Quit();
		}
		
		public void Show(MainMenuModel.MainMenuState state)
		{
			switch (state)
			{
				// The settings screen uses its own Show and Hide instead of SetActive, and only
				// the MainScreen and Settings cases touch it.
				case MainMenuModel.MainMenuState.MainScreen:
					_mainScreenView.gameObject.SetActive(true);
					_charactersScreenView.gameObject.SetActive(false);
					_worldsScreenView.gameObject.SetActive(false);
					_settingsScreenView.Hide();
					break;
				
				case MainMenuModel.MainMenuState.Characters:
					_mainScreenView.gameObject.SetActive(false);
					_charactersScreenView.gameObject.SetActive(true);
					_worldsScreenView.gameObject.SetActive(false);
					break;
				
				case MainMenuModel.MainMenuState.Worlds:
					_mainScreenView.gameObject.SetActive(false);
					_charactersScreenView.gameObject.SetActive(false);
					_worldsScreenView.gameObject.SetActive(true);
					break;
				
				case MainMenuModel.MainMenuState.Settings:
					_mainScreenView.gameObject.SetActive(false);
					_charactersScreenView.gameObject.SetActive(false);
					_worldsScreenView.gameObject.SetActive(false);
					_settingsScreenView.Show();
					break;
			}
		}
	}
}
