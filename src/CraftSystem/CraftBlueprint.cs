/*
 * Serializable recipe data: a name, the item and count one craft produces, and the items and
 * counts it consumes.
 */
using System;
using System.Collections.Generic;

namespace Fennolix.CraftSystem
{
    [Serializable]
    public class CraftBlueprint
    {
        public string Name;
        public CraftBlueprintItem ResultItem;
        public List<CraftBlueprintItem> RecipeItems;
    }

    [Serializable]
    public class CraftBlueprintItem
    {
        public int ItemdId;
        public int Count;
    }
}
