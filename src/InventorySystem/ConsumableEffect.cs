/*
 * Pairs an effect kind with an amount; on use, Heal adds health points and Feed adds hungry
 * points.
 */
using System;
using UnityEngine;

namespace Fennolix.InventorySystem
{
    [System.Serializable]
    public class ConsumableEffect
    {
        public enum ConsumableEffectType
        {
            Heal, Feed
        }

        public ConsumableEffectType EffectType;
        public Int32 Value;
    }
}
