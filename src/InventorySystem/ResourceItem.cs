/*
 * The resource form of Item, with no added members, used as the resource catalogue's element type.
 */
using System;

namespace Fennolix.InventorySystem {
    [Serializable]
    public class ResourceItem : Item {
        
    }
}
