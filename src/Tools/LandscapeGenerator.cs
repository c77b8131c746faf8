/*
 * Drives terrain generation and applies its results to a Unity terrain. Generate hands the current
 * heightmap to the toolkit's Perlin coroutine. It reports progress as whole percentages through
 * OnPercentCompleted and passes OnGenerateFinished on as the completion handler. Callers write the
 * results back with SetHeights and SetAlphamaps. SetHeights also rebuilds detail layer 0, so grass
 * is set only where the ground is at or above the ocean object's height.
 */
using System;
using System.Collections.Generic;
using com.heparo.terrain.toolkit;
using UnityEngine;
using Fennolix.Environment.CampData;
using Fennolix.Environment.Common;
using Fennolix.Environment.DepositData;
using Fennolix.Environment.FishData;
using Fennolix.Environment.ForestData;
using Fennolix.Environment.WellData;

namespace Fennolix.Tools
{
    public class LandscapeGenerator : MonoBehaviour
    {
        public event EventHandler<LandscapeGeneratorEventArgs> OnPercentCompleted;
        public event EventHandler<LandscapeGeneratorEndEventArgs> OnGenerateFinished;
        
        [SerializeField] private TerrainToolkit _terrainToolkit;
        [SerializeField] private Terrain _terrain;
        [SerializeField] private GameObject _oceanGameObject;
        
        public void Generate()
        {
            _terrainToolkit.SetPerlinGenerator(4, 0.3f, 5, 1.0f);
            Debug.Log("Generate");
            // OnGenerateFinished is read inside its own class here, so the coroutine gets the
            // delegate subscribed at this moment, or null if there is none. Handlers added after
            // Generate starts are not called.
            StartCoroutine(_terrainToolkit.generatePerlinCoroutine(
                    _terrain.terrainData.GetHeights(0, 0, _terrain.terrainData.heightmapWidth,
                        _terrain.terrainData.heightmapHeight), _terrain.terrainData.alphamapResolution,
                    new Vector2(_terrain.terrainData.heightmapWidth, _terrain.terrainData.heightmapHeight),
                    (titleString, displayString, percentComplete) =>
                    {
                        // The cast truncates, so a progress of 99.9 is reported as 99.
                        OnPercentCompleted?.Invoke(this,
                            new LandscapeGeneratorEventArgs
                            {
                                PercentComplete = (int)percentComplete
                            });
                    }
                    , OnGenerateFinished));
        }

        /// <summary>
        /// Reads a size by size block from the heightmap's origin corner, not the whole heightmap.
        /// </summary>
        public float[,] GetHeights(int size)
        {
            return _terrain.terrainData.GetHeights(0, 0, size, size);
        }

        public void SetDetailsDistance(int distance)
        {
            _terrain.detailObjectDistance = distance;
        }

        public void SetHeights(float[,] heights)
        {
            _terrain.terrainData.SetHeights(0, 0, heights);
            GenerateGrass(_terrain, _oceanGameObject.transform.position.y);
        }

        public void SetAlphamaps(float[,,] alphamaps)
        {
            _terrain.terrainData.SetAlphamaps(0, 0, alphamaps);
        }

        private void GenerateGrass(Terrain t, float threshold)
        {
            _oceanGameObject.SetActive(false);
            
            int[,] detailLayer = t.terrainData.GetDetailLayer(0, 0, t.terrainData.detailWidth, t.terrainData.detailHeight, 0);
            // This is the number of heightmap samples per detail cell along each axis, found by
            // integer division. With heightmapResolution 513 and detailResolution 256 it is 2, so
            // each detail cell covers a 2 by 2 block of samples. A detailResolution above
            // heightmapResolution - 1 makes it 0, and the index divisions below then throw.
            int spawnResolution = (t.terrainData.heightmapResolution - 1) / t.terrainData.detailResolution;
            for (int i = 0; i < t.terrainData.heightmapResolution - 1; i++)
            {
                for (int j = 0; j < t.terrainData.heightmapResolution - 1; j++)
                {
                    // GetHeight takes x first, so j is the column and i the row, matching
                    // detailLayer[row, column].
                    float worldH = t.terrainData.GetHeight(j, i);
                    // Every sample in a block writes the same cell, so the last one visited
                    // decides whether that cell gets grass. That is the sample with the block's
                    // highest i and j.
                    if (worldH < _oceanGameObject.transform.position.y)
                    {
                        detailLayer[i / spawnResolution, j / spawnResolution] = 0;
                    }
                    else
                    {
                        detailLayer[i / spawnResolution, j / spawnResolution] = 1;
                    }
                }
            }
            
            _oceanGameObject.SetActive(true);
            
            t.terrainData.SetDetailLayer(0, 0, 0, detailLayer);
        }

        public class LandscapeGeneratorEventArgs: EventArgs
        {
            public int PercentComplete;
        }
        
        public class LandscapeGeneratorEndEventArgs: EventArgs
        {
            public float[,] Heights;
            public float[,,] Alphamaps;
            public List<Forest> Forests;
            public List<Deposit> Deposits;
            public List<Well> Wells;
            public ItemsInWorldHolder ItemsInWorldHolder;
            public CreaturesInWorldHolder CreatureInWorldHolder;
            public List<Fish> Fishes;
            public List<Camp> Camps;
        }
        
    }
}
