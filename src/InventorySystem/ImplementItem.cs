/*
 * A serializable tool or weapon item with its kind, efficiency and damage values, plus a constant
 * for its default durability decrease.
 */
using System;

namespace Fennolix.InventorySystem
{
    [Serializable]
    public class ImplementItem : Item
    {
        public enum ImplementType
        { 
            Pickaxe, 
            Axe, 
            Hammer,
            Weapon
        }

        public const int DefaultDurabilityDecreaseValue = 3;
        
        public ImplementType ItemImplementType;
        public int EfficiencyValue;
        public int DamageValue;
    }
}
