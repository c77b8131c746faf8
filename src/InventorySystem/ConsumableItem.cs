/*
 * A serializable item carrying the list of effects applied when it is used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fennolix.InventorySystem
{
    [System.Serializable]
    public class ConsumableItem : Item
    {
        public List<ConsumableEffect> Effects;
    }
}
