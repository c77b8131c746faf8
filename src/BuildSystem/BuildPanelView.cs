/*
 * Wraps a build toggle tab and a construction selection view, re-raising their button and
 * selection events through its own events so callers subscribe only to this panel. Init must run
 * before anything else: it initializes and hides the selection view and wires the relays.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Fennolix.InventorySystem;

namespace Fennolix.BuildSystem
{
    public class BuildPanelView : MonoBehaviour
    {
        [SerializeField]
        private InventoryTabView _buildToggleButton;

        [SerializeField]
        private SelectConstructionView _selectConstructionView;

        public void Init()
        {
            _selectConstructionView.Init();
            _selectConstructionView.Hide();

            // Raised with this panel as sender, while the two relays below pass on the selection
            // view's own sender and event args.
            _buildToggleButton.Button.onClick.AddListener(() => OnBuildButtonPressed?.Invoke(this, EventArgs.Empty));

            _selectConstructionView.OnSetConstructionButtonPressed += (sender, e) => OnSetConstructionButtonPressed?.Invoke(sender, e);
            _selectConstructionView.OnSelectedConstruction += (sender, e) => OnSelectedConstruction?.Invoke(sender, e);
        }

        /// <summary>
        /// Shows or hides the toggle button's whole GameObject, whereas IsShowingBuildMode sets
        /// only its active flag.
        /// </summary>
        public void IsBuildButtonShowing(bool isShowing)
        {
            _buildToggleButton.gameObject.SetActive(isShowing);
        }

        public void IsShowingBuildMode(bool isShowing)
        {
            _buildToggleButton.IsActive = isShowing;
            _selectConstructionView.IsShowingBuildMode(isShowing);
        }

        public void UpdateSelectingConstructions()
        {
            _selectConstructionView.UpdateSelectingConstructions();
        }

        public event EventHandler OnBuildButtonPressed;
        public event EventHandler<SelectConstructionModel.SelectConstructionEventArgs> OnSetConstructionButtonPressed;
        public event EventHandler<SelectConstructionModel.SelectConstructionEventArgs> OnSelectedConstruction;
    }
}
