/*
 * Drives a creature's rigidbody on each physics step: FixedUpdate picks a wandering, chasing or
 * fleeing heading, pushes the body forward along it at walkSpeed, tilts it toward the terrain and
 * applies its own gravity. Behaviour is switched from outside through SetEnemyTarget and
 * SetBehaviourState. The flags isAggressive and isFear then route each step into CheckPersuit or
 * CheckFear until the target is 20 or more units away. isRotatingBusy and isMovementBusy are
 * shared by FixedUpdate and the LeanTween callbacks: while rotation is busy no new wander choice
 * is made, and while movement is busy no forward force is added.
 */
using System;
using UnityEngine;
using Fennolix.Environment.Player;

namespace Fennolix.Environment.Animals
{
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(CapsuleCollider))]
    public class AnimalMovementView : MonoBehaviour
    {
        /// <summary>
        /// Copied in by the creature view's Start and dealt to the target on each attack in
        /// CheckPersuit.
        /// </summary>
        public int Damage { get; set; }
        
        /// <summary>
        /// Forward speed used in FixedUpdate in every state, including chasing and fleeing.
        /// </summary>
        public float walkSpeed = 6.0f;
        public float runSpeed = 10.0f;
        public float strafeSpeed = 5.0f;
        /// <summary>
        /// Acceleration that FixedUpdate applies by hand, multiplied by mass. Awake stores the
        /// inspector value in initialGravity so IsUnderwater can restore it later.
        /// </summary>
        public float gravity = 20.0f;
        public float jumpHeight = 2.0f;
        public bool canJump = true;
        
        /// <summary>
        /// Exposed only through IsRunning. Update sets it after a grounded frame while aggressive
        /// or afraid, and clears it once neither flag is set.
        /// </summary>
        private bool isRunning = false;
        public bool IsRunning
        {
            get => isRunning;
        }
        
        private bool isUnderwater = false;
        public bool IsUnderwater
        {
            get => isUnderwater;
            // Zero gravity underwater also lets FixedUpdate keep the vertical part of the velocity
            // change. Leaving the water restores the value Awake captured, so setting this to
            // false before Awake restores 0.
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

        [SerializeField] 
        private PlayerView _target;
        [SerializeField] 
        private Transform _homeTarget;
        [SerializeField]
        private AnimalAnimatorView _animalAnimatorView;

        /// <summary>
        /// Used directly in Awake, so it must be assigned in the inspector.
        /// </summary>
        public Rigidbody rigidbody;
        private Vector3 normalVector = Vector3.forward;
        /// <summary>
        /// Written each frame by checkGrounded and read only by Update.
        /// </summary>
        private bool isGrounded = false;
        /// <summary>
        /// While true, FixedUpdate makes no new wander-or-idle choice. It is cleared by tween
        /// callbacks, or by CheckPersuit or CheckFear once the target is 20 or more units away.
        /// </summary>
        private bool isRotatingBusy = false;
        /// <summary>
        /// While true, FixedUpdate skips the forward velocity change, but gravity is still applied.
        /// </summary>
        private bool isMovementBusy = false;
        private bool isAggressive = false;
        private bool isFear = false;
        private float initialGravity;

        /// <summary>
        /// Frozen rotation stops physics from tipping the body, so orientation changes only through
        /// transform writes. Built-in gravity is off because FixedUpdate adds its own.
        /// </summary>
        private void Awake()
        {
            rigidbody.freezeRotation = true;
            rigidbody.useGravity = false;
            initialGravity = gravity;

            // The attack cooldown lasts until the animator reports that the attack has ended, so
            // attack timing follows the animation.
            _animalAnimatorView.OnAttackEnded += () =>
            {
                isAttackCooldown = false;
            };
        }

        public void SetHomeTarget(Transform home)
        {
            _homeTarget = home;
        }

        /// <summary>
        /// A kinematic body ignores forces, and disabling the component stops FixedUpdate and
        /// Update. Both loaders call this right after spawning a creature.
        /// </summary>
        public void Disable()
        {
            rigidbody.isKinematic = true;
            _animalAnimatorView.IsActive(false);
            enabled = false;
        }

        public void Enable()
        {
            rigidbody.isKinematic = false;
            _animalAnimatorView.IsActive(true);
            enabled = true;
        }

        /// <summary>
        /// This only stops the animator. The death overrides disable this component and free the
        /// rigidbody themselves.
        /// </summary>
        public void MakeDead()
        {
            _animalAnimatorView.DisableAnimator();
        }
        
        /// <summary>
        /// Starts one wander step and marks rotation busy until its callback clears it. With no
        /// home, or with home less than 30 units away, the body turns by a random angle in [-90,
        /// 90] over 1 to 3 seconds, then waits 0.5 to 5 seconds. At 30 or more units it snaps to
        /// face home and holds for 1 to 3 seconds. Example: standing at (35, y, 0) with home at (0,
        /// y, 0) gives dir (-35, 0, 0), so it turns back toward home.
        /// </summary>
        private void SetRandomRotation()
        {
            _animalAnimatorView.SetWalkingAnimation();
            
            isRotatingBusy = true;
            
            if (_homeTarget == null)
            {
                LeanTween.rotateAround(gameObject, Vector3.up, UnityEngine.Random.Range(-90f, 90f), UnityEngine.Random.Range(1f, 3f))
                    .setOnComplete(() =>
                    {
                        LeanTween.delayedCall(UnityEngine.Random.Range(0.5f, 5), () =>
                        {
                            isRotatingBusy = false;
                        });
                    });
            }
            else
            {
                if (Vector3.Distance(transform.position, _homeTarget.position) >= 30)
                {
                    // Using the creature's own height for the target point keeps dir horizontal,
                    // so LookRotation yields a pure yaw.
                    var dir = new Vector3(_homeTarget.position.x, transform.position.y, _homeTarget.position.z) -
                              transform.position;

                    transform.rotation = Quaternion.LookRotation(dir, Vector3.up);

                    isRotatingBusy = true;

                    LeanTween.delayedCall(UnityEngine.Random.Range(1f, 3f), () =>
                    {
                        isRotatingBusy = false;
                    });
                }
                else
                {
                    LeanTween.rotateAround(gameObject, Vector3.up, UnityEngine.Random.Range(-90f, 90f), UnityEngine.Random.Range(1f, 3f))
                        .setOnComplete(() =>
                        {
                            LeanTween.delayedCall(UnityEngine.Random.Range(0.5f, 5), () =>
                            {
                                isRotatingBusy = false;
                            });
                        });    
                }
            }
        }

        /// <summary>
        /// Cancels tweens on this object, such as a wander turn, so they stop fighting the new
        /// heading, then faces the target. Setting isRotatingBusy blocks new wander choices.
        /// Clearing isMovementBusy resumes forward motion even if an idle pause had stopped it.
        /// </summary>
        private void Persuit()
        {
            LeanTween.cancel(gameObject);
            var dir = new Vector3(_target.transform.position.x, transform.position.y, _target.transform.position.z) -
                      transform.position;

            transform.rotation = Quaternion.LookRotation(dir, Vector3.up);

            isRotatingBusy = true;
            isMovementBusy = false;
        }

        /// <summary>
        /// Works like Persuit, but looks along -dir, directly away from the target.
        /// </summary>
        private void Fear()
        {
            LeanTween.cancel(gameObject);
            var dir = new Vector3(_target.transform.position.x, transform.position.y, _target.transform.position.z) -
                      transform.position;

            transform.rotation = Quaternion.LookRotation(-dir, Vector3.up);

            isRotatingBusy = true;
            isMovementBusy = false;
        }

        /// <summary>
        /// Set when an attack starts. Only the OnAttackEnded handler added in Awake clears it.
        /// </summary>
        private bool isAttackCooldown;
        /// <summary>
        /// Runs every FixedUpdate while aggressive. At 20 or more units, or once the target is
        /// dead, the chase ends and wandering resumes on the next step. Within 3.5 units and off
        /// cooldown, it attacks once: movement stops, the attack animation plays and Damage is
        /// dealt at once. Beyond 3.5 units it keeps facing the target and moving. At 3.5 units or
        /// less during cooldown, no branch runs: at distance 3, isMovementBusy stays true from the
        /// attack and the creature stands still.
        /// </summary>
        private void CheckPersuit()
        {
            var distanceToTarget = Vector3.Distance(transform.position, _target.transform.position);

            if (distanceToTarget >= 20 || _target.CurrentState == PlayerModel.PlayerState.Dead)
            {
                isAggressive = false;
                isRotatingBusy = false;
            }
            else if (distanceToTarget <= 3.5f && !isAttackCooldown)
            {
                Debug.Log("ATTACK!");
                isAttackCooldown = true;
                
                isMovementBusy = true;
                _animalAnimatorView.SetAttackAnimation();
                _target.TakeDamage(Damage);
            }
            else if(distanceToTarget > 3.5f)
            {
                isMovementBusy = false;
                
                var dir = new Vector3(_target.transform.position.x, transform.position.y, _target.transform.position.z) -
                          transform.position;

                transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
            }
        }

        /// <summary>
        /// Runs every step while afraid and keeps facing away from the target until the distance
        /// reaches 20. Unlike CheckPersuit, it does not stop for a dead target.
        /// </summary>
        private void CheckFear()
        {
            var distanceToTarget = Vector3.Distance(transform.position, _target.transform.position);

            if (distanceToTarget >= 20)
            {
                isFear = false;
                isRotatingBusy = false;
            }
            else
            {
                isMovementBusy = false;

                var dir = new Vector3(_target.transform.position.x, transform.position.y, _target.transform.position.z) -
                          transform.position;

                transform.rotation = Quaternion.LookRotation(-dir, Vector3.up);
            }
        }

        /// <summary>
        /// Pauses in place for 1 to 3 seconds. Both busy flags block turning and forward force
        /// until the delayed call restores walking and clears them.
        /// </summary>
        private void SetIdle()
        {
            _animalAnimatorView.SetIdleAnimation();
            
            isRotatingBusy = true;
            isMovementBusy = true;

            LeanTween.delayedCall(UnityEngine.Random.Range(1f, 3f), () =>
            {
                _animalAnimatorView.SetWalkingAnimation();
                
                isRotatingBusy = false;
                isMovementBusy = false;
            });
        }

        /// <summary>
        /// Neutral changes nothing, so it does not end an existing fear or chase. Those end only
        /// through the 20-unit distance checks.
        /// </summary>
        public void SetBehaviourState(CreatureModel.BehaviourState state)
        {
            switch (state)
            {
                case CreatureModel.BehaviourState.Neutral:
                    break;
                
                case CreatureModel.BehaviourState.Fear:
                    isFear = true;
                    Fear();
                    break;
                
                case CreatureModel.BehaviourState.Aggressive:
                    isAggressive = true;
                    Persuit();
                    break;
            }
        }

        public void SetEnemyTarget(PlayerView playerView)
        {
            _target = playerView;
        }

        /// <summary>
        /// The state checks run first, so the heading they set is the one used to turn
        /// targetVelocity into world space. The velocity change is the wanted forward velocity
        /// minus the current velocity, applied as VelocityChange so the body reaches walkSpeed in
        /// one step. Example: facing +x at walkSpeed 6 with a current velocity of (2, -3, 0), the
        /// change is (4, 3, 0), and on land it is trimmed to (4, 0, 0) so gravity alone controls
        /// falling.
        /// </summary>
        void FixedUpdate()
        {
            float targetSpeed = walkSpeed;

            if (isAggressive)
            {
                CheckPersuit();
            }
            else if (isFear)
            {
                CheckFear();
            }
            
            Vector3 targetVelocity = new Vector3(0, 0, targetSpeed);

            targetVelocity = transform.TransformDirection(targetVelocity);

            if (!isRotatingBusy && !isAggressive && !isFear)
            {
                // Integer Range(1, 100) yields 1 to 99, so 25 values (1 to 25) choose an idle
                // pause and 74 values (26 to 99) choose a wander turn.
                var random = UnityEngine.Random.Range(1, 100);

                if (random > 25)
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
                velocityChange.y = 0;
            }

            Ray ray = new Ray(transform.position, Vector3.down);
                
            // Only the Terrain layer counts for tilt. The target rotation keeps the current pitch
            // and yaw and takes only the roll of the ground-aligned rotation. Slerp by deltaTime
            // then moves a small fraction of the way on each step, so the roll eases in.
            if (Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Terrain")))
            {
                var toRotation = Quaternion.FromToRotation(transform.up, hit.normal) * transform.rotation;

                var smoothEuler = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y,
                    toRotation.eulerAngles.z);
                
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(smoothEuler), Time.deltaTime);

                Debug.DrawRay(ray.origin, ray.direction * 1000);
            }

            // Skipped during idle pauses and after an attack, so no forward push is added then.
            if (!isMovementBusy)
            {
                rigidbody.AddForce(velocityChange, ForceMode.VelocityChange);
            }
            
            // We apply gravity manually for more tuning control
            rigidbody.AddForce(new Vector3(0, -gravity * rigidbody.mass, 0));
        }

        /// <summary>
        /// isRunning turns on only after a grounded frame while chasing or fleeing, and turns off
        /// as soon as neither state is set.
        /// </summary>
        void Update()
        {
            checkGrounded();

            if (isGrounded)
            {
                if (isAggressive || isFear)
                    isRunning = true;
            }

            if (!isAggressive && !isFear)
                isRunning = false;
        }
        
        /// <summary>
        /// Casts 1.2 units along the body's own down axis, which follows the terrain tilt, using
        /// the default layer mask.
        /// </summary>
        void checkGrounded()
        {
            float distanceToGround = 1.2f;
            RaycastHit hit;
            Ray ray = new Ray(transform.position, -transform.up);
            
            isGrounded = Physics.Raycast(ray, out hit, distanceToGround);
        }
    }
}
