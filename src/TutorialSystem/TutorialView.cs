/*
 * Runs a scripted, step-by-step tutorial on top of the game's existing HUD, inventory and craft
 * views. Init copies events from those views onto this class's own events, sets the starting
 * visual state and builds a TutorialController over this view and a TutorialModel made from the
 * serialized task list. For each task, ShowTask highlights one element by moving it under
 * _highlightContainer, saving where it came from in _currentParent and _currentSiblingIndex. It
 * also shows the tooltip text and plays a finger or arrow hint, mostly after short LeanTween
 * delays. RemoveHighlighing later puts that element back, and ResetTutorial undoes the same lift
 * generically. Because only one parent/index pair is stored, at most one element can be lifted at
 * a time, and every ShowTask lift must be undone before the next lift.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Fennolix.CoreUI;
using Fennolix.Core;
using Fennolix.Environment.Player;
using Fennolix.InventorySystem;
using Fennolix.CraftSystem;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.TutorialSystem
{
    /// <summary>
    /// MonoBehaviour that turns tutorial tasks into UI changes and relays the player's input back
    /// out through its events. Nothing here runs until Init is called.
    /// </summary>
    public class TutorialView : MonoBehaviour
    {
        /// <summary>
        /// Most of these events copy the same-named events of the referenced views, passing the
        /// original sender and arguments through unchanged. That lets one object listen to every
        /// input the tutorial reacts to by subscribing only to this view.
        /// </summary>
        public event EventHandler<PlayerObjectsInteractor.ObjectInteractItemEventArgs> OnItemTouched;
        public event EventHandler<InventorySlotView.InventorySlotEventArgs> OnSlotPressed;
        /// <summary>
        /// Raised only by LoadTask, carrying the requested task id.
        /// </summary>
        public event EventHandler<TutorialModel.TutorialTaskLoadEventArgs> OnTaskLoaded;
        public event Action OnPlayerPickedUp;
        public event Action OnRotation;
        public event Action OnMovement;
        /// <summary>
        /// Raised by this class itself, not relayed, once the timed health/hungry highlight
        /// sequence in ShowTask has finished.
        /// </summary>
        public event Action OnHealthHungryShowed;
        public event Action<bool> OnInventoryButtonPressed;
        public event EventHandler OnTooltipUsePressed;
        public event EventHandler OnTooltipDropPressed;
        public event EventHandler OnTooltipEquipPressed;
        public event EventHandler<InventoryCraftTabsView.InventoryCraftEventArgs> OnTabPressed;
        public event EventHandler<CraftPanelModel.CraftTabPressedEventArgs> OnCraftTabPressed;
        public event EventHandler OnCraftPressed;

        /// <summary>
        /// Handed to the TutorialModel constructor in Init. The order and contents of the list are
        /// whatever the inspector holds.
        /// </summary>
        [SerializeField]
        private List<TutorialModel.TutorialTask> _tasks;
        /// <summary>
        /// Parent that lifted elements are moved into while highlighted. ResetTutorial assumes the
        /// lifted element is its last child.
        /// </summary>
        [Header("Basic")]
        [SerializeField]
        private Transform _highlightContainer;
        [SerializeField]
        private PlayerView _playerView;
        [SerializeField]
        private GameObject _playerGameObject;
        [SerializeField]
        private GameObject _camera;
        [SerializeField]
        private MouseLook _mouseLook;
        /// <summary>
        /// Turned on by Init and by the steps that highlight a single control. Turned off for the
        /// cookie step and when a collect step hands control back to the player.
        /// </summary>
        [SerializeField]
        private GameObject _darkEffectBackground;
        /// <summary>
        /// Only the HealthHungryInfo step shows it; it is hidden again when that step's highlight
        /// is removed.
        /// </summary>
        [SerializeField]
        private RectTransform _arrow;
        [SerializeField]
        private GoalPanelView _goalPanelView;
        [SerializeField]
        private TaskConditionsPanelView _taskConditionsPanelView;

        [Header("Views references")]
        [SerializeField]
        private CoreGameView _coreGameView;
        [SerializeField]
        private PlayerWorldUIView _playerWorldUIView;
        [SerializeField]
        private InventoryPanelView _inventoryPanelView;
        [SerializeField]
        private CraftPanelView _craftPanelView;

        [Header("Tooltip")]
        [SerializeField]
        private TutorialTooltipView _tooltip;

        [Header("Touch finger")]
        [SerializeField]
        private Animator _touchFingerAnimator;
        [SerializeField]
        private RectTransform _touchFinger;
        /// <summary>
        /// Scene anchors whose world positions are copied onto the touch finger for the movement
        /// and look steps.
        /// </summary>
        [SerializeField]
        private RectTransform _movementFingerPoint;
        [SerializeField]
        private RectTransform _lookFingerPoint;

        [Header("Movement and look")]
        [SerializeField]
        private PlayerMovementLookTutorialView _playerMovementLookTutorialView;
        [SerializeField]
        private Transform _movementJoystick;
        [SerializeField]
        private Transform _cameraArea;

        /// <summary>
        /// Template object cloned in front of the camera during the TouchCookie step. The field
        /// itself is never placed in the scene here.
        /// </summary>
        [Header("Touch interact")]
        [SerializeField]
        private GameObject _cookie;

        [Header("Health and huntry info")]
        [SerializeField]
        private RectTransform _health;
        [SerializeField]
        private RectTransform _hungry;

        [Header("Inventory")]
        [SerializeField]
        private Button _inventoryButton;
        [SerializeField]
        private RectTransform _useButton;
        [SerializeField]
        private RectTransform _equipButton;
        [SerializeField]
        private RectTransform _inventoryTab;

        [Header("Craft")]
        [SerializeField]
        private RectTransform _craftTab;
        [SerializeField]
        private RectTransform _implementsTab;
        [SerializeField]
        private RectTransform _craftButton;

        /// <summary>
        /// Parent the currently lifted element came from. Non-null means something is lifted; each
        /// restore sets it back to null.
        /// </summary>
        private Transform _currentParent;
        /// <summary>
        /// Child index the lifted element had under _currentParent, reapplied on restore so the
        /// original ordering comes back.
        /// </summary>
        private int _currentSiblingIndex;

        /// <summary>
        /// Must be called once before any other method. Each call adds another full set of
        /// forwarding handlers, so calling it twice would raise every event twice.
        /// </summary>
        public void Init()
        {
            // These two invoke OnMovement and OnRotation without a null check, unlike the
            // forwarders below, so they expect a subscriber to exist by the time the player moves
            // or rotates.
            _playerMovementLookTutorialView.OnMovement += () => { OnMovement(); };
            _playerMovementLookTutorialView.OnRotation += () => { OnRotation(); };

            _coreGameView.OnItemTouched += (sender, e) =>
            {
                OnItemTouched?.Invoke(sender, e);
            };

            _coreGameView.OnPlayerPickedUp += () =>
            {
                OnPlayerPickedUp?.Invoke();
            };

            _playerWorldUIView.OnInventoryButtonPressed += (bool b) =>
            {
                OnInventoryButtonPressed?.Invoke(b);
            };

            _playerWorldUIView.OnTabPressed += (sender, e) =>
            {
                OnTabPressed?.Invoke(sender, e);
            };

            _inventoryPanelView.OnSlotPressed += (sender, e) =>
            {
                OnSlotPressed?.Invoke(sender, e);
            };

            _inventoryPanelView.OnTooltopUsePressed += (sender, e) =>
            {
                OnTooltipUsePressed?.Invoke(sender, e);
            };

            _inventoryPanelView.OnTooltipEquipPressed += (sender, e) =>
            {
                OnTooltipEquipPressed?.Invoke(sender, e);
            };

            _inventoryPanelView.OnTooltipDropPressed += (sender, e) =>
            {
                OnTooltipDropPressed?.Invoke(sender, e);
            };

            _craftPanelView.OnCraftTabPressed += (sender, e) =>
            {
                OnCraftTabPressed?.Invoke(sender, e);
            };

            _craftPanelView.OnCraftPressed += (sender, e) =>
            {
                OnCraftPressed?.Invoke(sender, e);
            };

            // The craft panel's own event arguments are dropped. Listeners to OnSlotPressed
            // receive a freshly constructed InventorySlotEventArgs with its default contents, not
            // data about the pressed craft slot.
            _craftPanelView.OnSlotPressed += (sender, e) =>
            {
                OnSlotPressed?.Invoke(sender, new InventorySlotView.InventorySlotEventArgs());
            };

            // Starting visual state: the finger and arrow are hidden and the screen is darkened
            // before any task is shown.
            _tooltip.Init();
            _touchFinger.gameObject.SetActive(false);
            _arrow.gameObject.SetActive(false);
            _darkEffectBackground.SetActive(true);

            // The controller is built last, after every forwarder above is attached. The reference
            // is not kept here, so this view only reaches it through the events it raises.
            new TutorialController(this, new TutorialModel(_tasks));
        }

        /// <summary>
        /// The goal and conditions panels are hidden and a lifted element (the last one moved into
        /// _highlightContainer) is put back. The finger and the arrow are left as they are.
        /// </summary>
        public void ResetTutorial()
        {
            HideGoalPanel();
            SetTaskConditionsPanelShowing(false);
            if (_currentParent != null)
            {
                // Assigning Transform.parent appends the child at the end, so the most recently
                // lifted element is the container's last child. That is the element taken here.
                var lifted = _highlightContainer.GetChild(_highlightContainer.childCount - 1);
                lifted.parent = _currentParent;
                lifted.SetSiblingIndex(_currentSiblingIndex);
                _currentParent = null;
            }
        }

        /// <summary>
        /// Activates this object before raising OnTaskLoaded, so handlers that call back into
        /// ShowTask find the tutorial UI already active.
        /// </summary>
        public void LoadTask(int taskId)
        {
            gameObject.SetActive(true);
            OnTaskLoaded?.Invoke(this, new TutorialModel.TutorialTaskLoadEventArgs { TaskId = taskId });
        }

        /// <summary>
        /// Both ids are looked up through the inventory panel, and only their sprites are passed to
        /// the goal panel. The collect steps call this with (1, 2) and (3, 0).
        /// </summary>
        public void ShowGoalPanel(int firstItemId, int secondItemId)
        {
            _goalPanelView.Show(_inventoryPanelView.GetItem(firstItemId).Sprite, _inventoryPanelView.GetItem(secondItemId).Sprite);
        }

        public void HideGoalPanel()
        {
            _goalPanelView.Hide();
        }

        /// <summary>
        /// Undoes the lift that ShowTask made for the same task type. Each case must touch the same
        /// element ShowTask moved, because the saved parent and index belong to that element only.
        /// The restore only works if ShowTask's delayed lift has already run; otherwise
        /// _currentParent is still null or stale.
        /// </summary>
        public void RemoveHighlighing(TutorialModel.TutorialTask task)
        {
            // Set to true before any task-specific cleanup. Every ShowTask case sets it again, so
            // it only stays true between a task's removal and the next task's display.
            _playerView.IsHungryMode = true;

            switch (task.TaskType)
            {
                case TutorialModel.TaskType.Movement:
                    // Movement and Rotation lift their element synchronously in ShowTask, so their
                    // saved parent is always set by the time this runs.
                    _movementJoystick.parent = _currentParent;
                    _movementJoystick.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                case TutorialModel.TaskType.Rotation:
                    // The camera area's CameraMoveRotator gets OnEndDrag with null event data
                    // before the area is moved back under its old parent.
                    _cameraArea.GetComponent<CameraMoveRotator>().OnEndDrag(null);
                    _cameraArea.parent = _currentParent;
                    _cameraArea.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                case TutorialModel.TaskType.TouchCookie:
                    // TouchCookie lifts nothing in ShowTask, so this case restores no parent. It
                    // hides the finger and re-enables the inventory button that ShowTask disabled.
                    _touchFinger.gameObject.SetActive(false);
                    _inventoryButton.interactable = true;
                    break;
                case TutorialModel.TaskType.HealthHungryInfo:
                    // By this point the timed sequence has already put _health back itself; only
                    // _hungry is still lifted, together with the visible arrow.
                    _arrow.gameObject.SetActive(false);
                    _hungry.parent = _currentParent;
                    _hungry.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                case TutorialModel.TaskType.OpenInventory:
                    _inventoryButton.transform.parent = _currentParent;
                    _inventoryButton.transform.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                case TutorialModel.TaskType.PressCookieItemSlot:
                    // The slot index must match the one ShowTask passes to GetSlot for this task
                    // (44). Otherwise a different slot would be moved into the saved parent and
                    // the lifted slot would stay in the container.
                    var inventorySlotView = _inventoryPanelView.GetSlot(44);
                    inventorySlotView.transform.parent = _currentParent;
                    inventorySlotView.transform.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                case TutorialModel.TaskType.PressUseButton:
                    _useButton.parent = _currentParent;
                    _useButton.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                case TutorialModel.TaskType.PressEquipButton:
                    _equipButton.parent = _currentParent;
                    _equipButton.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                case TutorialModel.TaskType.CloseInventory:
                    // The finger is hidden here and in the TouchCookie case. The other cases leave
                    // it visible for the next step to reposition.
                    _touchFinger.gameObject.SetActive(false);
                    _inventoryButton.transform.parent = _currentParent;
                    _inventoryButton.transform.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                case TutorialModel.TaskType.PressBerriesItemSlot:
                    inventorySlotView = _inventoryPanelView.GetSlot(2);
                    inventorySlotView.transform.parent = _currentParent;
                    inventorySlotView.transform.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                case TutorialModel.TaskType.OpenCraftTab:
                    _craftTab.transform.parent = _currentParent;
                    _craftTab.transform.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                case TutorialModel.TaskType.OpenInventoryTab:
                    _inventoryTab.transform.parent = _currentParent;
                    _inventoryTab.transform.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                case TutorialModel.TaskType.PressWoodenStick:
                    var craftSlotView = _craftPanelView.GetSlot(4);
                    craftSlotView.transform.parent = _currentParent;
                    craftSlotView.transform.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                case TutorialModel.TaskType.PressCraftButton:
                    _craftButton.transform.parent = _currentParent;
                    _craftButton.transform.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                case TutorialModel.TaskType.OpenImplementsTab:
                    _implementsTab.transform.parent = _currentParent;
                    _implementsTab.transform.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                case TutorialModel.TaskType.PressAxeItemSlot:
                    craftSlotView = _craftPanelView.GetSlot(5);
                    craftSlotView.transform.parent = _currentParent;
                    craftSlotView.transform.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                case TutorialModel.TaskType.PressAxeItemSlotFromInventory:
                    inventorySlotView = _inventoryPanelView.GetSlot(5);
                    inventorySlotView.transform.parent = _currentParent;
                    inventorySlotView.transform.SetSiblingIndex(_currentSiblingIndex);
                    _currentParent = null;
                    break;
                // The collect steps and any unlisted types reach here. They lift nothing, so there
                // is nothing to put back.
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets up one task's presentation. Most cases set the tooltip text at once and do the lift
        /// and finger placement 0.3 seconds later through LeanTween. Every case reads
        /// task.Description[0], so each task needs at least one description entry.
        /// </summary>
        public void ShowTask(TutorialModel.TutorialTask task)
        {
            switch (task.TaskType)
            {
                case TutorialModel.TaskType.Movement:
                    _playerView.IsHungryMode = false;
                    // Lift pattern used by most cases: save the current parent and sibling index,
                    // then reparent into the highlight container. Assigning parent keeps the world
                    // position, so the control stays where it was on screen while moving above
                    // other content.
                    _currentParent = _movementJoystick.parent;
                    _currentSiblingIndex = _movementJoystick.GetSiblingIndex();
                    _movementJoystick.parent = _highlightContainer;
                    _tooltip.Show(task.Description[0]);
                    // The finger appears 0.3 seconds after the joystick is lifted and the tooltip
                    // is shown, at the movement anchor's position.
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        _touchFinger.gameObject.SetActive(true);
                        _touchFinger.position = _movementFingerPoint.position;
                        _touchFingerAnimator.Play("touch_finger_move");
                    });
                    break;
                case TutorialModel.TaskType.Rotation:
                    _playerView.IsHungryMode = false;
                    _currentParent = _cameraArea.parent;
                    _currentSiblingIndex = _cameraArea.GetSiblingIndex();
                    _cameraArea.parent = _highlightContainer;
                    _tooltip.Show(task.Description[0]);
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        _touchFinger.gameObject.SetActive(true);
                        _touchFinger.position = _lookFingerPoint.position;
                        _touchFingerAnimator.Play("touch_finger_move");
                    });
                    break;
                case TutorialModel.TaskType.TouchCookie:
                    _playerView.IsHungryMode = false;
                    // The inventory button is disabled for the duration of this step; the matching
                    // RemoveHighlighing case re-enables it.
                    _inventoryButton.interactable = false;
                    _darkEffectBackground.SetActive(false);
                    _mouseLook.enabled = false;
                    // Mouse look is switched off while the player object rotates to identity over
                    // 0.5 seconds. The completion callback copies the finished rotation into the
                    // camera rotator before re-enabling mouse look, so the rotator starts from the
                    // new facing.
                    LeanTween.rotate(_playerGameObject, Vector3.zero, .5f).setOnComplete(() =>
                    {
                        _tooltip.Show(task.Description[0]);
                        _cameraArea.GetComponent<CameraMoveRotator>().Rotation = _playerGameObject.transform.rotation;
                        _mouseLook.enabled = true;

                        // The cookie spawns 2 units along the camera's forward axis from the
                        // player, then takes the camera's height. For example, with the player at
                        // the origin, forward (0, -0.5, 0.866) and camera height 1.6, the cookie
                        // lands at (0, 1.6, 1.732). A tilted camera therefore puts it less than 2
                        // units away horizontally.
                        var pos = _playerGameObject.transform.position + _camera.transform.forward * 2f;
                        pos = new Vector3(pos.x, _camera.transform.position.y, pos.z);

                        var cookie = Instantiate(_cookie, pos, _cookie.transform.rotation);
                        // Made kinematic so physics does not move the spawned cookie from where it
                        // was placed.
                        cookie.GetComponent<Rigidbody>().isKinematic = true;

                        // Nothing in this case activates the finger, so it is shown only if an
                        // earlier step left it active. It sits at its parent's origin.
                        _touchFinger.localPosition = Vector3.zero;
                        _touchFingerAnimator.Play("touch_finger_press");
                    });
                    break;
                // Timeline: the tooltip appears at 0 s, _health is lifted with the arrow on it at
                // 0.3 s, and _health is restored with Description[1] shown at 3.3 s. _hungry is
                // lifted with the arrow moved onto it at 3.6 s, and OnHealthHungryShowed fires at
                // 6.6 s. This task therefore needs at least two description entries.
                case TutorialModel.TaskType.HealthHungryInfo:
                    _playerView.IsHungryMode = false;
                    _darkEffectBackground.SetActive(true);
                    _tooltip.Show(task.Description[0]);
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        _currentParent = _health.parent;
                        _currentSiblingIndex = _health.GetSiblingIndex();
                        _health.parent = _highlightContainer;
                        _arrow.position = _health.position;
                        _arrow.gameObject.SetActive(true);

                        // _health is restored inside the sequence rather than in
                        // RemoveHighlighing. This frees the single saved parent/index pair before
                        // _hungry is lifted.
                        LeanTween.delayedCall(3f, () =>
                        {
                            _health.parent = _currentParent;
                            _health.SetSiblingIndex(_currentSiblingIndex);
                            _currentParent = null;
                            _tooltip.Show(task.Description[1]);

                            LeanTween.delayedCall(0.3f, () =>
                            {
                                _currentParent = _hungry.parent;
                                _currentSiblingIndex = _hungry.GetSiblingIndex();
                                _hungry.parent = _highlightContainer;
                                _arrow.position = _hungry.position;

                                // _hungry and the arrow stay in place after the event fires; the
                                // HealthHungryInfo case of RemoveHighlighing clears them.
                                LeanTween.delayedCall(3f, () =>
                                {
                                    OnHealthHungryShowed?.Invoke();
                                });
                            });
                        });
                    });
                    break;
                case TutorialModel.TaskType.OpenInventory:
                    _playerView.IsHungryMode = false;
                    _darkEffectBackground.SetActive(true);
                    // Hidden here because the earlier collect steps leave the conditions panel
                    // showing.
                    _taskConditionsPanelView.Hide();

                    _tooltip.Show(task.Description[0]);
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        // OpenInventory is the step that makes the finger visible again, since the
                        // cookie step hid it on removal.
                        _currentParent = _inventoryButton.transform.parent;
                        _currentSiblingIndex = _inventoryButton.transform.GetSiblingIndex();
                        _inventoryButton.transform.parent = _highlightContainer;
                        _touchFinger.gameObject.SetActive(true);
                        _touchFinger.position = _inventoryButton.transform.position;
                        _touchFingerAnimator.Play("touch_finger_press");
                    });
                    break;
                case TutorialModel.TaskType.PressCookieItemSlot:
                    _playerView.IsHungryMode = false;
                    _tooltip.Show(task.Description[0]);
                    // The following slot and button steps only move the finger and replay its
                    // animation. They rely on it still being active from the step before.
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        var view = _inventoryPanelView.GetSlot(44);
                        _currentParent = view.transform.parent;
                        _currentSiblingIndex = view.transform.GetSiblingIndex();
                        view.transform.parent = _highlightContainer;
                        _touchFinger.position = view.transform.position;
                        _touchFingerAnimator.Play("touch_finger_press");
                    });
                    break;
                case TutorialModel.TaskType.PressUseButton:
                    _playerView.IsHungryMode = false;
                    _tooltip.Show(task.Description[0]);
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        _currentParent = _useButton.parent;
                        _currentSiblingIndex = _useButton.GetSiblingIndex();
                        _useButton.parent = _highlightContainer;
                        _touchFinger.position = _useButton.position;
                        _touchFingerAnimator.Play("touch_finger_press");
                    });
                    break;
                case TutorialModel.TaskType.PressEquipButton:
                    _playerView.IsHungryMode = false;
                    _tooltip.Show(task.Description[0]);
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        _currentParent = _equipButton.parent;
                        _currentSiblingIndex = _equipButton.GetSiblingIndex();
                        _equipButton.parent = _highlightContainer;
                        _touchFinger.position = _equipButton.position;
                        _touchFingerAnimator.Play("touch_finger_press");
                    });
                    break;
                case TutorialModel.TaskType.CloseInventory:
                    _playerView.IsHungryMode = false;
                    _tooltip.Show(task.Description[0]);
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        _currentParent = _inventoryButton.transform.parent;
                        _currentSiblingIndex = _inventoryButton.transform.GetSiblingIndex();
                        _inventoryButton.transform.parent = _highlightContainer;
                        _touchFinger.position = _inventoryButton.transform.position;
                        _touchFingerAnimator.Play("touch_finger_press");
                    });
                    break;
                case TutorialModel.TaskType.CollectFungusAndBerries:
                    // The collect steps give control back to the player: the tooltip is shown
                    // through ShowAndHide, nothing is lifted, and the screen is undarkened once
                    // the goal panel has been shown for 3 seconds.
                    _playerView.IsHungryMode = true;
                    _tooltip.ShowAndHide(task.Description[0]);

                    LeanTween.delayedCall(0.3f, () =>
                    {
                        // The same item ids are used for the matching case in
                        // UpdateTaskConditionPanel, so the goal icons and condition rows describe
                        // the same items.
                        ShowGoalPanel(1, 2);
                        LeanTween.delayedCall(3f, () =>
                        {
                            HideGoalPanel();
                            // After the goal panel closes, the conditions panel is filled with
                            // current inventory counts and shown. It stays up until a later step
                            // hides it.
                            _darkEffectBackground.SetActive(false);
                            UpdateTaskConditionPanel(task);
                            _taskConditionsPanelView.Show();

                        });
                    });
                    break;
                case TutorialModel.TaskType.PressBerriesItemSlot:
                    _playerView.IsHungryMode = false;
                    _tooltip.Show(task.Description[0]);
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        var view = _inventoryPanelView.GetSlot(2);
                        _currentParent = view.transform.parent;
                        _currentSiblingIndex = view.transform.GetSiblingIndex();
                        view.transform.parent = _highlightContainer;
                        _touchFinger.position = view.transform.position;
                        _touchFingerAnimator.Play("touch_finger_press");
                    });
                    break;
                case TutorialModel.TaskType.CollectStoneAndWoodenLog:
                    _playerView.IsHungryMode = true;
                    _tooltip.ShowAndHide(task.Description[0]);

                    LeanTween.delayedCall(0.3f, () =>
                    {
                        ShowGoalPanel(3,0);
                        LeanTween.delayedCall(3f, () =>
                        {
                            HideGoalPanel();
                            _darkEffectBackground.SetActive(false);
                            UpdateTaskConditionPanel(task);
                            _taskConditionsPanelView.Show();
                        });
                    });
                    break;
                case TutorialModel.TaskType.OpenCraftTab:
                    _playerView.IsHungryMode = false;
                    _darkEffectBackground.SetActive(true);
                    _taskConditionsPanelView.Hide();

                    _tooltip.Show(task.Description[0]);
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        _currentParent = _craftTab.transform.parent;
                        _currentSiblingIndex = _craftTab.transform.GetSiblingIndex();
                        _craftTab.transform.parent = _highlightContainer;
                        _touchFinger.gameObject.SetActive(true);
                        _touchFinger.position = _craftTab.transform.position;
                        _touchFingerAnimator.Play("touch_finger_press");
                    });
                    break;
                case TutorialModel.TaskType.OpenInventoryTab:
                    _playerView.IsHungryMode = false;
                    _darkEffectBackground.SetActive(true);
                    _taskConditionsPanelView.Hide();

                    _tooltip.Show(task.Description[0]);
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        _currentParent = _inventoryTab.transform.parent;
                        _currentSiblingIndex = _inventoryTab.transform.GetSiblingIndex();
                        _inventoryTab.transform.parent = _highlightContainer;
                        _touchFinger.gameObject.SetActive(true);
                        _touchFinger.position = _inventoryTab.transform.position;
                        _touchFingerAnimator.Play("touch_finger_press");
                    });
                    break;
                case TutorialModel.TaskType.PressWoodenStick:
                    _playerView.IsHungryMode = false;
                    _tooltip.Show(task.Description[0]);
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        var view = _craftPanelView.GetSlot(4);
                        _currentParent = view.transform.parent;
                        _currentSiblingIndex = view.transform.GetSiblingIndex();
                        view.transform.parent = _highlightContainer;
                        _touchFinger.position = view.transform.position;
                        _touchFingerAnimator.Play("touch_finger_press");
                    });
                    break;
                case TutorialModel.TaskType.PressCraftButton:
                    _playerView.IsHungryMode = false;
                    _darkEffectBackground.SetActive(true);
                    _taskConditionsPanelView.Hide();
                    // Unlike the other highlight steps, this one uses ShowAndHide for its tooltip.
                    _tooltip.ShowAndHide(task.Description[0]);
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        _currentParent = _craftButton.transform.parent;
                        _currentSiblingIndex = _craftButton.transform.GetSiblingIndex();
                        _craftButton.transform.parent = _highlightContainer;
                        _touchFinger.gameObject.SetActive(true);
                        _touchFinger.position = _craftButton.transform.position;
                        _touchFingerAnimator.Play("touch_finger_press");
                    });
                    break;
                case TutorialModel.TaskType.PressAxeItemSlot:
                    _playerView.IsHungryMode = false;
                    _tooltip.Show(task.Description[0]);
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        var view = _craftPanelView.GetSlot(5);
                        _currentParent = view.transform.parent;
                        _currentSiblingIndex = view.transform.GetSiblingIndex();
                        view.transform.parent = _highlightContainer;
                        _touchFinger.position = view.transform.position;
                        _touchFingerAnimator.Play("touch_finger_press");
                    });
                    break;
                case TutorialModel.TaskType.PressAxeItemSlotFromInventory:
                    _playerView.IsHungryMode = false;
                    _tooltip.Show(task.Description[0]);
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        var view = _inventoryPanelView.GetSlot(5);
                        _currentParent = view.transform.parent;
                        _currentSiblingIndex = view.transform.GetSiblingIndex();
                        view.transform.parent = _highlightContainer;
                        _touchFinger.position = view.transform.position;
                        _touchFingerAnimator.Play("touch_finger_press");
                    });
                    break;
                case TutorialModel.TaskType.OpenImplementsTab:
                    _playerView.IsHungryMode = false;
                    _darkEffectBackground.SetActive(true);
                    _taskConditionsPanelView.Hide();
                    _tooltip.Show(task.Description[0]);
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        _currentParent = _implementsTab.transform.parent;
                        _currentSiblingIndex = _implementsTab.transform.GetSiblingIndex();
                        _implementsTab.transform.parent = _highlightContainer;
                        _touchFinger.gameObject.SetActive(true);
                        _touchFinger.position = _implementsTab.transform.position;
                        _touchFingerAnimator.Play("touch_finger_press");
                    });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Uses activeSelf, so this reports the panel's own flag even if a parent object is
        /// inactive.
        /// </summary>
        public bool IsTaskConditionsPanelShowing()
        {
            return _taskConditionsPanelView.gameObject.activeSelf;
        }

        /// <summary>
        /// Thin wrapper so callers can toggle the conditions panel with a bool instead of choosing
        /// Show or Hide.
        /// </summary>
        public void SetTaskConditionsPanelShowing(bool isShowing)
        {
            if (isShowing)
            {
                _taskConditionsPanelView.Show();
            }
            else
            {
                _taskConditionsPanelView.Hide();
            }
        }

        /// <summary>
        /// Rebuilds both condition rows from saved inventory counts for the two collect tasks; any
        /// other task type leaves the panel untouched. Each row targets 2 of an item, so with 1 of
        /// item 1 saved, the first row reads 1 against 2. Calling this again refreshes the counts.
        /// </summary>
        public void UpdateTaskConditionPanel(TutorialModel.TutorialTask task)
        {
            switch (task.TaskType)
            {
                case TutorialModel.TaskType.CollectFungusAndBerries:
                    int itemId = 1;
                    // Counts come from InventorySaveRepository, not the inventory view, so they
                    // reflect whatever that repository currently holds.
                    _taskConditionsPanelView.SetFirstCondition(_inventoryPanelView.GetItem(itemId), new TaskCondition
                    { CurrentCount = InventorySaveRepository.GetCountOfItem(itemId), ConditionCount = 2 });

                    itemId = 2;
                    _taskConditionsPanelView.SetSecondCondition(_inventoryPanelView.GetItem(itemId), new TaskCondition
                    { CurrentCount = InventorySaveRepository.GetCountOfItem(itemId), ConditionCount = 2 });
                    break;
                case TutorialModel.TaskType.CollectStoneAndWoodenLog:
                    itemId = 3;
                    _taskConditionsPanelView.SetFirstCondition(_inventoryPanelView.GetItem(itemId), new TaskCondition
                    { CurrentCount = InventorySaveRepository.GetCountOfItem(itemId), ConditionCount = 2 });

                    itemId = 0;
                    _taskConditionsPanelView.SetSecondCondition(_inventoryPanelView.GetItem(itemId), new TaskCondition
                    { CurrentCount = InventorySaveRepository.GetCountOfItem(itemId), ConditionCount = 2 });
                    break;
                default:
                    break;
            }
        }
    }
}
