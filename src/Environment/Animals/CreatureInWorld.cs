/*
 * Saved record of one creature's kind and spawn position.
 */
using UnityEngine;

namespace Fennolix.Environment.Animals
{
    public class CreatureInWorld
    {
        public CreatureModel.CreatureType CreatureType;
        public Vector3 Position;
    }
}
