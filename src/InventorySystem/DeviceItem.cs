/*
 * A serializable device item kind that adds nothing to the Item base.
 */
using UnityEngine;

namespace Fennolix.InventorySystem
{
    [System.Serializable]
    public class DeviceItem : Item
    {
    }
}
