/*
 * An editor-created asset, listed under the Items menu, holding a list of device items.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fennolix.InventorySystem
{
    [CreateAssetMenu(fileName = "DevicesItems", menuName = "Items/Devices Items", order = 1)]
    public class DevicesItemsScriptableObject : ScriptableObject
    {
        public List<DeviceItem> Items;
    }
}
