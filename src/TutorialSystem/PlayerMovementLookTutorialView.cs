/*
 * Records the player's pose on enable. Each frame it raises OnMovement while the player is at
 * least 2 units from that pose, and OnRotation while turned 35 degrees or more.
 */
using System;
using UnityEngine;

namespace Fennolix.TutorialSystem
{
    public class PlayerMovementLookTutorialView: MonoBehaviour
    {
        public event Action OnMovement;
        public event Action OnRotation;
        
        [SerializeField] private Transform _player;

        private Vector3 _initialPosition;
        private Quaternion _initialQuaternion;

        private void OnEnable()
        {
            // The baseline is not reset afterwards, so both events keep firing every frame until
            // the component is enabled again.
            _initialPosition = _player.position;
            _initialQuaternion = _player.rotation;
        }

        private void Update()
        {
            if (Vector3.Distance(_initialPosition, _player.position) >= 2)
            {
                OnMovement?.Invoke();
            }

            if (Quaternion.Angle(_initialQuaternion, _player.rotation) >= 35)
            {
                OnRotation?.Invoke();
                Debug.Log("initial: " + _initialQuaternion + " current: " + _player.rotation);
            }
        }
    }
}
