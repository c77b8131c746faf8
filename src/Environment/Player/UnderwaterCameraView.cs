/*
 * Tracks the camera's height against the ocean transform each frame and switches the player
 * between surface and underwater states. Two thresholds are kept apart: movement counts as
 * underwater from 0.3 units above the ocean, while the visual effect, ocean visibility and oxygen
 * clock switch only 0.1 units below it. Each state change runs once, on the frame its comparison
 * flips, and subscribers learn of oxygen changes through OnOxygenChanged.
 */
using System;
using Fennolix.Core;
using UnityEngine;

namespace Fennolix.Environment.Player
{
    public class UnderwaterCameraView : MonoBehaviour
    {
        [SerializeField] private SoundsManagerView _soundManagerView;
        [SerializeField] private Transform _ocean;
        [SerializeField] private PlayerMovementView _playerMovementView;
        [SerializeField] private GameObject _underwaterEffect;

        public event EventHandler<OxygenEventArgs> OnOxygenChanged;
        
        /// <summary>
        /// Seconds spent submerged since the last oxygen decrease or since surfacing.
        /// </summary>
        private float _currentTime;
        private bool _isUnderwaterPosition;
        /// <summary>
        /// Starts false, so a camera that begins below the water takes the underwater branch on its
        /// first Update.
        /// </summary>
        public bool IsUnderwaterColor;

        public void Init()
        {
            _underwaterEffect.SetActive(false);
        }

        private void Update()
        {
            // With the ocean at y 10, a camera at 10.2 already moves as underwater, yet keeps
            // normal visuals until it drops below 9.9.
            var isUnderwaterPosition = transform.position.y < _ocean.position.y + 0.3f;
            if (isUnderwaterPosition != _isUnderwaterPosition)
            {
                _isUnderwaterPosition = isUnderwaterPosition;
                if(_isUnderwaterPosition)
                    SetUnderwaterPosition();
                else SetNormalPosition();
            }
            
            // The ocean object is deactivated while submerged, but its Transform stays readable,
            // so this comparison keeps working.
            var isUnderwaterColor = transform.position.y < _ocean.position.y - 0.1f;
            if (isUnderwaterColor != IsUnderwaterColor)
            {
                IsUnderwaterColor = isUnderwaterColor;
                if(IsUnderwaterColor)
                    SetUnderwaterColor();
                else
                {
                    SetNormalColor();
                    // The next dive counts its first second afresh.
                    _currentTime = 0;
                    OnOxygenChanged?.Invoke(this, new OxygenEventArgs
                    {
                        IsDecreased = false
                    });
                }
            }

            if (IsUnderwaterColor)
            {
                _currentTime += Time.deltaTime;
                
                // Each full interval spent submerged raises one decrease; resetting to zero drops
                // any overshoot from that frame.
                if (_currentTime >= PlayerModel.OxygenDecreaseInterval)
                {
                    OnOxygenChanged?.Invoke(this, new OxygenEventArgs
                    {
                        IsDecreased = true
                    });
                    _currentTime = 0;
                }
            }
        }

        private void SetUnderwaterPosition()
        {
            _playerMovementView.IsUnderwater = true;
        }

        private void SetNormalPosition()
        {
            _playerMovementView.IsUnderwater = false;
        }

        private void SetUnderwaterColor()
        {
            _underwaterEffect.SetActive(true);
            _ocean.gameObject.SetActive(false);
            _soundManagerView.PlaySound(SoundsManagerView.SoundType.WaterSplash);
        }

        private void SetNormalColor()
        {
            _underwaterEffect.SetActive(false);
            _ocean.gameObject.SetActive(true);
            _soundManagerView.PlaySound(SoundsManagerView.SoundType.WaterSplash);
        }

        public class OxygenEventArgs : EventArgs
        {
            public bool IsDecreased;
        }
    }
}
