/*
 * Top-level in-world UI: it initialises the player bars and the inventory, craft, build, tab and
 * vehicle panels, re-raises their events as its own, and offers pass-through methods so callers
 * reach those panels through one object. The inventory button opens and closes the inventory with
 * a dim overlay and pauses the game while it is open outside the tutorial. Init wires all of this
 * and must run before the buttons and forwarded events work; it also creates a
 * PlayerWorldUIController, which subscribes to OnTabPressed to drive SetState.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Fennolix.BuildSystem;
using Fennolix.CraftSystem;
using Fennolix.Environment.Vehicles;
using Fennolix.InventorySystem;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.CoreUI
{
    public class PlayerWorldUIView : MonoBehaviour
    {
        [SerializeField]
        private Button _inventoryButton;
        [SerializeField]
        private Button _exitToHomeButton;
        [SerializeField]
        private GameObject _inventoryDarkEffect;
        [SerializeField]
        private Text _loadingText;

        [SerializeField]
        private PlayerUIView _playerUIView;
        [SerializeField]
        private InventoryPanelView _inventoryPanelView;
        [SerializeField]
        private CraftPanelView _craftPanelView;
        [SerializeField]
        private BuildPanelView _buildPanelView;
        [SerializeField]
        private InventoryCraftTabsView _inventoryCraftTabsView;
        [SerializeField]
        private VehiclesPanelView _vehiclesPanelView;

        public event EventHandler OnPlayerUIUpdateRequested;
        public event EventHandler<InventoryCraftTabsView.InventoryCraftEventArgs> OnTabPressed;
        public event EventHandler OnPanelHidden;
        public event EventHandler<InventoryTooltipModel.EquipEventArgs> OnEquipped;
        public event EventHandler OnBuildButtonPressed;
        public event EventHandler OnExitToHomePressed;
        public event EventHandler<SelectConstructionModel.SelectConstructionEventArgs> OnSetConstructionButtonPressed;
        public event EventHandler<SelectConstructionModel.SelectConstructionEventArgs> OnSelectedConstruction;
        public event Action OnVehicleExitButtonPressed;
        public event Action<bool> OnInventoryButtonPressed;

        /// <summary>
        /// Children are initialised before any of them is hidden or has handlers added.
        /// </summary>
        public void Init(Transform player)
        {
            _playerUIView.Init();
            _inventoryPanelView.Init(player);
            _craftPanelView.Init();
            _buildPanelView.Init();
            _inventoryCraftTabsView.Init();
            _vehiclesPanelView.Init();

            _inventoryPanelView.Hide();
            _craftPanelView.Hide();

            // The branch is chosen from IsActive as it was before the press; Toggle runs after
            // either branch.
            _inventoryButton.onClick.AddListener(() =>
            {
                if (_inventoryCraftTabsView.IsActive)
                {
                    HideAllTabs();
                    _inventoryDarkEffect.SetActive(false);
                    // Closing restores normal time, undoing the pause set when opening.
                    Time.timeScale = 1;
                    OnInventoryButtonPressed?.Invoke(false);
                }
                else
                {
                    _inventoryDarkEffect.SetActive(true);
                    _inventoryCraftTabsView.Show(InventoryCraftTabsView.State.Inventory);
                    _inventoryPanelView.Show();
                    // During the tutorial the game keeps running while the inventory is open.
                    if (!QuestsSaveRepository.IsTutorial()) 
                        Time.timeScale = 0;
                    OnInventoryButtonPressed?.Invoke(true);
                }

                _inventoryCraftTabsView.Toggle();
            });

            _exitToHomeButton.onClick.AddListener(() =>
            {
                OnExitToHomePressed?.Invoke(this, EventArgs.Empty);
            });

            // The handlers below re-raise child events unchanged, passing the original sender and
            // args, so subscribers only need this view.
            _buildPanelView.OnBuildButtonPressed += (sender, e) =>
            {
                OnBuildButtonPressed?.Invoke(sender, e);
            };

            _buildPanelView.OnSetConstructionButtonPressed += (sender, e) =>
            {
                OnSetConstructionButtonPressed?.Invoke(sender, e);
            };

            _buildPanelView.OnSelectedConstruction += (sender, e) =>
            {
                OnSelectedConstruction?.Invoke(sender, e);
            };

            _inventoryPanelView.OnPlayerUIUpdateRequested += (sender, e) =>
            {
                OnPlayerUIUpdateRequested?.Invoke(sender, e);
            };

            _inventoryPanelView.OnEquipped += (sender, e) =>
            {
                OnEquipped?.Invoke(sender, e);
            };

            _inventoryCraftTabsView.OnTabPressed += (sender, e) =>
            {
                OnTabPressed?.Invoke(sender, e);
            };

            _vehiclesPanelView.OnExitButtonPressed += () =>
            {
                OnVehicleExitButtonPressed?.Invoke();
            };

            // The controller isn't stored; the view's events hold delegates to it, which keeps it
            // alive as long as the view. It hides all tabs at construction.
            new PlayerWorldUIController(this);
        }

        public void ResetInventoryScreen()
        {
            HideAllTabs();
            _inventoryDarkEffect.SetActive(false);
            // Setting IsActive false makes the next inventory button press take the opening
            // branch.
            _inventoryCraftTabsView.IsActive = false;
        }

        /// <summary>
        /// Hides the inventory panel, every craft tab and the tab strip; the dark overlay and time
        /// scale are left as they are.
        /// </summary>
        public void HideAllTabs()
        {
            _inventoryPanelView.Hide();
            _craftPanelView.HideAllTabs();
            HideInventoryCraftTabs();
        }

        public void ShowLoadingText()
        {
            _loadingText.gameObject.SetActive(true);
        }

        public void HideLoadingText()
        {
            _loadingText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the tab strip at the given state and swaps the inventory and craft panels; any
        /// other state only updates the tab strip.
        /// </summary>
        public void SetState(InventoryCraftTabsView.State state)
        {
            _inventoryCraftTabsView.Show(state);
            switch (state)
            {
                case InventoryCraftTabsView.State.Inventory:
                    _inventoryPanelView.Show();
                    _craftPanelView.Hide();
                    break;
                case InventoryCraftTabsView.State.Craft:
                    _inventoryPanelView.Hide();
                    _craftPanelView.Show();
                    break;
            }
        }

        public void SetDeviceTab(CraftPanelModel.CraftTab tab)
        {
            // Marking the strip active makes the next inventory button press take the closing
            // branch, as if the inventory had been opened.
            _inventoryCraftTabsView.IsActive = true;
            SetState(InventoryCraftTabsView.State.Craft);

            _craftPanelView.SetDeviceTab(tab);
        }

        public void PulseInventoryButton()
        {
            // Grows the button to 1.3 scale in 0.2 s and back to 1 in another 0.2 s, a 0.4 s
            // pulse.
            LeanTween.scale(_inventoryButton.gameObject, new Vector3(1.3f, 1.3f, 1.3f), 0.2f).setOnComplete(() =>
            {
                LeanTween.scale(_inventoryButton.gameObject, new Vector3(1f, 1f, 1f), 0.2f);
            });
        }

        /// <summary>
        /// This and the methods below forward directly to one child view with no logic of their
        /// own.
        /// </summary>
        public Item GetItem(int id)
        {
            return _inventoryPanelView.GetItem(id);
        }

        public void HideInventoryCraftTabs()
        {
            _inventoryCraftTabsView.Hide();
        }

        public void DropAllItems()
        {
            _inventoryPanelView.DropAll();
        }


        public void UpdateGold(int goldCount)
        {
            _inventoryPanelView.UpdateGold(goldCount);
        }

        public void UpdateInventory()
        {
            _inventoryPanelView.UpdateInventory();
        }
        /// <summary>
        /// Overload that passes an item id and its unique code; crafted implements get a GUID as
        /// that code, other crafted items an empty one.
        /// </summary>
        public void UpdateInventory(int id, string uniqueCode)
        {
            _inventoryPanelView.UpdateInventory(id, uniqueCode);
        }

        /// <summary>
        /// Refreshes health and hunger from saved values; oxygen has its own UpdateOxygenbar.
        /// </summary>
        public void UpdatePlayerBars()
        {
            _playerUIView.UpdateView();
        }

        public void UpdateOxygenbar()
        {
            _playerUIView.UpdateOxygenbar();
        }

        public void IsOxygenbarShowing(bool isShowing)
        {
            _playerUIView.IsOxygenbarShowing(isShowing);
        }

        public void IsBuildButtonShowing(bool isShowing)
        {
            _buildPanelView.IsBuildButtonShowing(isShowing);
        }

        public void IsShowingBuildMode(bool isShowing)
        {
            _buildPanelView.IsShowingBuildMode(isShowing);
        }

        public void UpdateSelectingConstructions()
        {
            _buildPanelView.UpdateSelectingConstructions();
        }

        public void ShowHitEffect()
        {
            _playerUIView.ShowHitEffect();
        }

        /// <summary>
        /// The vehicles panel is shown and hidden independently of the inventory tabs and time
        /// scale.
        /// </summary>
        public void ShowVehiclesPanel()
        {
            _vehiclesPanelView.Show();
        }

        public void HideVehiclesPanel()
        {
            _vehiclesPanelView.Hide();
        }
    }
}
