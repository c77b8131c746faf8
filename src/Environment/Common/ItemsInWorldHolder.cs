/*
 * Saved list of items lying in the world, plus an event for newly placed item views.
 * AddItemInWorld only raises OnItemAdded and does not touch ItemsInWorld, so the list changes only
 * through direct access or Reset.
 */
using System;
using System.Collections.Generic;
using Fennolix.InventorySystem;
using Fennolix.Tools;

namespace Fennolix.Environment.Common
{
    public class ItemsInWorldHolder
    {
        public List<ItemInWorld> ItemsInWorld;
        public event Action<ItemObjectView> OnItemAdded;

        public ItemsInWorldHolder()
        {
            ItemsInWorld = new List<ItemInWorld>();
        }

        public void Reset()
        {
            ItemsInWorld.Clear();
        }
        
        public void AddItemInWorld(ItemObjectView itemObjectView)
        {
            OnItemAdded?.Invoke(itemObjectView);
        }
    }
}
