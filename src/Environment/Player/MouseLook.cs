/*
 * Each frame eases this transform toward the rotation that CameraMoveRotator computes from drags.
 */
namespace Fennolix.Environment.Player
{
    using UnityEngine;

    public class MouseLook : MonoBehaviour
    {
        public enum RotationAxes
        {
            MouseXAndY = 0,
            MouseX = 1,
            MouseY = 2
        }

        public RotationAxes axes = RotationAxes.MouseXAndY;
        private float sensitivityX = 5F;
        private float sensitivityY = 5F;
        private float minimumX = 0F;
        private float maximumX = 360F;

        private float minimumY = -30F;
        private float maximumY = 45F;
        float rotationY = 0F;

        [SerializeField] private CameraMoveRotator _cameraMoveRotator;

        [SerializeField] private Rigidbody _rigidbody;

        private void Update()
        {
            // Slerp uses t = 30 × deltaTime, so at 60 fps it covers half the remaining angle per
            // frame; at 30 fps or slower t reaches 1 and it snaps.
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation, this._cameraMoveRotator.Rotation, 30 * Time.deltaTime);
        }

        public void SetIdentityCameraRotation()
        {
            this._cameraMoveRotator.Rotation = Quaternion.identity;
        }

        void Start()
        {
            if (this._rigidbody)
            {
                // Freezing rotation keeps physics from rotating the body.
                this._rigidbody.freezeRotation = true;
            }
        }
    }
}
