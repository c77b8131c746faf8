/*
 * Rigidbody-based walking for the player: FixedUpdate drives horizontal velocity from the mobile
 * joystick and applies its own gravity, while Update tracks grounding and sprint. Underwater mode
 * zeroes that gravity and lets the velocity target steer vertical motion too. Vehicle panel input
 * is relayed outward through two events.
 */
namespace Fennolix.Environment.Player
{
    using System;
    using Vehicles;
    using UnityEngine;

    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(CapsuleCollider))]
    public class PlayerMovementView : MonoBehaviour
    {
        public CapsuleCollider capsuleCollider;

        /// <summary>
        /// The rigidbody field is used in Awake without a lookup, so it must be assigned before
        /// play.
        /// </summary>
        public Rigidbody rigidbody;
        private bool isRunning;

        [Header("Joysticks")]
        [SerializeField]
        private Joystick _mobileJoystick;

        [Header("Vehicle control")]
        [SerializeField]
        private VehiclesPanelView _vehiclesPanelView;

        public event Action<float> OnHorizontalVehicleValueChanged;
        public event Action<float> OnVerticalVehicleValueChanged;

        private bool isUnderwater;

        public float walkSpeed = 6.0f;

        public float runSpeed = 10.0f;

        public float strafeSpeed = 5.0f;

        public float gravity = 20.0f;

        private bool isGrounded;

        public float jumpHeight = 2.0f;

        public bool canJump = true;
        private float initialGravity;

        public bool IsRunning
        {
            get { return this.isRunning; }
        }

        public bool IsUnderwater
        {
            get => this.isUnderwater;
            // Setting underwater to false restores the gravity captured in Awake.
            set
            {
                this.isUnderwater = value;

                if (this.isUnderwater)
                {
                    this.gravity = 0;
                }
                else
                {
                    this.gravity = this.initialGravity;
                }
            }
        }

        public void UseRigidbodyGravity(bool use)
        {
            this.rigidbody.useGravity = use;
        }

        private void Awake()
        {
            this.rigidbody.freezeRotation = true;
            // Built-in gravity is off because FixedUpdate applies its own downward force.
            this.rigidbody.useGravity = false;
            this.initialGravity = this.gravity;
            this._vehiclesPanelView.OnHorizontalValueChanged += f => this.OnHorizontalVehicleValueChanged?.Invoke(f);
            this._vehiclesPanelView.OnVerticalValueChanged += f => this.OnVerticalVehicleValueChanged?.Invoke(f);
        }

        private void FixedUpdate()
        {
            var speed = this.walkSpeed;

            if (this.isRunning)
            {
                speed = this.runSpeed;
            }

            // Joystick x is scaled by strafe speed and y by walk or run speed, then turned from
            // local to world direction.
            var targetVelocity = new Vector3(this._mobileJoystick.Horizontal * this.strafeSpeed, 0, this._mobileJoystick.Vertical * speed);
            targetVelocity = this.transform.TransformDirection(targetVelocity);

            var velocity = this.rigidbody.velocity;
            // The velocity change closes the whole gap to the target in one physics step.
            var velocityChange = targetVelocity - velocity;

            if (!this.IsUnderwater)
            {
                // On land vertical change is dropped so gravity and jumps own the y axis;
                // underwater the target y is 0, so vertical drift is cancelled.
                velocityChange.y = 0;
            }

            this.rigidbody.AddForce(velocityChange, ForceMode.VelocityChange);
            
            if (this.canJump && this.isGrounded && Input.GetButton("Jump"))
            {
                // Launch speed is sqrt(2·height·gravity); with 2 and 20 that is about 8.94, and
                // with underwater gravity 0 it is 0.
                this.rigidbody.velocity = new Vector3(velocity.x, Mathf.Sqrt(2 * this.jumpHeight * this.gravity), velocity.z);
                this.isGrounded = false;
            }

            // Force times mass in the default force mode gives an acceleration equal to gravity
            // whatever the mass.
            this.rigidbody.AddForce(new Vector3(0, -this.gravity * this.rigidbody.mass, 0));
        }

        void Update()
        {
            this.checkGrounded();

            // Sprint can only start while grounded but ends on release anywhere.
            if (this.isGrounded && Input.GetButtonDown("Sprint"))
            {
                this.isRunning = true;
            }

            if (Input.GetButtonUp("Sprint"))
            {
                this.isRunning = false;
            }
        }

        /// <summary>
        /// A ray 1.2 units down sets grounded, and clears it when nothing is below.
        /// </summary>
        private void checkGrounded()
        {
            var distance = 1.2f;
            var hit = new RaycastHit();
            var ray = new Ray(this.transform.position, -this.transform.up);
            this.isGrounded = Physics.Raycast(ray, out hit, distance);
        }
    }
}
