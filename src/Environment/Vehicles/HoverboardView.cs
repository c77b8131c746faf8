/*
 * Moves a board from two axis values that a rider's movement view reports through events. Sit
 * snaps the rider to the seat point, makes its Rigidbody kinematic, parents it to the board and
 * subscribes to its axis events. Exit undoes those steps, so each Sit needs a matching Exit with
 * the same player. Update drives the board only between the two calls.
 */
using System;
using UnityEngine;

namespace Fennolix.Environment.Vehicles
{
    public class HoverboardView : MonoBehaviour
    {
        [SerializeField] private Transform _sitPoint;
        [SerializeField] private Rigidbody _rigidbody;

        private bool _isDriven;
        private float _horizontalValue;
        private float _verticalValue;
        
        public void Sit(Player.PlayerMovementView player)
        {
            // A kinematic body ignores physics, so the rider follows the board through parenting
            // alone.
            player.rigidbody.isKinematic = true;
            player.transform.position = _sitPoint.position;
            player.transform.rotation = _sitPoint.rotation;
            player.transform.parent = transform;

            player.OnHorizontalVehicleValueChanged += HandleHorizontalVehicleValueChanged;
            player.OnVerticalVehicleValueChanged += HandleVerticalVehicleValueChanged;
            
            _isDriven = true;
        }

        public void Exit(Player.PlayerMovementView player)
        {
            player.rigidbody.isKinematic = false;
            player.transform.parent = null;

            player.OnHorizontalVehicleValueChanged -= HandleHorizontalVehicleValueChanged;
            player.OnVerticalVehicleValueChanged -= HandleVerticalVehicleValueChanged;
            // A button still held at exit never reports its release here, so the next ride starts still.
            _horizontalValue = 0;
            _verticalValue = 0;
            
            _isDriven = false;
        }

        private void HandleVerticalVehicleValueChanged(float value)
        {
            _verticalValue = value;
        }

        private void HandleHorizontalVehicleValueChanged(float value)
        {
            _horizontalValue = value;
        }

        private void Update()
        {
            if (!_isDriven) return;

            // Both axes scale to 30 per second: a value of 1 in a 0.02 s frame moves 0.6 units
            // forward and turns 0.6 degrees.
            var forward = _verticalValue * 30 * Time.deltaTime;
            var rotation = _horizontalValue * 30 * Time.deltaTime;
            
            transform.Translate(forward * Vector3.forward, Space.Self);
            // Rebuilding the rotation from yaw alone keeps the board level, with pitch and roll
            // always zero.
            transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y + rotation, 0);
            
            if(transform.position.y <= 61)
                transform.position = new Vector3(transform.position.x, 61, transform.position.z);
        }
    }
}
