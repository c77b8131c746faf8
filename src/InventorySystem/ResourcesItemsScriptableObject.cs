/*
 * An asset holding the resource item list that the inventory panel merges into its catalogue; it
 * is created from the Items/Resources Items menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fennolix.InventorySystem {
    [CreateAssetMenu(fileName = "ResourcesItems", menuName = "Items/Resources Items", order = 1)]
    public class ResourcesItemsScriptableObject : ScriptableObject {
        public List<ResourceItem> Items;
    }
}
