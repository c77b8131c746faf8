/*
 * Front for the player object: it relays events from the interactor, hands and underwater camera,
 * delegates hand and building actions to their views, and owns start placement, vehicle seating,
 * the hunger timer and the alive or dead switch. Init must run before any relayed event can fire,
 * because the subscriptions are made there. SetState toggles movement, look and interaction
 * together.
 */
namespace Fennolix.Environment.Player
{
    using System;
    using BuildSystem;
    using SavingSystem.Repositories;
    using Vehicles;
    using UnityEngine;

    public class PlayerView : MonoBehaviour
    {
        [SerializeField]
        private LayerMask _sphereLayerMask;

        [SerializeField]
        private PlayerObjectsInteractor _playerObjectInteractor;

        [SerializeField]
        private MouseLook _mouseLook;

        [SerializeField]
        private PlayerMovementView _movementView;

        [SerializeField]
        private PlayerBuildView _playerBuildView;

        [SerializeField]
        private HandView _handView;

        [SerializeField]
        private UnderwaterCameraView _underwaterCameraView;

        private float _currentTime;

        private HoverboardView _currentVehicle;

        public event EventHandler<PlayerObjectsInteractor.ObjectInteractItemEventArgs> OnItemTouched;

        public event EventHandler OnHungry;

        public event EventHandler<UnderwaterCameraView.OxygenEventArgs> OnOxygenChanged;

        public event Action OnPickedUp;

        public event EventHandler<PlayerModel.TakeDamageEventArgs> OnTakenDamage;

        public event Action OnPlayerLanded;

        public bool IsHungryMode { get; set; }

        public PlayerModel.PlayerState CurrentState;

        /// <summary>
        /// Subscriptions are added, never removed, so each Init call adds another relay for every
        /// event.
        /// </summary>
        public void Init()
        {
            this._handView.Init();
            this._underwaterCameraView.Init();
            this._playerObjectInteractor.OnItemTouched += (sender, e) => this.OnItemTouched?.Invoke(sender, e);

            this._handView.OnPickedUp += () =>
            {
                Debug.Log("Picked up!");
                this.OnPickedUp?.Invoke();
            };

            this._underwaterCameraView.OnOxygenChanged += (sender, e) => this.OnOxygenChanged?.Invoke(sender, e);

            // Hands start hidden until a pick-up, drink or equip shows them.
            this._handView.Hide();
        }

        public void SetStartedPosition()
        {
            // A zero vector counts as unset: with neither point saved the player is dropped onto
            // land, otherwise a saved player point wins over the start point.
            if (WorldSaveRepository.GetStartPoint() == Vector3.zero &&
                WorldSaveRepository.GetPlayerPoint() == Vector3.zero)
            {
                this.LandPosition(WorldSaveRepository.GetSize());
            }
            else if (WorldSaveRepository.GetPlayerPoint() != Vector3.zero)
            {
                this.transform.position = WorldSaveRepository.GetPlayerPoint();
            }
            else
            {
                this.transform.position = WorldSaveRepository.GetStartPoint();
            }
        }

        public void SitInVehicle(HoverboardView vehicle)
        {
            this._currentVehicle = vehicle;
            // A trigger collider does not collide physically, so the seated player does not push
            // against the vehicle; mouse look is off while seated.
            this._movementView.capsuleCollider.isTrigger = true;
            vehicle.Sit(this._movementView);
            this._mouseLook.enabled = false;
        }

        public void ExitVehicle()
        {
            this._movementView.capsuleCollider.isTrigger = false;
            // With no current vehicle only the collider and look are restored.
            this._currentVehicle?.Exit(this._movementView);
            this._mouseLook.enabled = true;
            this._currentVehicle = null;
        }

        public void TakeDamage(int damage)
        {
            // Only raises the event; nothing here changes health or state.
            this.OnTakenDamage?.Invoke(this, new PlayerModel.TakeDamageEventArgs { Damage = damage });
        }

        public void PlayPickUp()
        {
            this._handView.PickUp();
        }

        public void EquipImplement(GameObject implementPrefab)
        {
            this._handView.EquipImplement(implementPrefab);
        }

        public void UnequipImplement()
        {
            this._handView.Unequip();
        }

        public void AttackUp()
        {
            this._handView.AttackUp();
        }

        public void AttackEnd()
        {
            this._handView.AttackEnd();
        }

        public void PlayDrink()
        {
            this._handView.Drink();
        }

        public bool IsAttacking()
        {
            return this._handView.IsAttacking;
        }

        private void Update()
        {
            // Time accrues even while hunger mode is off, so turning it on after six seconds fires
            // on the next frame; the timer resets only when the event fires.
            this._currentTime += Time.deltaTime;

            if (this._currentTime >= PlayerModel.StarvationInterval && this.IsHungryMode)
            {
                this.OnHungry?.Invoke(this, EventArgs.Empty);
                this._currentTime = 0;
            }
        }

        public void HideBuildingMode()
        {
            this._playerBuildView.HideBuildingMode();
        }

        public void ShowBuildingMode(int constructionId)
        {
            this._playerBuildView.ShowBuildingMode(constructionId);
        }

        public GameObject SetConstruction()
        {
            return this._playerBuildView.SetConstruction();
        }

        /// <summary>
        /// Drops the player onto land from 1000 units above: the ray starts over the current spot
        /// and, while it hits an Ocean-tagged collider, retries from a random x and z within the
        /// world size. A hit on anything else places the player 1 unit above the hit, saves that as
        /// the start point and raises OnPlayerLanded.
        /// </summary>
        public void LandPosition(int worldSize)
        {
            var hit = new RaycastHit();

            // Direction is the player's local down, which is world down only when the player is
            // upright.
            var direction = this.transform.TransformDirection(Vector3.down);
            // The object is deactivated during the search, so its own colliders are not hit by the
            // ray.
            this.gameObject.SetActive(false);
            var origin = new Vector3(this.transform.position.x, this.transform.position.y + 1000, this.transform.position.z);
            var isOcean = false;

            do
            {
                isOcean = false;
                // If the ray hits nothing, isOcean stays false and the loop ends without moving
                // the player.
                if (Physics.Raycast(origin, direction, out hit))
                {
                    if (hit.collider.tag == "Ocean")
                    {
                        isOcean = true;
                        // Int Range excludes the upper bound: with worldSize 200 each coordinate
                        // is -100 to 99.
                        origin = new Vector3(UnityEngine.Random.Range(-worldSize / 2, worldSize / 2), 1000f, UnityEngine.Random.Range(-worldSize / 2, worldSize / 2));
                    }
                    else
                    {
                        isOcean = false;
                        Debug.Log("Player landed on " + hit.collider.name);
                        var pointLand = hit.point;
                        pointLand.y += 1f;
                        this.transform.position = pointLand;
                        WorldSaveRepository.SetStartPoint(pointLand);
                        this.OnPlayerLanded?.Invoke();
                    }
                }

            } while (isOcean);

            this.gameObject.SetActive(true);
        }

        public void Respawn()
        {
            // Position comes from the saved start point, which LandPosition writes.
            this.transform.position = WorldSaveRepository.GetStartPoint();
            this.SetState(PlayerModel.PlayerState.Alive);
        }

        public void SetState(PlayerModel.PlayerState state)
        {
            this.CurrentState = state;

            switch (state)
            {
                case PlayerModel.PlayerState.Alive:
                    // Alive freezes all rotation and turns off built-in gravity because
                    // PlayerMovementView applies its own.
                    this._movementView.rigidbody.constraints = RigidbodyConstraints.FreezeRotationX 
                                                               | RigidbodyConstraints.FreezeRotationY 
                                                               | RigidbodyConstraints.FreezeRotationZ;
                    this._playerObjectInteractor.enabled = true;
                    this._mouseLook.enabled = true;
                    this._movementView.UseRigidbodyGravity(false);
                    this._movementView.enabled = true;
                    break;

                case PlayerModel.PlayerState.Dead:
                    // Dead frees x and z rotation and enables built-in gravity while disabling
                    // movement, so the body can tip over; look and interaction are switched off.
                    this._movementView.rigidbody.constraints = RigidbodyConstraints.FreezeRotationY;
                    this._playerObjectInteractor.enabled = false;
                    this._mouseLook.enabled = false;
                    this._movementView.UseRigidbodyGravity(true);
                    this._movementView.enabled = false;
                    break;
            }
        }
    }
}
