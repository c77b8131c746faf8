/*
 * Saved placement, item id, UniqueCode and durability of one item lying in the world.
 */
using UnityEngine;

namespace Fennolix.Environment.Common
{
    public class ItemInWorld
    {
        public Vector3 Position;
        public Vector3 Rotation;
        public int ItemId;
        public string UniqueCode;
        public int Durability;
    }
}
