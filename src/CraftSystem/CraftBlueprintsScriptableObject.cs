/*
 * Asset holding a list of craft recipes, created from the Craft/Resources Blueprints entry of
 * Unity's create menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fennolix.CraftSystem
{
    [CreateAssetMenu(fileName = "ResourcesBlueprints", menuName = "Craft/Resources Blueprints", order = 1)]
    public class CraftBlueprintsScriptableObject : ScriptableObject
    {
        public List<CraftBlueprint> Recipes;
    }
}
