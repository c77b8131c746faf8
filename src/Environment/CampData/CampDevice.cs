/*
 * Saved record of one camp device: which kind it is and where it stands.
 */
using UnityEngine;

namespace Fennolix.Environment.CampData
{
    public class CampDevice
    {
        public enum CampDeviceType
        {
            Campfire,
            Cauldron,
            Anvil
        }

        public CampDeviceType DeviceType;
        public Vector3 Position;
    }
}
