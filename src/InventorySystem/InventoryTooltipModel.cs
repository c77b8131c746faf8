/*
 * Holds the event data that says whether the tooltip asks to equip or unequip an item.
 */
using System;
using UnityEngine;


namespace Fennolix.InventorySystem {
    public class InventoryTooltipModel {
        public class EquipEventArgs : EventArgs {
            public EquipState EquipState;
        }

        public enum EquipState {
            Equip,
            Unequip
        }
    }
}
