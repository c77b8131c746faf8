/*
 * Saved data for one camp: its position, density, the creatures spawned there and its devices. The
 * constructor starts the creature list empty, so loaders and Death can use it directly.
 */
using System.Collections.Generic;
using UnityEngine;
using Fennolix.Environment.Animals;

namespace Fennolix.Environment.CampData
{
    public class Camp
    {
        /// <summary>
        /// Bounds for camp size and density. Nothing in this class enforces them.
        /// </summary>
        public const int MinSize = 1;
        public const int MaxSize = 6;
        
        public const float MinDensity = 0.65f;
        public const float MaxDensity = 1.5f;

        public float Density;
        public Vector3 Position;
        public List<CreatureInWorld> Creatures;

        public CampDevice Campfire;
        public CampDevice Cauldron;
        public CampDevice Anvil;

        public Camp()
        {
            Creatures = new List<CreatureInWorld>();
        }
    }
}
