/*
 * Turns a press-and-release on the same object into a touch event: the press ray records what was
 * under it, and the release ray must hit that same object, within five units of the player, before
 * OnItemTouched fires with the hit's tag, object and point.
 */
namespace Fennolix.Environment.Player
{
    using System;
    using UnityEngine;

    public class PlayerObjectsInteractor : MonoBehaviour
    {
        public const float InteractableDistance = 5f;

        public Camera camera;

        public InteractorAreaView _interactorAreaView;

        private GameObject _touchedObject;

        public event EventHandler<ObjectInteractItemEventArgs> OnItemTouched;

        void Start()
        {
            // Both handlers are attached in Start, so presses before then are not seen.
            this._interactorAreaView.OnPressedUp += position =>
            {
                Debug.Log("TOUCHED");
                this.checkTouchUp(position);
            };

            this._interactorAreaView.OnPressedDown += position =>
            {
                Debug.Log("TOUCHED");
                this.checkTouchDown(position);
            };
        }

        void Update()
        {

        }

        private void checkTouchDown(Vector3 pos)
        {
            var hit = new RaycastHit();
            var ray = this.camera.ScreenPointToRay(pos);
            // Cleared first so a press over empty space cancels any earlier press.
            this._touchedObject = null;
            if (Physics.Raycast(ray, out hit))
            {
                this._touchedObject = hit.collider.gameObject;
            }
        }

        private void checkTouchUp(Vector3 pos)
        {
            var hit = new RaycastHit();
            var ray = this.camera.ScreenPointToRay(pos);
            // Distance is measured from the object's pivot to this transform, not from the hit
            // point.
            if (Physics.Raycast(ray, out hit) && this._touchedObject != null && hit.collider.gameObject == this._touchedObject 
                                              && Vector3.Distance(this._touchedObject.transform.position, this.transform.position) <= InteractableDistance)
            {
                this.OnItemTouched?.Invoke(this, new ObjectInteractItemEventArgs { Tag = hit.collider.tag, ObjectView = hit.collider.gameObject, Point = hit.point });
                // Cleared on success; a missed release leaves it until the next press replaces it.
                this._touchedObject = null;
            }
        }

        public class ObjectInteractItemEventArgs : EventArgs
        {
            public Vector3 Point;

            public string Tag;

            public GameObject ObjectView;
        }
    }
}
