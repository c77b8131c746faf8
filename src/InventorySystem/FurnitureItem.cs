/*
 * A furniture item kind that adds nothing to the Item base.
 */
using UnityEngine;

namespace Fennolix.InventorySystem
{
    public class FurnitureItem : Item
    {
    }
}
