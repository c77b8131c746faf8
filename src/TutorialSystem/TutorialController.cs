/*
 * Connects tutorial UI and gameplay events to the task list in TutorialModel. Each handler checks
 * the incoming event against the current task's type. On a match it calls CompleteTask, which
 * clears the finished task's highlighting, advances the model and saves the new task id. The model
 * answers with OnNextTaskLoaded, which shows the next task, or with OnTutorialEnded, which
 * switches the tutorial off in the saves and hides the view. A saved position is resumed through
 * the view's OnTaskLoaded, which loads the task by id.
 */
using UnityEngine;
using Fennolix.CraftSystem;
using Fennolix.Environment.Player;
using Fennolix.InventorySystem;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.TutorialSystem
{
    public class TutorialController
    {
        private TutorialModel _model;
        private TutorialView _view;
        
        public TutorialController(TutorialView view, TutorialModel model)
        {
            _model = model;
            _view = view;

            _model.OnNextTaskLoaded += HandleNextTaskLoaded;
            _model.OnTutorialEnded += HandleTutorialEnded;
            _view.OnTaskLoaded += HandleTaskLoaded;
            _view.OnMovement += HandleMovement;
            _view.OnRotation += HandleRotation;
            _view.OnItemTouched += HandleItemTouched;
            _view.OnHealthHungryShowed += HandleHealthHungryShowed;
            _view.OnPlayerPickedUp += HandlePlayerPickedUp;
            _view.OnInventoryButtonPressed += HandleInventoryButtonPressed;
            _view.OnTooltipUsePressed += HandleTooltipUsePressed;
            _view.OnTooltipEquipPressed += HandleTooltipEquipPressed;
            _view.OnTooltipDropPressed += HandleTooltipDropPressed;
            _view.OnTabPressed += HandleTabPressed;
            _view.OnCraftTabPressed += HandleCraftTabPressed;
            _view.OnSlotPressed += HandleSlotPressed;
            _view.OnCraftPressed += HandleCraftPressed;
        }

        private void HandleTooltipEquipPressed(object sender, System.EventArgs e)
        {
            // Ignores events after the tutorial ends or while no task is loaded. The handlers
            // below use the same guard before reading CurrentTask.
            if (_model.IsCompleted || _model.CurrentTask == null)
            {
                return;
            }
            if (_model.CurrentTask.TaskType == TutorialModel.TaskType.PressEquipButton)
            {
                CompleteTask();
            }
        }

        private void HandleCraftPressed(object sender, System.EventArgs e)
        {
            if (_model.IsCompleted || _model.CurrentTask == null)
            {
                return;
            }
            if (_model.CurrentTask.TaskType == TutorialModel.TaskType.PressCraftButton)
            {
                CompleteTask();
            }
        }

        private void HandleCraftTabPressed(object sender, CraftPanelModel.CraftTabPressedEventArgs e)
        {
            if (_model.IsCompleted || _model.CurrentTask == null)
            {
                return;
            }
            // Only a press on the Implement tab counts, and only during OpenImplementsTab.
            if (_model.CurrentTask.TaskType == TutorialModel.TaskType.OpenImplementsTab && e.CraftTab == CraftPanelModel.CraftTab.Implement)
            {
                CompleteTask();
            }
        }

        private void HandleTabPressed(object sender, InventoryCraftTabsView.InventoryCraftEventArgs e)
        {
            if (_model.IsCompleted || _model.CurrentTask == null)
            {
                return;
            }
            // The two checks need different selected states, so one tab press completes at most
            // one of them.
            if (_model.CurrentTask.TaskType == TutorialModel.TaskType.OpenCraftTab &&
                e.SelectedState == InventoryCraftTabsView.State.Craft)
            {
                CompleteTask();
            }

            if (_model.CurrentTask.TaskType == TutorialModel.TaskType.OpenInventoryTab &&
                e.SelectedState == InventoryCraftTabsView.State.Inventory)
            {
                CompleteTask();
            }
        }

        private void HandleTooltipDropPressed(object sender, System.EventArgs e)
        {
            if (_model.IsCompleted || _model.CurrentTask == null)
            {
                return;
            }

            // Dropping an item only refreshes the goal counts; it never completes a task.
            _view.UpdateTaskConditionPanel(_model.CurrentTask);
        }

        private void HandleTaskLoaded(object sender, TutorialModel.TutorialTaskLoadEventArgs e)
        {
            // An id that is not in the list leaves CurrentTask null, and the guarded handlers then
            // ignore all events.
            _model.LoadTask(e.TaskId);
            _view.ShowTask(_model.CurrentTask);
        }

        private void HandleTooltipUsePressed(object sender, System.EventArgs e)
        {
            if (_model.IsCompleted || _model.CurrentTask == null)
            {
                return;
            }
            // The panel is refreshed before CompleteTask, while CurrentTask is still the task that
            // the use belongs to.
            _view.UpdateTaskConditionPanel(_model.CurrentTask);
            if (_model.CurrentTask.TaskType == TutorialModel.TaskType.PressUseButton)
            {
                CompleteTask();
            }
        }

        private void HandleSlotPressed(object sender, InventorySlotView.InventorySlotEventArgs e)
        {
            if (_model.IsCompleted || _model.CurrentTask == null)
            {
                return;
            }
            // Which slot was pressed is not checked, so any slot press completes one of these five
            // task types.
            if ((_model.CurrentTask.TaskType == TutorialModel.TaskType.PressCookieItemSlot
                 || _model.CurrentTask.TaskType == TutorialModel.TaskType.PressBerriesItemSlot
                 || _model.CurrentTask.TaskType == TutorialModel.TaskType.PressWoodenStick
                 || _model.CurrentTask.TaskType == TutorialModel.TaskType.PressAxeItemSlotFromInventory) 
                || _model.CurrentTask.TaskType == TutorialModel.TaskType.PressAxeItemSlot)
            {
                CompleteTask();
            }
        }

        private void HandleInventoryButtonPressed(bool isOpened)
        {
            if (_model.IsCompleted || _model.CurrentTask == null)
            {
                return;
            }
            // Opening the inventory hides a visible goal panel and records that in the model. The
            // next press that is not such an opening, for example closing, shows the panel again
            // and clears the flag.
            if (isOpened && _view.IsTaskConditionsPanelShowing())
            {
                _model.IsTaskConditionsPanelShowing = true;
                _view.SetTaskConditionsPanelShowing(false);
            }
            else if (_model.IsTaskConditionsPanelShowing)
            {
                _view.SetTaskConditionsPanelShowing(_model.IsTaskConditionsPanelShowing);
                _model.IsTaskConditionsPanelShowing = false;
            }
            // Both inventory tasks complete on any press, whether it opened or closed the
            // inventory.
            if (_model.CurrentTask.TaskType == TutorialModel.TaskType.OpenInventory)
            {
                CompleteTask();
            }
            else if (_model.CurrentTask.TaskType == TutorialModel.TaskType.CloseInventory)
            {
                CompleteTask();
            }
        }

        private void HandlePlayerPickedUp()
        {
            if (_model.IsCompleted || _model.CurrentTask == null)
            {
                return;
            }
            _view.UpdateTaskConditionPanel(_model.CurrentTask);
            // TouchCookie needs the touch on item 44 (see HandleItemTouched) before a pickup completes
            // it.
            if (_model.CurrentTask.TaskType == TutorialModel.TaskType.TouchCookie && _model.IsAdditionalActionCompleted)
            {
                CompleteTask();
            }

            // The counts come from the saved inventory, so every item held counts, not only this
            // pickup. Each of the two item ids needs at least 2.
            if (_model.CurrentTask.TaskType == TutorialModel.TaskType.CollectFungusAndBerries &&
                InventorySaveRepository.GetCountOfItem(1) >= 2 &&
                InventorySaveRepository.GetCountOfItem(2) >= 2)
            {
                CompleteTask();
            }

            if (_model.CurrentTask.TaskType == TutorialModel.TaskType.CollectStoneAndWoodenLog &&
                InventorySaveRepository.GetCountOfItem(3) >= 2 &&
                InventorySaveRepository.GetCountOfItem(0) >= 2)
            {
                CompleteTask();
            }
        }

        private void HandleHealthHungryShowed()
        {
            // There is no IsCompleted check here, but NextTask sets CurrentTask to null when the
            // tutorial ends, so the null test covers that case.
            if (_model.CurrentTask != null && _model.CurrentTask.TaskType == TutorialModel.TaskType.HealthHungryInfo)
            {
                CompleteTask();
            }
        }

        private void HandleItemTouched(object sender, PlayerObjectsInteractor.ObjectInteractItemEventArgs e)
        {
            if (_model.IsCompleted)
            {
                return;
            }
            if (_model.CurrentTask == null || _model.CurrentTask.TaskType != TutorialModel.TaskType.TouchCookie)
            {
                return;
            }

            // Only the flag is set here. HandlePlayerPickedUp completes the task, and LoadTask and
            // NextTask clear the flag again.
            if (e.ObjectView.GetComponent<ItemObjectView>() != null && e.ObjectView.GetComponent<ItemObjectView>().ItemId == 44)
            {
                _model.IsAdditionalActionCompleted = true;
            }
        }

        private void HandleNextTaskLoaded()
        {
            // This is raised from inside NextTask, after CurrentTask has moved to the next task.
            Debug.Log("Loaded: " + _model.CurrentTask.TaskType);
            _view.ShowTask(_model.CurrentTask);
        }

        private void HandleRotation()
        {
            // The same per-frame situation as in HandleMovement applies: only a Rotation task is
            // completed.
            if (_model.CurrentTask == null || _model.CurrentTask.TaskType != TutorialModel.TaskType.Rotation)
            {
                return;
            }
            CompleteTask();
        }

        private void HandleTutorialEnded()
        {
            // This is raised by NextTask after the last task, with CurrentTask already null and
            // IsCompleted set.
            QuestsSaveRepository.DisableTutorial();
            _view.gameObject.SetActive(false);
        }

        private void HandleMovement()
        {
            // The view raises movement every frame once the player has moved far enough. This type
            // check is what stops later frames from completing the tasks that follow.
            if (_model.CurrentTask == null || _model.CurrentTask.TaskType != TutorialModel.TaskType.Movement)
            {
                return;
            }
            CompleteTask();
        }

        private void CompleteTask()
        {
            // Highlighting is removed while CurrentTask is still the finished task, because
            // NextTask replaces it.
            _view.RemoveHighlighing(_model.CurrentTask);
            _model.NextTask();
            // NextTask raises its event synchronously, so the next task is already shown before
            // its id is saved. After the last task CurrentTask is null and nothing is saved.
            if (_model.CurrentTask != null)
            {
                QuestsSaveRepository.SetTutorialTaskId(_model.CurrentTask.TaskId);
            }
        }
    }
}
