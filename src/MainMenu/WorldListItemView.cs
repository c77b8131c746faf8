/*
 * One row of a worlds list. Init wires its two buttons, so a press on the row or on its remove
 * button raises an event carrying the row's Name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Fennolix.MainMenu
{
	public class WorldListItemView : MonoBehaviour
	{
		public class WorldListItemEventArgs : EventArgs
		{
			public string WorldName;
		}
		
		public event EventHandler<WorldListItemEventArgs> OnItemPressed;
		public event EventHandler<WorldListItemEventArgs> OnRemoveItemPressed;
		
		public string Name;
		public string Version;
		public Text NameText;
		public Text DayNumberText;
		public Text VersionText;

		[SerializeField] private Button _itemButton;
		[SerializeField] private Button _removeButton;
		
		public void Init()
		{
			// Name is read when the button is clicked, not when Init runs, so it can be set before
			// or after Init.
			_itemButton.onClick.AddListener(() => OnItemPressed?.Invoke(this, new WorldListItemEventArgs()
			{
				WorldName = Name
			}));
			_removeButton.onClick.AddListener(() => OnRemoveItemPressed?.Invoke(this, new WorldListItemEventArgs()
			{
				WorldName = Name
			}));
		}
	}
}
