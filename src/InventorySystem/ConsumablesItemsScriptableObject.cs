/*
 * An editor-created asset, listed under the Items menu, holding a list of consumable items.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fennolix.InventorySystem
{
    [CreateAssetMenu(fileName = "ConsumablesItems", menuName = "Items/Consumables Items", order = 1)]
    public class ConsumablesItemsScriptableObject : ScriptableObject
    {
        public List<ConsumableItem> Items;
    }
}
