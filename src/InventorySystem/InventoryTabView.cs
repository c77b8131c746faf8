/*
 * Colours a tab's images to show whether it is pressed or active. The IsActive setter paints every
 * element in the pressed or the normal colour. Pointer down always paints pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Fennolix.InventorySystem {
    public class InventoryTabView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
        [SerializeField] private Color _normalColor;
        [SerializeField] private Color _pressedColor;

        [SerializeField] private List<Image> _coloredElements;
        
        public Button Button;

        private bool _isActive;
        public bool IsActive {
            get => _isActive;
            set {
                _isActive = value;

                if (_isActive) {
                    _coloredElements.ForEach(x => x.color = _pressedColor);
                }
                else {
                    _coloredElements.ForEach(x => x.color = _normalColor);
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData) {
            _coloredElements.ForEach(x => x.color = _pressedColor);
        }

        public void OnPointerUp(PointerEventData eventData) {
            // An active tab keeps its pressed colour on release; an inactive one turns white.
            if(_isActive) return;
            _coloredElements.ForEach(x => x.color = Color.white);
        }
    }
}
