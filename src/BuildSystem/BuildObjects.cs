/*
 * Serializable data for one buildable entry: its item id, raycast layer mask, placed prefab and
 * preview prefab.
 */
using System;
using UnityEngine;

namespace Fennolix.BuildSystem
{

    [Serializable]
    public class BuildObjects
    {
        public const string Tag = "Building";

        public string name;
        public int ItemId;
        public LayerMask LayerMask;
        public GameObject buildPrefab;
        public GameObject preview;
    }
}
