/*
 * Spawns each saved construction under a new Constructions object in the world holder. The prefab
 * is found by id in the builds asset, and the saved position and rotation are applied. Devices
 * among them get a link to their saved record.
 */
using System.Linq;
using Fennolix.BuildSystem;
using UnityEngine;

namespace Fennolix.Environment.Common
{
    public class ConstructionsInWorldLoader : MonoBehaviour
    {
        [SerializeField]
        private Transform _currentWorldHolder;
        
        [SerializeField]
        private BuildsScriptableObject _buildsScriptableObject;

        private ConstructionsInWorldHolder _constructionsInWorldHolder;

        public void Load(ConstructionsInWorldHolder constructionsInWorldHolder)
        {
            // The previously loaded holder's list is emptied before the holder is replaced. If the
            // same holder is passed again, its list is cleared before the loop, so nothing spawns.
            if (_constructionsInWorldHolder != null)
            {
                _constructionsInWorldHolder.Constructions.Clear();
            }
            
            _constructionsInWorldHolder = constructionsInWorldHolder;

            var constructionsParent = new GameObject("Constructions");
            constructionsParent.transform.parent = _currentWorldHolder;

            foreach (var construction in _constructionsInWorldHolder.Constructions)
            {
                // Each ConstructionId must match an ItemId in BuildObjects. The first match is
                // used.
                var build = _buildsScriptableObject.BuildObjects.FirstOrDefault(x => x.ItemId == construction.ConstructionId);
                var model = Object.Instantiate(build.buildPrefab, constructionsParent.transform);

                model.transform.position = construction.Position;
                // Rotation is stored as Euler angles in degrees and rebuilt with Quaternion.Euler.
                model.transform.rotation = Quaternion.Euler(construction.Rotation.x, construction.Rotation.y,
                    construction.Rotation.z);

                var deviceView = model.GetComponent<DeviceView>();
                if (deviceView != null)
                {
                    // The device keeps the same record instance, so changes it makes show up in
                    // the saved list.
                    deviceView.ConstructionInWorld = construction;
                }
            }
        }
    }
}
