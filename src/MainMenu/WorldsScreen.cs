/*
 * Drives the world-selection screen: the view forwards button, popup, list-item and
 * landscape-generator events as its own events, and the controller it creates in Init reacts to
 * them using SavingManager and a small model. Creating a world goes popup OK, then landscape
 * generation with progress shown in the popup, then a new World built from the generator's result
 * and saved. Picking a list item shows a loading text, loads that world's file and switches to the
 * World game state, while removing one asks for confirmation first. The model carries the world
 * name and tutorial choice between these separate events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Fennolix.Core;
using Fennolix.SavingSystem;
using Fennolix.SavingSystem.Repositories;
using static Fennolix.Core.GameStateSwitcher;

namespace Fennolix.MainMenu
{
    /// <summary>
    /// Holds no UI itself; its handlers turn view events into saving calls and view updates. Init
    /// does not store the instance, so it stays reachable only through the delegates it adds to the
    /// view's events.
    /// </summary>
    public class WorldsScreenController
    {
        private WorldsScreenView _view;
        private WorldsScreenModel _model;

        public WorldsScreenController(WorldsScreenView view, WorldsScreenModel model)
        {
            _view = view;
            _model = model;

            _view.OnCreateWorldButtonPressed += HandleCreateWorldButtonPressed;
            _view.OnNameEnteredAndClosed += HandleNameEnteredAndClosed;
            _view.OnPopupOkayPressed += HandlePopupOkayButton;
            _view.OnItemPressed += HandleItemPressed;
            _view.OnRemoveItemPressed += HandleRemoveItemPressed;
            _view.OnPercentCompleted += HandlePercentCompleted;
            _view.OnGeneratingFinished += HandleGeneratingFinished;
            _view.OnRemovingConfirmed += HandleRemovingConfirmed;

            // Fills the list once at startup; later rebuilds happen after a removal and when the
            // name popup closes.
            _view.UpdateSlots();
        }

        /// <summary>
        /// A cancel only hides the popup and leaves CurrentPopupWorldName as
        /// HandleRemoveItemPressed set it; a confirm deletes the file, rebuilds the list from
        /// WorldsInfo and only then clears the pending name.
        /// </summary>
        private void HandleRemovingConfirmed(object sender, WorldPopupView.ConfirmRemovingWorldPopupEventArgs e)
        {
            if (!e.IsConfirm)
            {
                _view.HideCreateWorldPopup();
                return;
            }

            SavingManager.Instance.RemoveWorldFile(_model.CurrentPopupWorldName);
            _view.UpdateSlots();
            _view.HideCreateWorldPopup();
            _model.CurrentPopupWorldName = null;
        }

        private void HandleRemoveItemPressed(object sender, WorldListItemView.WorldListItemEventArgs e)
        {
            // Looks the entry up by name, so the first world with that name is the one shown in
            // the popup and later removed.
            var world = SavingManager.Instance.SaveData.WorldsInfo.FirstOrDefault(x => x.Name == e.WorldName);
            _model.CurrentPopupWorldName = world.Name;
            _view.ShowCreateWorldPopup(WorldPopupView.PopupType.ConfirmRemoving, world);
        }

        /// <summary>
        /// Runs when the world frame finishes generating; the name and tutorial flag were stored by
        /// HandlePopupOkayButton before generation began, so this handler only combines them with
        /// the generator output.
        /// </summary>
        private void HandleGeneratingFinished(object sender, Tools.LandscapeGenerator.LandscapeGeneratorEndEventArgs e)
        {
            // Each new world gets a fresh GUID as Id and records the running Application.version,
            // which UpdateSlots later shows in the list.
            var world = new World()
            {
                Id = Guid.NewGuid().ToString(),
                Name = _model.CurrentPopupWorldName,
                Version = Application.version,
                Size = World.DefaultSize,
                Heights = e.Heights,
                Alphamaps = e.Alphamaps,
            };

            // The generator's collections are appended to the lists the World already holds, while
            // the two holders are assigned outright.
            world.Forests.AddRange(e.Forests);
            world.Deposits.AddRange(e.Deposits);
            world.Wells.AddRange(e.Wells);
            world.ItemsInWorldHolder = e.ItemsInWorldHolder;
            world.CreatureInWorldHolder = e.CreatureInWorldHolder;
            world.Fishes.AddRange(e.Fishes);
            world.Camps.AddRange(e.Camps);

            // A new world starts at tutorial task 0 whether or not the tutorial is on.
            world.WorldQuestsData.IsTutorial = _model.CurrentPopupWorldTutorialEnabled;
            world.WorldQuestsData.CurrentTutorialTaskId = 0;

            // The world file is written first; then the active flag set in HandlePopupOkayButton
            // is reset and the popup closed.
            SavingManager.Instance.CreateWorldFile(world);
            Debug.Log("Generating finished");
            _view.IsWorldActive(false);
            _view.HideCreateWorldPopup();
        }

        private void HandlePercentCompleted(object sender, Tools.LandscapeGenerator.LandscapeGeneratorEventArgs e)
        {
            _view.SetPercentCompleted(e.PercentComplete);
        }

        private void HandleItemPressed(object sender, WorldListItemView.WorldListItemEventArgs e)
        {
            // Marks a world as active on the state switcher before the loading coroutine starts.
            _view.IsWorldActive(true);
            // The callback runs after the 0.1 s wait in ShowLoadingAsync; the file is loaded
            // before OnStartedWorldLoading fires, so its listeners see the chosen world, and the
            // state switch comes last before the text is hidden.
            _view.ShowLoading(() =>
            {
                SavingManager.Instance.LoadWorldFile(e.WorldName);
                _view.StartLoadingWorld();
                _view.SwitchGameState(GameState.World);
                _view.HideLoading();
            });
        }

        private void HandlePopupOkayButton(object sender, WorldPopupView.CreateWorldPopupEventArgs e)
        {
            // Both values are stored before GenerateLandscape because HandleGeneratingFinished
            // reads them when it builds the World.
            _model.CurrentPopupWorldName = e.Name;
            _model.CurrentPopupWorldTutorialEnabled = e.IsTutorialEnabled;
            _view.IsWorldActive(true);
            _view.GenerateLandscape();
        }

        /// <summary>
        /// Rebuilds the list and resets the pending name and tutorial flag to their empty values.
        /// </summary>
        private void HandleNameEnteredAndClosed(object sender, EventArgs e)
        {
            _view.UpdateSlots();
            _model.CurrentPopupWorldName = null;
            _model.CurrentPopupWorldTutorialEnabled = false;
        }

        private void HandleCreateWorldButtonPressed(object sender, EventArgs e)
        {
            _view.ShowCreateWorldPopup(WorldPopupView.PopupType.CreateWorld);
        }
    }

    public class WorldsScreenModel
    {
        public string CurrentPopupWorldName;
        public bool CurrentPopupWorldTutorialEnabled;
    }

    /// <summary>
    /// Forwards UI and child-view events as its own events and gives the controller thin wrappers
    /// to call; Init must run before any of them, since it initialises the popup and world frame
    /// and creates the controller.
    /// </summary>
    public class WorldsScreenView : MonoBehaviour
    {
        [SerializeField] private GameStateSwitcher _stateSwitcher;
        [SerializeField] private Button _backButton;
        [SerializeField] private Button _createWorldButton;
        [SerializeField] private Text _loadingText;
        [SerializeField] private VerticalLayoutGroup _slotsLayoutGroup;
        [SerializeField] private WorldPopupView _createWorldPopupView;
        [SerializeField] private WorldListItemView _worldListItemPrefab;
        [SerializeField] private WorldFrameView _worldFrameView;

        public event EventHandler OnBackButtonPressed;
        public event EventHandler OnCreateWorldButtonPressed;
        public event EventHandler<WorldPopupView.CreateWorldPopupEventArgs> OnPopupOkayPressed;
        public event EventHandler OnNameEnteredAndClosed;
        public event EventHandler<WorldPopupView.ConfirmRemovingWorldPopupEventArgs> OnRemovingConfirmed;
        public event EventHandler<WorldListItemView.WorldListItemEventArgs> OnItemPressed;
        public event EventHandler<WorldListItemView.WorldListItemEventArgs> OnRemoveItemPressed;

        public event EventHandler<Tools.LandscapeGenerator.LandscapeGeneratorEventArgs> OnPercentCompleted;
        public event EventHandler<Tools.LandscapeGenerator.LandscapeGeneratorEndEventArgs> OnGeneratingFinished;
        public event Action OnStartedWorldLoading;

        public void Init()
        {
            _createWorldPopupView.Init();
            _worldFrameView.Init();

            // Each lambda reads the view's event at the moment the child event fires, so handlers
            // added later by the controller still receive it.
            _backButton.onClick.AddListener(() => OnBackButtonPressed?.Invoke(this, EventArgs.Empty));
            _createWorldButton.onClick.AddListener(() => OnCreateWorldButtonPressed?.Invoke(this, EventArgs.Empty));
            _createWorldPopupView.OnNameEnteredAndClosed += (sender, e) => OnNameEnteredAndClosed?.Invoke(sender, e);
            _createWorldPopupView.OnOkayPressed += (sender, e) => OnPopupOkayPressed?.Invoke(sender, e);
            _createWorldPopupView.OnRemovingConfirmed += (sender, e) => OnRemovingConfirmed?.Invoke(sender, e);
            _worldFrameView.OnPercentCompleted += (sender, e) => OnPercentCompleted?.Invoke(sender, e);
            _worldFrameView.OnGeneratingFinished += (sender, e) => OnGeneratingFinished?.Invoke(sender, e);
            // Created last, after the forwarding is in place; its constructor subscribes to these
            // events and fills the list.
            new WorldsScreenController(this, new WorldsScreenModel());
        }

        public void HideCreateWorldPopup()
        {
            _createWorldPopupView.Hide();
        }

        /// <summary>
        /// world stays null for the CreateWorld popup and is the entry to delete for
        /// ConfirmRemoving.
        /// </summary>
        public void ShowCreateWorldPopup(WorldPopupView.PopupType popupType, WorldInfo world = null)
        {
            _createWorldPopupView.Show(popupType, world);
        }

        public void SetPercentCompleted(int percent)
        {
            _createWorldPopupView.SetPercentCompleted(percent);
        }

        public void IsWorldActive(bool isActive)
        {
            _stateSwitcher.IsWorldActive(isActive);
        }

        public void GenerateLandscape()
        {
            _worldFrameView.GenerateLandscape();
        }

        public void ShowLoading(Action callback)
        {
            StartCoroutine(ShowLoadingAsync(callback));
        }

        public void HideLoading()
        {
            _loadingText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the text, waits 0.1 s of scaled game time so at least one frame can draw it, then
        /// runs the callback; hiding the text is left to the callback.
        /// </summary>
        private IEnumerator ShowLoadingAsync(Action callback)
        {
            _loadingText.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.1f);
            callback?.Invoke();
        }

        public void StartLoadingWorld()
        {
            OnStartedWorldLoading?.Invoke();
        }

        public void SwitchGameState(GameState state)
        {
            _stateSwitcher.Switch(state);
        }

        public float[,] GetTerrainHeights(int size)
        {
            return _worldFrameView.GetHeights(size);
        }

        public void SetTerrainHeights(float[,] heights)
        {
            _worldFrameView.SetHeights(heights);
        }

        public void SetTerrainAlphamaps(float[,,] alphamaps)
        {
            _worldFrameView.SetAlphamaps(alphamaps);
        }

        /// <summary>
        /// Rebuilds the list from WorldsInfo with one prefab instance per saved world, whose press
        /// and remove events are forwarded through OnItemPressed and OnRemoveItemPressed.
        /// </summary>
        public void UpdateSlots()
        {
            foreach (Transform child in _slotsLayoutGroup.transform)
            {
                // Unity's Destroy takes effect at the end of the frame, so the old items are still
                // children while the new ones are added.
                Destroy(child.gameObject);
            }

            foreach (var world in SavingManager.Instance.SaveData.WorldsInfo)
            {
                var newItem = Instantiate(_worldListItemPrefab, _slotsLayoutGroup.transform);
                newItem.Name = world.Name;
                newItem.Version = world.Version;
                newItem.NameText.text = world.Name;
                newItem.DayNumberText.text = "" + world.Day;
                // A world saved without a version shows n/a instead of an empty text.
                newItem.VersionText.text = newItem.Version == null ? "n/a" : "" + world.Version;
                newItem.Init();
                newItem.OnItemPressed += (sender, e) => OnItemPressed?.Invoke(sender, e);
                newItem.OnRemoveItemPressed += (sender, e) => OnRemoveItemPressed?.Invoke(sender, e);
            }
        }
    }
}
