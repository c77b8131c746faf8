/*
 * An editor-created asset, listed under the Items menu, holding a list of implement items.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fennolix.InventorySystem
{
    [CreateAssetMenu(fileName = "ImplementsItems", menuName = "Items/Implements Items", order = 1)]
    public class ImplementsItemsScriptableObject : ScriptableObject
    {
        public List<ImplementItem> Items;
    }
}
