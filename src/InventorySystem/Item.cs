/*
 * A serializable item definition stored in the catalogues; the inventory panel finds entries by
 * Id, and for implements Durability sets the maximum of the slot's durability bar.
 */
using System;
using UnityEngine;

namespace Fennolix.InventorySystem {
    [Serializable]
    public class Item {
        public enum ItemType {
            Consumable,
            Implement,
            Resource, 
            Construction,
            Device
        }
        
        public string Name;
        public int Id;
        public string Description;
        public bool IsStackable;
        public int Durability;
        public Sprite Sprite;
        public ItemObjectView ItemObject;
        public ItemType Type;
    }
}
