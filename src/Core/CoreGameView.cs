/*
 * Acts as the scene-side front of a running world. Init builds a CoreGameController from this view
 * and a new CoreGameModel, initialises the player, world UI, game-over and tutorial views, and
 * re-raises their events as this class's own, so listeners subscribe in one place. Calls in the
 * other direction go through the public methods, most of which pass straight to the player view,
 * the world UI view, the world frame view or the sound manager. Leaving the world, by Escape or
 * the home button, runs SaveProgressAndGoMenu. That shows a loading text, waits briefly, stops the
 * world lifecycle, saves, and switches the game state to the main menu.
 */
namespace Fennolix.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using BuildSystem;
    using CoreUI;
    using CraftSystem;
    using Environment.Common;
    using Environment.Player;
    using Environment.Vehicles;
    using GameOver;
    using InventorySystem;
    using MainMenu;
    using SavingSystem.Repositories;
    using SavingSystem;
    using SmartLocalization;
    using Tools;
    using TutorialSystem;
    using Utils;
    using Environment.ForestData;
    using Environment.DepositData;
    using Environment.WellData;
    using Environment.FishData;
    using Environment.CampData;
    using static CraftSystem.CraftPanelModel;
    using UnityEngine;
    using static Environment.Player.PlayerModel;
    using static Environment.Player.PlayerObjectsInteractor;
    using static InventorySystem.InventoryTooltipModel;
    using static BuildSystem.SelectConstructionModel;

    public class CoreGameView : MonoBehaviour
    {
        [SerializeField]
        private WorldsScreenView _worldsScreenView;
        [SerializeField]
        private GameStateSwitcher _stateSwitcher;
        [SerializeField]
        private WorldFrameView _worldFrameView;
        [SerializeField]
        private PlayerWorldUIView _playerWorldUIView;
        [SerializeField]
        private PlayerView _playerView;
        [SerializeField]
        private GameOverPanelView _gameOverPanelView;
        [SerializeField]
        private TutorialView _tutorialView;
        [SerializeField]
        private Joystick _mobileJoystick;
        [SerializeField]
        private SoundsManagerView _soundManagerView;
        [Header("Camera")]
        [SerializeField]
        private Camera _mainCamera;

        public event EventHandler<ObjectInteractItemEventArgs> OnItemTouched;

        public event EventHandler OnPlayerHungry;

        public event EventHandler<UnderwaterCameraView.OxygenEventArgs> OnPlayerOxygenChanged;

        public event EventHandler OnGameOverPanelHidden;

        public event EventHandler OnBuildButtonPressed;

        public event EventHandler<SelectConstructionEventArgs> OnSetConstructionButtonPressed;

        public event EventHandler<SelectConstructionEventArgs> OnSelectedConstruction;

        public event EventHandler<EquipEventArgs> OnEquipped;

        public event Action OnVehicleExitButtonPressed;

        public event Action OnPlayerPickedUp;

        public event EventHandler<TakeDamageEventArgs> OnPlayerTakenDamage;

        public event Action OnPlayerLanded;

        public event Action OnViewEnabled;

        public event Action OnViewDisabled;

        public event Action OnStartedWorldLoading;

        public event EventHandler OnPlayerUIUpdateRequested;

        /// <summary>
        /// Chooses the localisation from the device language. Russian selects "ru", Spanish selects
        /// "es", and every other language selects "en".
        /// </summary>
        private void Awake()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Russian:
                    {
                        LanguageManager.Instance.ChangeLanguage("ru");
                        break;
                    }

                // The default section sits before the Spanish case. C# matches case labels
                // regardless of their order, so Spanish still reaches "es".
                default:
                    LanguageManager.Instance.ChangeLanguage("en");
                    break;
                case SystemLanguage.Spanish:
                    {
                        LanguageManager.Instance.ChangeLanguage("es");
                        break;
                    }
            }
        }

        /// <summary>
        /// Must run once before the other members are used, because it initialises the child views
        /// and attaches the event forwarding. The controller created here is not kept in a field.
        /// </summary>
        public void Init()
        {
            new CoreGameController(this, new CoreGameModel());

            // The landing forward is attached before _playerView.Init runs, so a landing raised
            // during that Init is already passed on. The other player forwards are attached only
            // after Init.
            _playerView.OnPlayerLanded += () => OnPlayerLanded?.Invoke();
            // The world UI view is given the player's transform so it can be tied to the player's
            // position.
            _playerWorldUIView.Init(_playerView.transform);
            _playerView.Init();
            _gameOverPanelView.Init();
            _tutorialView.Init();

            // Each forward uses ?.Invoke, so an event raised by a child view does nothing when no
            // one listens on this view.
            _playerView.OnItemTouched += (sender, e) => OnItemTouched?.Invoke(sender, e);
            _playerView.OnHungry += (sender, e) => OnPlayerHungry?.Invoke(sender, e);
            _playerView.OnOxygenChanged += (sender, e) => OnPlayerOxygenChanged?.Invoke(sender, e);
            _playerView.OnPickedUp += delegate
            {
                Debug.Log("Picked up!");
                OnPlayerPickedUp?.Invoke();
            };
            _playerView.OnTakenDamage += (sender, e) => OnPlayerTakenDamage?.Invoke(sender, e);

            _playerWorldUIView.OnPlayerUIUpdateRequested += (sender, e) => OnPlayerUIUpdateRequested?.Invoke(sender, e);
            _playerWorldUIView.OnEquipped += (sender, e) => OnEquipped?.Invoke(sender, e);
            _playerWorldUIView.OnBuildButtonPressed += (sender, e) => OnBuildButtonPressed?.Invoke(sender, e);
            _playerWorldUIView.OnSetConstructionButtonPressed += (sender, e) => OnSetConstructionButtonPressed?.Invoke(sender, e);
            _playerWorldUIView.OnSelectedConstruction += (sender, e) => OnSelectedConstruction?.Invoke(sender, e);

            _gameOverPanelView.OnHidden += (sender, e) => OnGameOverPanelHidden?.Invoke(sender, e);

            _playerWorldUIView.OnVehicleExitButtonPressed += () => OnVehicleExitButtonPressed?.Invoke();
            // The home button ignores the event arguments and takes the same save-and-menu path as
            // the Escape key.
            _playerWorldUIView.OnExitToHomePressed += (sender, e) => SaveProgressAndGoMenu();
            
            // This event is invoked directly, without ?. as on the other forwards.
            // OnStartedWorldLoading therefore needs a subscriber by the time the worlds screen
            // raises it.
            _worldsScreenView.OnStartedWorldLoading += () => OnStartedWorldLoading.Invoke();
            
            // Stops Unity from turning touches into simulated mouse events, so touch input is not
            // also reported as mouse input.
            Input.simulateMouseWithTouches = false;
        }

        private void Update()
        {
            // Unity also reports the Android back button as KeyCode.Escape, so the back button
            // saves the world and returns to the menu as well.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                SaveProgressAndGoMenu();
            }
        }

        /// <summary>
        /// Runs whenever the GameStateSwitcher activates this object for the World state. It marks
        /// the world lifecycle as Run; the matching Stop is set in SaveProgressAndGoMenu, not in
        /// OnDisable.
        /// </summary>
        private void OnEnable()
        {
            OnViewEnabled?.Invoke();
            WorldLifecycleHelper.CurrentState = WorldLifecycleHelper.LifecycleState.Run;
        }

        private void OnDisable()
        {
            OnViewDisabled?.Invoke();
        }

        /// <summary>
        /// The real work runs in the callback of ShowLoadingAsync, so the loading text is on screen
        /// before the slow save starts.
        /// </summary>
        private void SaveProgressAndGoMenu()
        {
            StartCoroutine(this.ShowLoadingAsync(() =>
            {
                // Cancels every running LeanTween tween before the save destroys the world objects
                // those tweens might be animating.
                LeanTween.cancelAll();
                
                WorldLifecycleHelper.CurrentState = WorldLifecycleHelper.LifecycleState.Stop;

                // SaveCurrentWorld first updates the in-memory current world record. The file
                // write that follows saves that record, so the two calls must stay in this order.
                this.SaveCurrentWorld();
                SavingManager.Instance.SaveWorldFile(WorldSaveRepository.GetCurrentWorld());

                // Switching to MainMenu deactivates this object, which raises OnViewDisabled. The
                // rest of this callback still runs, because it is ordinary code inside the same
                // call, even though deactivation stops the object's coroutines.
                this._stateSwitcher.Switch(GameStateSwitcher.GameState.MainMenu);
                
                this._playerWorldUIView.HideLoadingText();
                
                this._playerWorldUIView.ResetInventoryScreen();
            }));
        }
        
        /// <summary>
        /// Time.timeScale is reset to 1 before waiting, because WaitForSeconds counts scaled time
        /// and would never finish while the game is paused at 0. The 0.1-second wait lets the
        /// loading text render before the callback runs.
        /// </summary>
        private IEnumerator ShowLoadingAsync(Action callback)
        {
            _playerWorldUIView.ShowLoadingText();
            Time.timeScale = 1f;
            yield return new WaitForSeconds(0.1f);
            callback?.Invoke();
        }

        /// <summary>
        /// Sets the camera's far clipping plane in world units, converting the int to float.
        /// Geometry beyond this distance is not drawn.
        /// </summary>
        public void SetCameraDistance(int distance)
        {
            this._mainCamera.farClipPlane = distance;
        }

        /// <summary>
        /// Loads the given tutorial task into the view, then marks the tutorial as enabled in the
        /// quest save data.
        /// </summary>
        public void StartTutorial(int taskId)
        {
            Debug.Log("Start tutorial");
            this._tutorialView.LoadTask(taskId);
            QuestsSaveRepository.EnableTutorial();
        }

        /// <summary>
        /// Despite the name, returns nothing: it shows or hides the tutorial object.
        /// </summary>
        public void IsTutorialViewEnabled(bool isEnabled)
        {
            this._tutorialView.gameObject.SetActive(isEnabled);
        }

        /// <summary>
        /// The player position is recorded before the world frame view saves, because that save
        /// destroys every object under the world holder.
        /// </summary>
        public void SaveCurrentWorld()
        {
            // save position
            WorldSaveRepository.SetPlayerPoint(this._playerView.transform.position);

            // reset timers and invokes
            this._tutorialView.ResetTutorial();

            // save data
            this._worldFrameView.SaveCurrentWorld();
        }
        
        public void PlaySound(SoundsManagerView.SoundType soundType)
        {
            _soundManagerView.PlaySound(soundType);
        }

        public void IsBuildButtonShowing(bool isShowing)
        {
            this._playerWorldUIView.IsBuildButtonShowing(isShowing);
        }

        public void IsJoystickShowing(bool isShowing)
        {
            this._mobileJoystick.gameObject.SetActive(isShowing);
        }

        /// <summary>
        /// The lost coin count is only handed to the panel for display. Hiding the panel later
        /// comes back through OnGameOverPanelHidden.
        /// </summary>
        public void ShowGameOver(int lostCoinsCount)
        {
            this._gameOverPanelView.Show(lostCoinsCount);
        }

        public void SetPlayerState(PlayerState state)
        {
            this._playerView.SetState(state);
        }

        public void RespawnPlayer()
        {
            this._playerView.Respawn();
        }

        public Item GetItem(int id)
        {
            return this._playerWorldUIView.GetItem(id);
        }

        public void UpdateGold(int goldCount)
        {
            this._playerWorldUIView.UpdateGold(goldCount);
        }

        public void UpdateInventory()
        {
            this._playerWorldUIView.UpdateInventory();
        }

        public void UpdateInventory(int id, string uniqueCode)
        {
            this._playerWorldUIView.UpdateInventory(id, uniqueCode);
        }

        public void DropAllItems()
        {
            this._playerWorldUIView.DropAllItems();
        }
        
        public void UpdatePlayerBars()
        {
            this._playerWorldUIView.UpdatePlayerBars();
        }

        public void SetDeviceTab(CraftTab tab)
        {
            this._playerWorldUIView.SetDeviceTab(tab);
        }

        public void PlayParticleEffect(ParticlesPoolView.EffectType type, Vector3 position)
        {
            _worldFrameView.PlayParticleEffect(type, position);
        }

        public void SetDetailsDistance(int distance)
        {
            _worldFrameView.SetDetailsDistance(distance);
        }

        /// <summary>
        /// The heights array is passed through unchanged to the landscape generator, by way of the
        /// world frame view.
        /// </summary>
        public void SetTerrainHeights(float[,] heights)
        {
            _worldFrameView.SetHeights(heights);
        }

        public void SetTerrainAlphamaps(float[,,] alphamaps)
        {
            _worldFrameView.SetAlphamaps(alphamaps);
        }

        public void LoadTimeOfDay(float timeOfDay)
        {
            _worldFrameView.LoadTimeOfDay(timeOfDay);
        }

        /// <summary>
        /// Like the other Load methods, passes saved world data through to the world frame view,
        /// which hands it to the matching loader.
        /// </summary>
        public void LoadForests(List<Forest> forests)
        {
            _worldFrameView.LoadForests(forests);
        }

        public void LoadDeposits(List<Deposit> deposits)
        {
            _worldFrameView.LoadDeposits(deposits);
        }

        public void LoadWells(List<Well> wells)
        {
            _worldFrameView.LoadWells(wells);
        }

        public void LoadFishes(List<Fish> fishes)
        {
            _worldFrameView.LoadFishes(fishes);
        }

        public void LoadCamps(List<Camp> camps)
        {
            _worldFrameView.LoadCamps(camps);
        }

        public void LoadItemsInWorld(ItemsInWorldHolder itemsInWorld)
        {
            _worldFrameView.LoadItemsInWorld(itemsInWorld);
        }

        public void LoadConstructionsInWorld(ConstructionsInWorldHolder constructionsInWorldHolder)
        {
            _worldFrameView.LoadConstructionsInWorld(constructionsInWorldHolder);
        }

        public void LoadCreaturesInWorld(CreaturesInWorldHolder creaturesInWorld)
        {
            _worldFrameView.LoadCreaturesInWorld(creaturesInWorld);
        }

        public void SetPlayerStartedPosition()
        {
            _playerView.SetStartedPosition();
        }

        /// <summary>
        /// The assignment expression yields the assigned value, so this sets the player's hungry
        /// mode and always returns its own argument. For example, IsHungryMode(false) returns
        /// false.
        /// </summary>
        public bool IsHungryMode(bool isHungryMode)
        {
            return _playerView.IsHungryMode = isHungryMode;
        }

        public void ExitVehicle()
        {
            _playerView.ExitVehicle();
        }

        public void SitInVehicle(HoverboardView vehicle)
        {
            _playerView.SitInVehicle(vehicle);
        }

        /// <summary>
        /// Exposes the player view itself, so callers can reach members that this class does not
        /// forward.
        /// </summary>
        public PlayerView GetPlayerView()
        {
            return _playerView;
        }

        public bool IsPlayerAttacking()
        {
            return _playerView.IsAttacking();
        }

        public void PlayPlayerPickUp()
        {
            _playerView.PlayPickUp();
        }

        public void PlayPlayerDrink()
        {
            _playerView.PlayDrink();
        }

        public void EquipImplement(GameObject implementPrefab)
        {
            _playerView.EquipImplement(implementPrefab);
        }

        public void UnequipImplement()
        {
            _playerView.UnequipImplement();
        }

        public void AttackUp()
        {
            _playerView.AttackUp();
        }

        public void AttackEnd()
        {
            _playerView.AttackEnd();
        }

        public void IsShowingUIBuildMode(bool isShowing)
        {
            this._playerWorldUIView.IsShowingBuildMode(isShowing);
        }

        public void UpdatePlayerOxygenbar()
        {
            this._playerWorldUIView.UpdateOxygenbar();
        }

        public void IsOxygenbarShowing(bool isShowing)
        {
            this._playerWorldUIView.IsOxygenbarShowing(isShowing);
        }

        public void ShowHitEffect()
        {
            this._playerWorldUIView.ShowHitEffect();
        }

        public void HideBuildingMode()
        {
            this._playerView.HideBuildingMode();
        }

        public void ShowBuildingMode(int constructionId)
        {
            this._playerView.ShowBuildingMode(constructionId);
        }

        /// <summary>
        /// Returns the GameObject produced by the player view when a construction is placed.
        /// </summary>
        public GameObject SetConstruction()
        {
            return this._playerView.SetConstruction();
        }

        public void UpdateSelectingConstructions()
        {
            this._playerWorldUIView.UpdateSelectingConstructions();
        }

        public void ShowVehiclesPanel()
        {
            this._playerWorldUIView.ShowVehiclesPanel();
        }

        public void HideVehiclesPanel()
        {
            this._playerWorldUIView.HideVehiclesPanel();
        }

        public void PulseInventoryButton()
        {
            this._playerWorldUIView.PulseInventoryButton();
        }
    }
}
