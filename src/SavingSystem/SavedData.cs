/*
 * Plain data holders for saved state: player settings with their defaults, a short world summary,
 * and the full World record whose lists and holders carry every generated feature plus tutorial
 * quest state. Constructors fill in defaults and create empty collections, so a new World can be
 * filled by adding to its lists without null checks.
 */
using System.Collections.Generic;
using UnityEngine;
using Fennolix.Environment.CampData;
using Fennolix.Environment.Common;
using Fennolix.Environment.DepositData;
using Fennolix.Environment.ForestData;
using Fennolix.Environment.FishData;
using Fennolix.Environment.WellData;

namespace Fennolix.SavingSystem
{
    public class SettingsSaveData
    {
        public float LodBias;
        public int DetailsDistance;
        public int CameraDistance;
        public bool Shadows;
        public bool Sounds;

        /// <summary>
        /// A fresh settings record starts with these values until saved values replace them: LOD
        /// bias 0.7, details distance 80, camera distance 400, shadows off and sounds on.
        /// </summary>
        public SettingsSaveData()
        {
            LodBias = 0.7f;
            DetailsDistance = 80;
            CameraDistance = 400;
            Shadows = false;
            Sounds = true;
        }
    }
    
    /// <summary>
    /// Holds only Version, Name and Day, the same fields World carries, without terrain data or
    /// world contents.
    /// </summary>
    public class WorldInfo
    {
        public string Version;
        public string Name;
        public int Day;
    }
    
    public class World
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public int Size { get; set; }
        public int Day { get; set; }
        public Vector3 StartPoint { get; set; }
        public Vector3 PlayerPoint { get; set; }
        public float CurrentTimeOfDay { get; set; }
        public float[,] Heights { get; set; }
        public float[,,] Alphamaps { get; set; }
        
        public List<Forest> Forests;
        public CreaturesInWorldHolder CreatureInWorldHolder;
        public List<Deposit> Deposits;
        public List<Well> Wells;
        public ItemsInWorldHolder ItemsInWorldHolder;
        public List<Fish> Fishes;
        public List<Camp> Camps;
        public ConstructionsInWorldHolder ConstructionsInWorldHolder;
        public WorldQuestsData WorldQuestsData;

        /// <summary>
        /// A new world starts on day 1 with time of day 0.4, and every list and holder starts
        /// empty. Id, Name, Version, Size, both points and the terrain arrays keep their type
        /// defaults until something sets them.
        /// </summary>
        public World()
        {
            CurrentTimeOfDay = 0.4f;
            Day = 1;
            Forests = new List<Forest>();
            CreatureInWorldHolder = new CreaturesInWorldHolder();
            Deposits = new List<Deposit>();
            Wells = new List<Well>();
            ItemsInWorldHolder = new ItemsInWorldHolder();
            Fishes = new List<Fish>();
            Camps = new List<Camp>();
            ConstructionsInWorldHolder = new ConstructionsInWorldHolder();
            WorldQuestsData = new WorldQuestsData();
        }

        public const int DefaultHeightmapResolution = 257;
        public const int DefaultSize = 2400;
        public const int DefaultHeight = 600;
    }
    
    public class WorldQuestsData
    {
        public WorldQuestsData()
        {
        }  
        
        /// <summary>
        /// CurrentTutorialTaskId is nullable, so a world can hold no task id at all; IsTutorial
        /// defaults to false.
        /// </summary>
        public bool IsTutorial { get; set; }
        public int? CurrentTutorialTaskId { get; set; }
    }
}
