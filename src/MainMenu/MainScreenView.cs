/*
 * Main screen view. Init shows the application version and turns play and settings button clicks
 * into events, which MainMenuView forwards.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Fennolix.SavingSystem;

namespace Fennolix.MainMenu
{
	public class MainScreenView : MonoBehaviour
	{
		public event EventHandler OnPlayButtonPressed;
		public event EventHandler OnSettingsButtonPressed;
		
		[SerializeField] private Button _playButton;
		[SerializeField] private Button _settingsButton;
		[SerializeField] private Text _versionText;
		
		public void Init()
		{
			// Application.version is the version string set in Unity's player settings.
			_versionText.text = Application.version;

			_playButton.onClick.AddListener(() => OnPlayButtonPressed?.Invoke(this, EventArgs.Empty));
			_settingsButton.onClick.AddListener(() => OnSettingsButtonPressed?.Invoke(this, EventArgs.Empty));
			
			SetShadows();
		}

		private void SetShadows()
		{
		}
	}
}
