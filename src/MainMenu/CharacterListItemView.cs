/*
 * One row in a character list. Init wires the row button and the remove button to raise events
 * that carry the row's Id. Id is read at click time, so a value set after Init is still the one
 * sent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Fennolix.MainMenu {
    public class CharacterListItemView : MonoBehaviour {
        public string Id;
        public Text NameText;
        public Text GoldCountText;
        
        [SerializeField] private Button _itemButton;
        [SerializeField] private Button _removeButton;

        public event EventHandler<CharacterListItemEventArgs> OnItemPressed;  
        public event EventHandler<CharacterListItemEventArgs> OnRemoveItemPressed;  
        
        public void Init() {
            _itemButton.onClick.AddListener(() => OnItemPressed?.Invoke(this, new CharacterListItemEventArgs {Id = Id}));
            _removeButton.onClick.AddListener(() => OnRemoveItemPressed?.Invoke(this, new CharacterListItemEventArgs {Id = Id}));
        }
    
        public class CharacterListItemEventArgs : EventArgs {
            public string Id;
        }
    }
}
