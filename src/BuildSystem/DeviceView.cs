/*
 * Marks a placed device with an id and a type, and when disabled copies its transform position and
 * Euler rotation back into the linked ConstructionInWorld record.
 */
using UnityEngine;
using Fennolix.Environment.Common;

namespace Fennolix.BuildSystem
{
    public class DeviceView : MonoBehaviour
    {
        public const string Tag = "Device";

        public int DeviceId;
        public DeviceModel.DeviceType Type;
        public ConstructionInWorld ConstructionInWorld;

        private void OnDisable()
        {
            if (ConstructionInWorld == null) return;
            ConstructionInWorld.Position = transform.position;
            ConstructionInWorld.Rotation = transform.rotation.eulerAngles;
        }
    }
}
