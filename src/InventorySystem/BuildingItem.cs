/*
 * An item kind that names the building pieces through its BuildingType enum.
 */
using UnityEngine;

namespace Fennolix.InventorySystem
{
    public class BuildingItem : Item
    {
        public enum BuildingType
        {
            Foundation, Wall, WindowWall, DoorWall, Floor, Stairs
        }
    }
}
