/*
 * Turns view events into changes in the static save repositories, then pushes the results back to
 * the view. The constructor subscribes to every view event once. Enabling the view also subscribes
 * to the repository events for health and durability running out, and restores the HUD, the
 * equipped tool and the tutorial state. A touched object is picked up in two stages:
 * HandleItemTouched checks the touch and stores its event args in the model, and
 * HandlePlayerPickedUp reads them back to grant the object. Tool hits on trees, clods and
 * creatures, and placing constructions, wear down the equipped implement. Build mode, game-over
 * state and the pending pickup live in the shared CoreGameModel.
 */
using Fennolix.Environment.Player;
using System;
using Fennolix.SavingSystem.Repositories;
using UnityEngine;
using Fennolix.InventorySystem;
using Fennolix.SavingSystem;
using Fennolix.Environment.ForestData;
using Fennolix.Environment.WellData;
using Fennolix.Environment.DepositData;
using Fennolix.Environment.Vehicles;
using Fennolix.Environment.Animals;
using Fennolix.CraftSystem;
using Fennolix.BuildSystem;
using Fennolix.Environment.Common;

namespace Fennolix.Core
{
    public class CoreGameController
    {
        /// <summary>
        /// Raises every input event handled here and receives all HUD and scene updates.
        /// </summary>
        private CoreGameView _view;
        /// <summary>
        /// State shared across handlers: the game phase, the build-mode flag and the pickup args
        /// waiting for HandlePlayerPickedUp.
        /// </summary>
        private CoreGameModel _model;

        /// <summary>
        /// None of these subscriptions is removed in this class, so the view's delegates keep this
        /// controller reachable for as long as the view exists.
        /// </summary>
        public CoreGameController(CoreGameView view, CoreGameModel model)
        {
            _view = view;
            _model = model;
            _view.OnViewDisabled += HandleViewDisabled;
            _view.OnViewEnabled += HandleViewEnabled;
            // Starting in Survival lets the first HandleHealthEmpty call run, since it returns
            // early only while the state is GameOver.
            _model.CurrentGameState = CoreGameModel.CoreGameState.Survival;
            _view.OnItemTouched += HandleItemTouched;
            _view.OnPlayerHungry += HandlePlayerHungry;
            _view.OnPlayerOxygenChanged += HandleOxygenChanged;
            _view.OnPlayerPickedUp += HandlePlayerPickedUp;
            _view.OnPlayerUIUpdateRequested += HandlePlayerUIUpdateRequested;
            _view.OnGameOverPanelHidden += HandleGameOverPanelHidden;
            _view.OnEquipped += HandleEquipped;
            _view.OnBuildButtonPressed += HandleBuildButtonPressed;
            _view.OnSetConstructionButtonPressed += HandleSetConstructionButtonPressed;
            _view.OnSelectedConstruction += HandleSelectedConstruction;
            _view.OnVehicleExitButtonPressed += HandleVehicleExitButtonPressed;
            _view.OnStartedWorldLoading += HandleStartedWorldLoading;
            _view.OnPlayerLanded += HandlePlayerLanded;
            _view.OnPlayerTakenDamage += HandlePlayerTakenDamage;
        }

        /// <summary>
        /// The static repository events are hooked here and unhooked in HandleViewDisabled, so
        /// each enable needs a matching disable. Otherwise a second enable would run
        /// HandleHealthEmpty twice per death.
        /// </summary>
        private void HandleViewEnabled()
        {
            PlayerSaveRepository.OnHealthEmpty += HandleHealthEmpty;
            InventorySaveRepository.OnDurabilityEmpty += HandleDurabilityEmpty;

            // The build button is hidden here before CheckEquipment runs, and CheckEquipment turns
            // it back on only if a hammer is in the right hand.
            _view.SetPlayerStartedPosition();
            _view.IsBuildButtonShowing(false);
            _view.UpdateInventory();
            _view.UpdatePlayerBars();

            CheckEquipment();

            _view.UpdateGold(PlayerSaveRepository.GetGold());

            // Hunger drain is switched on only when no tutorial step is pending. A tutorial with a
            // saved task id resumes that step and leaves hungry mode untouched. A tutorial with no
            // task id, or no tutorial at all, starts hunger and hides the tutorial view.
            if (QuestsSaveRepository.IsTutorial())
            {
                if (QuestsSaveRepository.GetTutorialTaskId().HasValue)
                {
                    _view.StartTutorial(QuestsSaveRepository.GetTutorialTaskId().Value);
                    _view.IsTutorialViewEnabled(true);
                }
                else
                {
                    _view.IsHungryMode(true);
                    _view.IsTutorialViewEnabled(false);
                }
            }
            else
            {
                _view.IsHungryMode(true);
                _view.IsTutorialViewEnabled(false);
            }
        }

        /// <summary>
        /// Hooked on the view's disable event, so static subscriptions end whenever the view is
        /// disabled, not only when it is destroyed.
        /// </summary>
        private void HandleViewDisabled()
        {
            PlayerSaveRepository.OnHealthEmpty -= HandleHealthEmpty;
            InventorySaveRepository.OnDurabilityEmpty -= HandleDurabilityEmpty;
        }

        private void HandleVehicleExitButtonPressed()
        {
            // Reverses the Vehicle branch of HandleItemTouched: the panel is hidden, the joystick
            // restored, then the view takes the player out of the vehicle.
            _view.HideVehiclesPanel();
            _view.IsJoystickShowing(true);
            _view.ExitVehicle();
        }

        /// <summary>
        /// Rebuilds the hand model from the saved right-hand slot. It always unequips first, so an
        /// empty slot or an id that GetItem does not find leaves the hand empty and returns early
        /// without touching the build button.
        /// </summary>
        private void CheckEquipment()
        {
            _view.UnequipImplement();
            if (EquipmentSaveRepository.GetEquippedCell(EquipmentCell.EquipmentCellType.RightHand) == null)
                return;

            // The cast assumes anything held in the right hand is an ImplementItem.
            var implement = (ImplementItem)_view.GetItem(EquipmentSaveRepository.GetEquippedCell(EquipmentCell.EquipmentCellType.RightHand).ItemId);
            if (implement == null)
                return;

            _view.EquipImplement(implement.ItemObject.gameObject);

            // Only a hammer shows the build button and every other implement hides it, so
            // switching tools also takes the button away.
            if (implement.ItemImplementType == ImplementItem.ImplementType.Hammer)
                _view.IsBuildButtonShowing(true);
            else
                _view.IsBuildButtonShowing(false);
        }

        private void HandlePlayerLanded()
        {
        }

        /// <summary>
        /// Each decreased tick removes 1 oxygen. Once oxygen is at or below 0, each further tick
        /// also costs 1 health. Surfacing refills oxygen to 30 at once. For example, 30 ticks
        /// underwater from a full bar cost 1 health.
        /// </summary>
        private void HandleOxygenChanged(object sender, UnderwaterCameraView.OxygenEventArgs e)
        {
            if (e.IsDecreased)
            {
                PlayerSaveRepository.SubstractOxygen(PlayerModel.OxygenDecreaseValue);
                if (PlayerSaveRepository.GetOxygen() <= 0)
                    PlayerSaveRepository.SubstractHealthPoints(1);

                // Both bars are redrawn because a tick at zero oxygen also changes health.
                _view.UpdatePlayerOxygenbar();
                _view.UpdatePlayerBars();
            }
            else
            {
                PlayerSaveRepository.SetOxygen(PlayerModel.MaxOxygen);
                // Surfacing hides the oxygen bar without redrawing the other bars, because health
                // does not change on this branch.
                _view.IsOxygenbarShowing(false);
            }
        }

        /// <summary>
        /// The id and uniqueCode identify the exact broken instance. The tool is removed from the
        /// hand model, then the equipment slot, then the inventory, and any attack in progress is
        /// ended.
        /// </summary>
        private void HandleDurabilityEmpty(int id, string uniqueCode)
        {
            Debug.Log("HandleDurabilityEmpty");

            _view.UnequipImplement();
            EquipmentSaveRepository.Unequip(id, uniqueCode);
            InventorySaveRepository.RemoveItem(id, uniqueCode);
            _view.UpdateInventory();
            _view.AttackEnd();
            // DisableBuildMode clears IsShowingBuildMode, so the next call always hides the build
            // button.
            DisableBuildMode();
            _view.IsBuildButtonShowing(_model.IsShowingBuildMode);
        }

        private void HandlePlayerTakenDamage(object sender, PlayerModel.TakeDamageEventArgs e)
        {
            // This handler does not check for death itself. HandleHealthEmpty is the method
            // subscribed to PlayerSaveRepository.OnHealthEmpty.
            PlayerSaveRepository.SubstractHealthPoints(e.Damage);
            _view.UpdatePlayerBars();
            _view.ShowHitEffect();
            _view.PlaySound(SoundsManagerView.SoundType.GetHit);
        }

        private void HandleSelectedConstruction(object sender, SelectConstructionModel.SelectConstructionEventArgs e)
        {
            // A null SelectedId means the selection was cleared, so the building mode view is
            // hidden. Otherwise the view switches to the chosen construction id.
            if (e.SelectedId == null)
            {
                _view.HideBuildingMode();
            }
            else
            {
                _view.ShowBuildingMode(e.SelectedId.Value);
            }
        }

        private void HandleSetConstructionButtonPressed(object sender, SelectConstructionModel.SelectConstructionEventArgs e)
        {
            // SetConstruction returns null when nothing was placed, and in that case nothing is
            // saved, consumed or worn down.
            var constructionGO = _view.SetConstruction();

            if(constructionGO == null)
                return;

            // Only the construction id, the position and the Euler rotation of the placed object
            // are recorded, and the record goes into the current world's construction list.
            ConstructionInWorld construct = new ConstructionInWorld
            {
                ConstructionId = e.SelectedId.Value,
                Position = constructionGO.transform.position,
                Rotation = constructionGO.transform.rotation.eulerAngles
            };

            WorldSaveRepository.GetCurrentWorld().ConstructionsInWorldHolder.Constructions.Add(construct);

            // Only placed objects that carry a DeviceView are given their ConstructionInWorld
            // record.
            var device = constructionGO.GetComponent<DeviceView>();
            if (device != null)
            {
                device.ConstructionInWorld = construct;
            }

            // The placed construction is taken from the inventory by its id alone, with no unique
            // code.
            InventorySaveRepository.RemoveItem(e.SelectedId.Value);
            _view.UpdateSelectingConstructions();

            // The right-hand slot names the tool that pays the durability cost. In this class, the
            // build button is only shown while a hammer is equipped, by CheckEquipment and
            // HandleEquipped.
            var equippedEquipment = EquipmentSaveRepository.GetEquippedCell(EquipmentCell.EquipmentCellType.RightHand);
            var equippedImplement = (ImplementItem)_view.GetItem(equippedEquipment.ItemId);
            InventorySaveRepository.DecreaseDurability(equippedImplement, equippedEquipment.UniqueCode, ImplementItem.DefaultDurabilityDecreaseValue);

            _view.PlaySound(SoundsManagerView.SoundType.Build);
            _view.AttackUp();
            _view.UpdateInventory();
        }

        private void HandleBuildButtonPressed(object sender, EventArgs e)
        {
            // Turning build mode off also hides the building mode view set by
            // HandleSelectedConstruction. Turning it on only shows the build UI and waits for a
            // selection.
            _model.IsShowingBuildMode = !_model.IsShowingBuildMode;
            _view.IsShowingUIBuildMode(_model.IsShowingBuildMode);

            if(!_model.IsShowingBuildMode)
                _view.HideBuildingMode();
        }

        private void HandleEquipped(object sender, InventoryTooltipModel.EquipEventArgs e)
        {
            // Equip reads the new item back from the right-hand slot in the repository, so the
            // slot must already hold it when this event arrives. Every other state is treated as
            // unequip.
            switch (e.EquipState)
            {
                case InventoryTooltipModel.EquipState.Equip:
                    {
                        var implement = (ImplementItem)_view.GetItem(EquipmentSaveRepository.GetEquippedCell(EquipmentCell.EquipmentCellType.RightHand).ItemId);

                        // The current attack is ended and the old hand model removed before the
                        // new implement is equipped.
                        _view.AttackEnd();

                        _view.UnequipImplement();
                        _view.EquipImplement(implement.ItemObject.gameObject);

                        if (implement.ItemImplementType == ImplementItem.ImplementType.Hammer)
                            _view.IsBuildButtonShowing(true);
                        else
                            _view.IsBuildButtonShowing(false);
                    }
                    break;
                default:
                    {
                        // Build mode is closed when the hand is emptied, and the button is hidden
                        // because no hammer remains.
                        if (_model.IsShowingBuildMode)
                        {
                            DisableBuildMode();

                        }
                        _view.IsBuildButtonShowing(false);
                        _view.UnequipImplement();
                    }
                    break;
            }
        }

        /// <summary>
        /// Resets the flag and both parts of the build UI together so they stay in step. Callers
        /// that also want the button hidden call IsBuildButtonShowing themselves.
        /// </summary>
        private void DisableBuildMode()
        {
            _model.IsShowingBuildMode = false;
            _view.HideBuildingMode();
            _view.IsShowingUIBuildMode(false);
        }

        private void HandleGameOverPanelHidden(object sender, EventArgs e)
        {
            // Setting the state back to Survival means the next empty-health event is processed
            // again.
            _model.CurrentGameState = CoreGameModel.CoreGameState.Survival;
            _view.DropAllItems();
            _view.RespawnPlayer();
            // The respawned player restarts with 50 health and 50 hunger, whatever the maximums
            // are.
            PlayerSaveRepository.SetHealthPoints(50);
            PlayerSaveRepository.SetHungryPoints(50);
            _view.UpdatePlayerBars();
        }

        private void HandleHealthEmpty()
        {
            // Guards against repeated empty-health notifications while the game is over. Only
            // HandleGameOverPanelHidden sets the state back to Survival.
            if (_model.CurrentGameState == CoreGameModel.CoreGameState.GameOver)
                return;

            _view.UnequipImplement();
            EquipmentSaveRepository.Unequip(EquipmentCell.EquipmentCellType.RightHand);
            DisableBuildMode();
            _view.IsBuildButtonShowing(false);
            // The state becomes GameOver before the gold penalty is applied, so any later
            // notification returns at the guard above.
            _model.CurrentGameState = CoreGameModel.CoreGameState.GameOver;
            _view.SetPlayerState(PlayerModel.PlayerState.Dead);

            // Unity's integer Random.Range excludes the maximum, so the roll is 10 to 49.
            var dropedGold = UnityEngine.Random.Range(10, 50);
            // If the roll would leave zero gold or less, all remaining gold is taken. For example,
            // with 30 gold and a roll of 40, 30 - 40 = -10 is not above 0, so 30 is dropped and
            // gold ends at 0. With 100 gold and a roll of 25, 75 is left.
            dropedGold = PlayerSaveRepository.GetGold() - dropedGold > 0 ? dropedGold : PlayerSaveRepository.GetGold();

            PlayerSaveRepository.SubstractGold(dropedGold);
            _view.UpdateGold(PlayerSaveRepository.GetGold());
            // The panel shows the amount actually lost, not the raw roll.
            _view.ShowGameOver(dropedGold);
        }

        private void HandlePlayerUIUpdateRequested(object sender, EventArgs e)
        {
            _view.UpdatePlayerBars();
        }

        private void HandlePlayerHungry(object sender, EventArgs e)
        {
            // Each tick removes StarvationValue hunger points. At 0 or below, the player loses 1
            // health. At StarvationNormalValue or above, they regain StarvationFullnessValue
            // health. In between, health does not change.
            PlayerSaveRepository.SubstractHungryPoints(PlayerModel.StarvationValue);

            if (PlayerSaveRepository.GetHungryPoints() <= 0)
                PlayerSaveRepository.SubstractHealthPoints(1);
            else if (PlayerSaveRepository.GetHungryPoints() >= PlayerModel.StarvationNormalValue)
                PlayerSaveRepository.AddHealthPoints(PlayerModel.StarvationFullnessValue);

            _view.UpdatePlayerBars();
        }

        private void HandlePlayerPickedUp()
        {
            Debug.Log("HandlePlayerPickedUp()");
            // Finishes a pickup started in HandleItemTouched, using the args it stored in the
            // model. The branch is chosen by the stored tag, and a tag with no case does nothing.
            switch (_model.CurrentObjectInteractEventArgs.Tag)
            {
                // The item keeps its unique code and durability as it moves from the world into
                // the inventory, then its world object is destroyed.
                case ItemObjectView.Tag:
                    {
                        Debug.Log("case ItemObjectView.Tag:");
                        var item = _model.CurrentObjectInteractEventArgs.ObjectView.GetComponent<ItemObjectView>();
                        InventorySaveRepository.AddItem(_view.GetItem(item.ItemId), item.UniqueCode, item.Durability);
                        GameObject.Destroy(item.gameObject);
                        _view.UpdateInventory();
                        _view.PlaySound(SoundsManagerView.SoundType.Take);
                    }
                    break;
                case BushView.Tag:
                    {
                        var bush = _model.CurrentObjectInteractEventArgs.ObjectView.GetComponent<BushView>();
                        // Berries are added with an empty unique code and an empty durability,
                        // which are the values used for stackable items without wear.
                        InventorySaveRepository.AddItem(_view.GetItem(bush.BerriesId), string.Empty, InventoryCell.EmptyDurability);
                        // The bush stays in the world. Only its berries flag is cleared and its
                        // view refreshed.
                        bush.Bush.HasBerries = false;
                        bush.UpdateView();
                        _view.UpdateInventory();
                        _view.PlaySound(SoundsManagerView.SoundType.Take);
                    }
                    break;
                case CreatureView.Tag:
                    {
                        // Only fish arrive here, because the Fish branch is the only creature case
                        // in HandleItemTouched that stores pickup args. The fish is added through
                        // its ItemObjectView, exactly like a loose item.
                        var item = _model.CurrentObjectInteractEventArgs.ObjectView.GetComponent<ItemObjectView>();
                        InventorySaveRepository.AddItem(_view.GetItem(item.ItemId), item.UniqueCode, item.Durability);
                        GameObject.Destroy(item.gameObject);
                        _view.UpdateInventory();
                        _view.PlaySound(SoundsManagerView.SoundType.Take);
                    }
                    break;
                case DeviceView.Tag:
                    {
                        var device = _model.CurrentObjectInteractEventArgs.ObjectView.GetComponent<DeviceView>();
                        switch (device.Type)
                        {
                            // A small gold sack gives 3 to 9 gold, because the integer Range
                            // excludes 10, and is then destroyed. It is the only device type that
                            // HandleItemTouched sends here.
                            case DeviceModel.DeviceType.SmallGoldSack:
                                {
                                    PlayerSaveRepository.AddGold(UnityEngine.Random.Range(3, 10));
                                    GameObject.Destroy(device.gameObject);
                                }
                                break;
                        }

                        _view.UpdateGold(PlayerSaveRepository.GetGold());
                    }
                    break;
            }
        }

        private void HandleItemTouched(object sender, PlayerObjectsInteractor.ObjectInteractItemEventArgs e)
        {
            // Pickups only record the args and start the pick-up animation, and the inventory
            // changes later in HandlePlayerPickedUp. Tool actions run at once and return early if
            // the hand is empty, an attack is already playing, or the tool type does not match.
            switch (e.Tag)
            {
                case ItemObjectView.Tag:
                    {
                        // A full inventory still accepts the item if IsCanBeTaked allows it.
                        // Otherwise the inventory button pulses and nothing is picked up.
                        if (InventorySaveRepository.IsFull())
                        {
                            var itemObj = e.ObjectView.GetComponent<ItemObjectView>();
                            var item = _view.GetItem(itemObj.ItemId);

                            if (!InventorySaveRepository.IsCanBeTaked(item))
                            {
                                _view.PulseInventoryButton();
                                return;
                            }
                        }

                        // Stored for HandlePlayerPickedUp, which reads these args back when the
                        // view raises OnPlayerPickedUp.
                        _model.CurrentObjectInteractEventArgs = e;
                        _view.PlayPlayerPickUp();
                    }
                    break;
                case BushView.Tag:
                    {
                        var bush = e.ObjectView.GetComponent<BushView>();
                        var equippedEquipment = EquipmentSaveRepository.GetEquippedCell(EquipmentCell.EquipmentCellType.RightHand);

                        // A bush with berries is harvested by the touch. A bush without berries
                        // can be chopped with an axe instead.
                        if (bush.Bush.HasBerries)
                        {
                            // Same capacity rule as for loose items, checked against the item that
                            // GetItem returns for id 2.
                            if (InventorySaveRepository.IsFull() && !InventorySaveRepository.IsCanBeTaked(_view.GetItem(2)))
                            {
                                _view.PulseInventoryButton();
                                return;
                            }

                            _model.CurrentObjectInteractEventArgs = e;
                            _view.PlayPlayerPickUp();
                        }
                        else
                        {
                            // The slot is read again here. An empty hand or an attack still
                            // playing ends the touch with no effect.
                            equippedEquipment = EquipmentSaveRepository.GetEquippedCell(EquipmentCell.EquipmentCellType.RightHand);
                            if (equippedEquipment == null)
                                return;

                            if (_view.IsPlayerAttacking())
                                return;

                            var equippedItem = (ImplementItem)_view.GetItem(equippedEquipment.ItemId);
                            // Only an axe chops, and the axe's EfficiencyValue is passed to Chop.
                            if (equippedItem.ItemImplementType != ImplementItem.ImplementType.Axe)
                                return;

                            if (!bush.IsChopped)
                            {
                                bush.Chop(equippedItem.EfficiencyValue);
                                _view.AttackUp();
                                _view.PlaySound(SoundsManagerView.SoundType.Chop);
                                _view.PlayParticleEffect(ParticlesPoolView.EffectType.WoodenHit, e.Point);
                                _view.UpdateInventory(equippedItem.Id, equippedEquipment.UniqueCode);
                            }
                        }
                    }
                    break;
                case TreeView.Tag:
                    {
                        var equippedEquipment = EquipmentSaveRepository.GetEquippedCell(EquipmentCell.EquipmentCellType.RightHand);
                        if (equippedEquipment == null)
                            return;

                        if (_view.IsPlayerAttacking())
                            return;

                        var equippedImplement = (ImplementItem)_view.GetItem(equippedEquipment.ItemId);
                        if (equippedImplement.ItemImplementType != ImplementItem.ImplementType.Axe)
                            return;

                        var tree = e.ObjectView.GetComponent<TreeView>();
                        // An already chopped tree ignores further hits, so no effects play and no
                        // durability is spent on it.
                        if (!tree.IsChopped)
                        {
                            tree.Chop(equippedImplement.EfficiencyValue);
                            _view.AttackUp();
                            _view.PlaySound(SoundsManagerView.SoundType.Chop);
                            _view.PlayParticleEffect(ParticlesPoolView.EffectType.WoodenHit, e.Point);
                            // Each chop costs the axe the default durability step, and only that
                            // axe's inventory entry is redrawn.
                            InventorySaveRepository.DecreaseDurability(equippedImplement, equippedEquipment.UniqueCode, ImplementItem.DefaultDurabilityDecreaseValue);
                            _view.UpdateInventory(equippedImplement.Id, equippedEquipment.UniqueCode);
                        }
                    }
                    break;
                case ClodView.Tag:
                    {
                        var equippedEquipment = EquipmentSaveRepository.GetEquippedCell(EquipmentCell.EquipmentCellType.RightHand);
                        if (equippedEquipment == null)
                            return;

                        if (_view.IsPlayerAttacking())
                            return;

                        var equippedImplement = (ImplementItem)_view.GetItem(equippedEquipment.ItemId);
                        if (equippedImplement.ItemImplementType != ImplementItem.ImplementType.Pickaxe)
                            return;

                        var clod = e.ObjectView.GetComponent<ClodView>();

                        // Clods have no chopped check here, so every pickaxe hit calls Mine and
                        // costs durability.
                        clod.Mine(equippedImplement.EfficiencyValue);
                        _view.AttackUp();
                        _view.PlaySound(SoundsManagerView.SoundType.Chop);
                        _view.PlayParticleEffect(ParticlesPoolView.EffectType.StoneHit, e.Point);
                        InventorySaveRepository.DecreaseDurability(equippedImplement, equippedEquipment.UniqueCode, ImplementItem.DefaultDurabilityDecreaseValue);
                        _view.UpdateInventory(equippedImplement.Id, equippedEquipment.UniqueCode);
                    }
                    break;
                case DeviceView.Tag:
                    {
                        var device = e.ObjectView.GetComponent<DeviceView>();
                        // A gold sack goes through the two-stage pickup, crafting stations just
                        // switch the craft panel to their tab, and wells and vehicles act at once.
                        switch(device.Type)
                        {
                            case DeviceModel.DeviceType.SmallGoldSack:
                                {
                                    _model.CurrentObjectInteractEventArgs = e;
                                    _view.PlayPlayerPickUp();
                                }
                                break;
                            case DeviceModel.DeviceType.Campfire:
                                {
                                    _view.SetDeviceTab(CraftPanelModel.CraftTab.Campfire);
                                }
                                break;
                            case DeviceModel.DeviceType.Anvil:
                                {
                                    _view.SetDeviceTab(CraftPanelModel.CraftTab.Anvil);
                                }   
                                break;
                            case DeviceModel.DeviceType.Workshop:
                                {
                                    _view.SetDeviceTab(CraftPanelModel.CraftTab.Workshop);
                                }
                                break;
                            case DeviceModel.DeviceType.Smelter:
                                {
                                    _view.SetDeviceTab(CraftPanelModel.CraftTab.Smelter);
                                }
                                break;
                            case DeviceModel.DeviceType.Well:
                                {
                                    var well = e.ObjectView.GetComponent<WellView>();
                                    // A well with a water level of 0 or below ignores the touch,
                                    // with no animation or sound.
                                    if (well.Well.WaterLevel <= 0)
                                        return;

                                    _view.PlayPlayerDrink();
                                    _view.PlaySound(SoundsManagerView.SoundType.WaterSplash);
                                    _view.PlayParticleEffect(ParticlesPoolView.EffectType.WellDrink, e.Point);

                                    // Each drink removes 35 from the well and adds
                                    // Well.DrinkEffect to the hunger points, the same points that
                                    // HandlePlayerHungry drains.
                                    well.Well.Drink(35);
                                    PlayerSaveRepository.AddHungryPoints(Well.DrinkEffect);
                                    _view.UpdatePlayerBars();
                                }
                                break;
                            case DeviceModel.DeviceType.Vehicle:
                                {
                                    // The vehicle object is read as a HoverboardView. The joystick
                                    // is hidden while seated and restored by
                                    // HandleVehicleExitButtonPressed.
                                    var hoverboard = e.ObjectView.GetComponent<HoverboardView>();
                                    _view.ShowVehiclesPanel();
                                    _view.IsJoystickShowing(false);
                                    _view.SitInVehicle(hoverboard);
                                }
                                break;
                        }
                    }
                    break;
                case CreatureView.Tag:
                    {
                        var equippedEquipment = EquipmentSaveRepository.GetEquippedCell(EquipmentCell.EquipmentCellType.RightHand);
                        var creature = e.ObjectView.GetComponent<CreatureView>();
                        switch (creature.CreatureType)
                        {
                            case CreatureModel.CreatureType.Fish:
                                {
                                    // Fish are refused whenever the inventory is full, without the
                                    // IsCanBeTaked check or the button pulse used for items.
                                    if (InventorySaveRepository.IsFull())
                                        return;
                                    _model.CurrentObjectInteractEventArgs = e;
                                    _view.PlayPlayerPickUp();
                                }
                                break;
                            case CreatureModel.CreatureType.Zombie:
                            case CreatureModel.CreatureType.Skeleton:
                                {
                                    // Zombies and skeletons take hits from any equipped implement,
                                    // with its DamageValue and the player view passed to
                                    // TakeDamage. A dead creature takes no further hits and costs
                                    // no durability.
                                    if (equippedEquipment == null)
                                        return;

                                    if (_view.IsPlayerAttacking())
                                        return;

                                    var equippedImplement = (ImplementItem)_view.GetItem(equippedEquipment.ItemId);
                                    if (!creature.IsDead)
                                    {
                                        _view.AttackUp();
                                        _view.PlaySound(SoundsManagerView.SoundType.MakeHit);
                                        _view.PlayParticleEffect(ParticlesPoolView.EffectType.NecroHit, e.Point);
                                        creature.TakeDamage(equippedImplement.DamageValue, _view.GetPlayerView());
                                        InventorySaveRepository.DecreaseDurability(equippedImplement, equippedEquipment.UniqueCode, ImplementItem.DefaultDurabilityDecreaseValue);
                                        _view.UpdateInventory(equippedImplement.Id, equippedEquipment.UniqueCode);
                                    }
                                }
                                break;
                            case CreatureModel.CreatureType.Pig:
                            case CreatureModel.CreatureType.Duck:
                            case CreatureModel.CreatureType.Snake:
                                {
                                    if (equippedEquipment == null)
                                        return;

                                    if (_view.IsPlayerAttacking())
                                        return;

                                    var equippedImplement = (ImplementItem)_view.GetItem(equippedEquipment.ItemId);
                                    if (!creature.IsDead)
                                    {
                                        _view.AttackUp();
                                        _view.PlaySound(SoundsManagerView.SoundType.MakeHit);
                                        _view.PlayParticleEffect(ParticlesPoolView.EffectType.AnimalHit, e.Point);
                                        creature.TakeDamage(equippedImplement.DamageValue, _view.GetPlayerView());
                                        InventorySaveRepository.DecreaseDurability(equippedImplement, equippedEquipment.UniqueCode, ImplementItem.DefaultDurabilityDecreaseValue);
                                        _view.UpdateInventory(equippedImplement.Id, equippedEquipment.UniqueCode);
                                    }
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        private void HandleStartedWorldLoading()
        {
            Debug.Log("STARTED LOADING");
            // Settings and world data come straight from the SavingManager singleton. Terrain
            // heights are set before the alphamaps, and then time of day and each group of world
            // objects are loaded.
            _view.SetCameraDistance(SavingManager.Instance.SaveData.Settings.CameraDistance);
            _view.SetDetailsDistance(SavingManager.Instance.SaveData.Settings.DetailsDistance);
            _view.SetTerrainHeights(SavingManager.Instance.SaveData.CurrentWorld.Heights);
            _view.SetTerrainAlphamaps(SavingManager.Instance.SaveData.CurrentWorld.Alphamaps);
            _view.LoadTimeOfDay(WorldSaveRepository.GetCurrentWorld().CurrentTimeOfDay);
            _view.LoadForests(SavingManager.Instance.SaveData.CurrentWorld.Forests);
            _view.LoadDeposits(SavingManager.Instance.SaveData.CurrentWorld.Deposits);
            _view.LoadWells(SavingManager.Instance.SaveData.CurrentWorld.Wells);
            _view.LoadFishes(SavingManager.Instance.SaveData.CurrentWorld.Fishes);
            _view.LoadCamps(SavingManager.Instance.SaveData.CurrentWorld.Camps);
            _view.LoadItemsInWorld(SavingManager.Instance.SaveData.CurrentWorld.ItemsInWorldHolder);
            _view.LoadConstructionsInWorld(SavingManager.Instance.SaveData.CurrentWorld.ConstructionsInWorldHolder);
            _view.LoadCreaturesInWorld(SavingManager.Instance.SaveData.CurrentWorld.CreatureInWorldHolder);
        }
    }
}
