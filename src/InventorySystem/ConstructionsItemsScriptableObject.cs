/*
 * An editor-created asset, listed under the Items menu, holding a list of construction items.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fennolix.InventorySystem
{
    [CreateAssetMenu(fileName = "ConstuctionsItems", menuName = "Items/Constuctions Items", order = 1)]
    public class ConstructionsItemsScriptableObject : ScriptableObject
    {
        public List<ConstuctionItem> Items;
    }
}
