/*
 * Asset holding a list of build object entries, creatable from the editor's Build menu.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Fennolix.BuildSystem
{
    [CreateAssetMenu(fileName = "Builds objects", menuName = "Build/Builds objects", order = 1)]
    public class BuildsScriptableObject : ScriptableObject
    {
        public List<BuildObjects> BuildObjects;
    }
}
