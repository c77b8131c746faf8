/*
 * A component on a spawned item object that holds its item id, unique code and current durability.
 */
using UnityEngine;

namespace Fennolix.InventorySystem {
    public class ItemObjectView : MonoBehaviour {
        public const string Tag = "Item";
        
        public int ItemId;
        public string UniqueCode;
        public int Durability;
    }
}
