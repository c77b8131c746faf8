/*
 * Turns UI pointer presses into OnPressed and OnReleased events, so a held button can drive a
 * value until release; Unity's EventSystem delivers the pointer calls.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Fennolix.Environment.Vehicles
{
    public class VehicleButtonView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public event Action OnPressed;
        public event Action OnReleased;
        
        public void OnPointerDown(PointerEventData eventData)
        {
            OnPressed?.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            OnReleased?.Invoke();
        }
    }
}
