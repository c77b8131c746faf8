/*
 * Saved list of free-roaming creatures, started empty. Reset empties the same list object, so
 * anyone holding a reference to it sees the change.
 */
using System.Collections.Generic;
using Fennolix.Environment.Animals;
using UnityEngine;
using Fennolix.Environment.ForestData;
using Fennolix.SavingSystem.Repositories;
using Fennolix.Tools;

namespace Fennolix.Environment.Common
{
    public class CreaturesInWorldHolder
    {
        public List<CreatureInWorld> CreaturesInWorld;

        public CreaturesInWorldHolder()
        {
            CreaturesInWorld = new List<CreatureInWorld>();
        }
        
        public void Reset()
        {
            CreaturesInWorld.Clear();
        }
    }
}
