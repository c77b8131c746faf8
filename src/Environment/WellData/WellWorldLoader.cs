/*
 * Spawns one well prefab per Well, places it under the world holder at the stored position and
 * keeps it in a list. Each view holds a reference to the Well object passed in, so FillWells
 * raises those same objects to the maximum level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fennolix.Environment.WellData
{
    public class WellWorldLoader : MonoBehaviour
    {
        [SerializeField] private Transform _currentWorldHolder;
        [SerializeField] private WellView _wellPrefab;

        private List<WellView> _wells = new List<WellView>();
        
        public void Load(Well well)
        {
            var wellView = Instantiate(_wellPrefab);
            wellView.transform.parent = _currentWorldHolder;

            wellView.Well = well;
            wellView.transform.position = well.Position;
            
            _wells.Add(wellView);
        }

        public void FillWells()
        {
            _wells.ForEach(x => x.Well.WaterLevel = Well.MaxWaterLevel);
        }
    }
}
