/*
 * Moves a fish by physics. Each FixedUpdate drives the rigidbody to walkSpeed along its facing and
 * either turns it by a random yaw or pauses new rolls for one to three seconds. From height 58 up,
 * it turns on its own gravity and steers back to the SetInitPos point until it is within 4 units.
 * Gravity is applied by hand because the built-in gravity is off.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
		
namespace Fennolix.Environment.FishData
{
	[RequireComponent(typeof(Rigidbody))]
	[RequireComponent(typeof(CapsuleCollider))]
	public class FishMovementView : MonoBehaviour 
	{
		[SerializeField]
		private Animator _animator;
		public Rigidbody rigidbody;

		public int Damage { get; set; }
		
		public float walkSpeed = 6.0f;
		public float runSpeed = 10.0f;
		public float strafeSpeed = 5.0f;
		
		public float gravity = 20.0f;
		public float jumpHeight = 2.0f;
		
		public bool canJump = true;

		private bool isRunning;
		public bool IsRunning
		{
			get { return isRunning; }
		}

		private bool isUnderwater;
		public bool IsUnderwater
		{
			get
			{
				return isUnderwater;
			}
			// Gravity set here is overwritten by the height check in the next FixedUpdate.
			set
			{
				isUnderwater = value;
				if (isUnderwater)
				{
					gravity = 0;
				}
				else
				{
					gravity = initialGravity;
				}
			}
		}
		
		private bool isRotatingBusy = false;
		private bool isMovementBusy = false;
		
		private bool isGrounded;
		private float initialGravity;

		private bool isAttackCooldown;
		
		public void Enable()
		{
			_animator.enabled = true;
			enabled = true;
		}

		public void Disable()
		{
			_animator.enabled = false;
			enabled = false;
		}

		Vector3 _initPos;
		Quaternion _initRot;
		public void SetInitPos(Vector3 initPos)
		{
			_initPos = initPos;
		}
		
		/// <summary>
		/// The rigidbody field must be set before Awake. Rotation is frozen so only code turns the
		/// fish, and the starting rotation is kept for when it reaches home.
		/// </summary>
		void Awake () {
			rigidbody.freezeRotation = true;
			rigidbody.useGravity = false;
			
			initialGravity = gravity;

			_initRot = transform.rotation;
		}

		private bool isMoveHome = false;

		private void SetRandomRotation()
		{
			isRotatingBusy = true;

			transform.rotation = Quaternion.Euler(new Vector3(transform.eulerAngles.x,
				transform.eulerAngles.y + Random.Range(-90.0f, 90.0f),
				transform.eulerAngles.z));

			// The flag is cleared at once, so without a pending idle the next step rolls again.
			isRotatingBusy = false;
		}

		private void SetIdle()
		{
			isRotatingBusy = true;
			isMovementBusy = true;

			// The flags clear after a random 1 to 3 seconds; until then no new turn or idle is
			// rolled.
			LeanTween.delayedCall(Random.Range(1.0f, 3.0f), 
				() =>
				{
					isRotatingBusy = false;
					isMovementBusy = false;
				});
		}
		void FixedUpdate () {
			Vector3 targetVelocity = new Vector3(0, 0, 1) * walkSpeed;
			
			targetVelocity = transform.TransformDirection(targetVelocity);

			if (!isRotatingBusy)
			{
				// Integer roll of 1 to 99: 74 of 99 rolls turn the fish, and 25 start an idle.
				float rng = Random.Range(1, 100);
				if (rng > 25)
				{
					SetRandomRotation();
				}
				else
				{
					SetIdle();
				}
			}

			Vector3 velocity = rigidbody.velocity;
			Vector3 velocityChange = (targetVelocity - velocity);
			if (!isUnderwater) 
			{
				// Out of water only horizontal velocity is steered, leaving vertical motion to
				// gravity.
				velocityChange.y = 0;
			}

			if (transform.position.y < 58.0f)
			{
				gravity = 0;
			}
			else
			{
				if (!isMoveHome)
				{
					// Homing starts once per trip and cancels any tweens on this object.
					LeanTween.cancel(gameObject);
					isMoveHome = true;
				}

				gravity = 20.0f;
			}

			CheckHome();

			rigidbody.AddForce(velocityChange, ForceMode.VelocityChange);
 
			// apply extra gravity:
			Vector3 extraGravityForce = new Vector3(0,-gravity * rigidbody.mass,0);
			rigidbody.AddForce(extraGravityForce);
		}

		void CheckHome()
		{
			float distanceFromHome = Vector3.Distance(transform.position, _initPos);

			if (isMoveHome)
			{
				isMovementBusy = false;
				isRotatingBusy = true;
				
				Vector3 toRotation = (_initPos - transform.position).normalized;
				// While homing, the fish faces home every step and rotation rolls stay blocked.
				transform.rotation = Quaternion.LookRotation(toRotation);
			}
			
			if (distanceFromHome < 4.0f && isMoveHome)
			{
				isMovementBusy = false;
				isRotatingBusy = false;
				transform.rotation = _initRot;
				isMoveHome = false;
			}
		}
	}
}
