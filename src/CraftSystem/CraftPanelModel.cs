/*
 * State shared by the craft panel: the selected blueprint, null when none, and the current tab,
 * plus the event args the panel's view sends for tab presses and closes.
 */
using System;

namespace Fennolix.CraftSystem
{
    public class CraftPanelModel
    {
        public class CraftTabPressedEventArgs : EventArgs
        {
            public CraftTab CraftTab;
        }

        public class CraftTabCloseEventArgs : EventArgs
        {
            public bool IsAllTabClosed;
        }

        public enum CraftTab
        {
            Resources = 0,
            Implement = 1,
            Constructions = 2,
            Smelter = 3,
            Cauldron = 4,
            Campfire = 5,
            Anvil = 6,
            Workshop = 7,
        }

        public CraftBlueprint CurrentBlueprint;

        public CraftTab CurrentCraftTab;
    }
}
