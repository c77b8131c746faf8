/*
 * Turns drag gestures into a target camera rotation that MouseLook eases toward, and forwards
 * pointer presses to the InteractorAreaView so taps still reach it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Fennolix.Environment.Player
{
    public class CameraMoveRotator : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private InteractorAreaView _interactorAreaView;

        private float _sensitivity;
        public Quaternion Rotation;
        private Vector3 _mouseReference;
        private Vector3 _mouseOffset;
        private Vector3 _rotation;
        private bool _isRotating;
        private float _currentRotationValue;

        public Transform Player;

        void Start()
        {
            this._sensitivity = 0.4f;
            this._rotation = Vector3.zero;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (this._isRotating)
            {
                // Offset is measured from the previous drag event, since the reference is reset
                // below, so each step rotates by the incremental movement only.
                this._mouseOffset = eventData.position - (Vector2)this._mouseReference;

                // Horizontal drag yaws and vertical drag pitches, both scaled by 0.4 and negated.
                this._rotation.y = -this._mouseOffset.x * this._sensitivity;
                this._rotation.x = -this._mouseOffset.y * this._sensitivity;

                this._currentRotationValue = this.Player.eulerAngles.x + this._rotation.x;
                // Euler x is 0 to 360, so values above 180 become negative; for example 350
                // becomes -10 before clamping.
                this._currentRotationValue = this._currentRotationValue > 180f ? this._currentRotationValue - 360f : this._currentRotationValue ;

                // Pitch is held between -60 and 65 degrees.
                if (this._currentRotationValue > 65f)
                {
                    this._currentRotationValue = 65f;
                }
                else if (this._currentRotationValue < -60f)
                {
                    this._currentRotationValue = -60f;
                }

                // Only the Rotation field is written here; the Player transform is not moved by
                // this class.
                this.Rotation = Quaternion.Euler(new Vector3(this._currentRotationValue, this.Player.eulerAngles.y - this._rotation.y, 0));

                this._mouseReference = eventData.position;
            }
        }

        #region UI Methods

        public void OnBeginDrag(PointerEventData eventData)
        {
            this._isRotating = true;
            this._mouseReference = eventData.position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            this._isRotating = false;
        }

        #endregion

        #region EnvironmentTouching

        /// <summary>
        /// Pointer presses landing on this component are passed on to the interactor area.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            this._interactorAreaView.OnPointerUp(eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            this._interactorAreaView.OnPointerDown(eventData);
        }

        #endregion
    }
}
