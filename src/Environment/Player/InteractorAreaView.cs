/*
 * Re-raises pointer down and up as events carrying the screen position; CameraMoveRotator passes
 * its presses here and PlayerObjectsInteractor subscribes to both.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Fennolix.Environment.Player
{
    public class InteractorAreaView : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
    {
        public event Action<Vector3> OnPressedUp;

        public event Action<Vector3> OnPressedDown;

        public void OnPointerDown(PointerEventData eventData)
        {
            this.OnPressedDown?.Invoke(eventData.position);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            this.OnPressedUp?.Invoke(eventData.position);
        }
    }
}
