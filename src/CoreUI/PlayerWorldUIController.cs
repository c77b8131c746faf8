/*
 * Reacts to the world UI view's events: a tab press switches the view to the chosen inventory or
 * craft state, and a hidden panel closes the tab strip. The constructor also hides all tabs, so
 * the screen starts closed.
 */
using System;
using Fennolix.InventorySystem;

namespace Fennolix.CoreUI
{
    public class PlayerWorldUIController
    {
        private PlayerWorldUIView _view;

        public PlayerWorldUIController(PlayerWorldUIView view)
        {
            _view = view;

            _view.HideAllTabs();
            _view.OnTabPressed += HandleTabPressed;
            _view.OnPanelHidden += HandlePanelHidden;
        }

        private void HandlePanelHidden(object sender, EventArgs e)
        {
            _view.HideInventoryCraftTabs();
        }

        private void HandleTabPressed(object sender, InventoryCraftTabsView.InventoryCraftEventArgs e)
        {
            _view.SetState(e.SelectedState);
        }
    }
}
