/*
 * Finds a landing spot by casting a ray straight down from height 1000 at a random x and z within
 * landRange of the given position, ignoring the Ocean layer. The result tilts up onto the surface
 * normal.
 */
using System;
using UnityEngine;

namespace Fennolix.Tools
{
    public class ObjectLander
    {
        public static LandedValue LandObject(Vector3 position, float landRange)
        {
            Vector3 direction = Vector3.down;
            Vector3 origin = new Vector3(UnityEngine.Random.Range(position.x - landRange, position.x + landRange), 1000,
                UnityEngine.Random.Range(position.z - landRange, position.z + landRange));

            // Collide against everything except the Ocean layer. The ~ operator inverts the bitmask.
            int layerMask = ~(1 << LayerMask.NameToLayer("Ocean"));

            if (Physics.Raycast(origin, direction, out RaycastHit hit, 1000, layerMask))
            {
                return new LandedValue
                {
                    Position = hit.point,
                    Rotation = Quaternion.FromToRotation(Vector3.up, hit.normal)
                };
            }

            // Returns null when the ray, which reaches down to y 0, hits nothing.
            return null;
        }
    }

    public class LandedValue
    {
        public Vector3 Position;
        public Quaternion Rotation;
    }
}
