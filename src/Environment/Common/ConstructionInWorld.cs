/*
 * Saved position, Euler rotation and build id of one placed construction.
 */
using UnityEngine;

namespace Fennolix.Environment.Common
{
    public class ConstructionInWorld
    {
        public Vector3 Position;
        public Vector3 Rotation;

        public int ConstructionId;
    }
}
