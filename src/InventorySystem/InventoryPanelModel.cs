/*
 * Holds the inventory panel's selection state shared with its controller, with null meaning
 * nothing is selected. It also holds the player Transform that is passed along when dropped items
 * are spawned.
 */
using System;
using UnityEngine;

namespace Fennolix.InventorySystem
{
    public class InventoryPanelModel
    {
        public class InventoryUpdateEventArgs : EventArgs
        {
            public int? ItemId;
            public string UniqueCode;
        }

        public const int MaxInventorySize = 16;

        public int? CurrentSelectedCellIndex = null;
        public Item CurrentItem = null;
        public string CurrentUniqueCode = null;
        public Transform PlayerTransform;
    }
}
