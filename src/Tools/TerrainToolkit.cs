using System;
using System.Collections;
using System.Collections.Generic;
using Fennolix.Environment.CampData;
using Fennolix.Environment.Common;
using Fennolix.Environment.DepositData;
using Fennolix.Environment.FishData;
using Fennolix.Environment.ForestData;
using Fennolix.Environment.WellData;
using Fennolix.Tools;
using UnityEngine;
using Random = UnityEngine.Random;

namespace com.heparo.terrain.toolkit
{
    /// <summary>
    /// The game's trimmed copy of the terrain toolkit: fractal Perlin heights shaped into an
    /// island, alphamaps painted from height and slope, then the world's contents placed by the
    /// Fennolix generators. Sits on the terrain's GameObject.
    /// </summary>
    public class TerrainToolkit : MonoBehaviour
    {
        public delegate void GeneratorProgressDelegate(string titleString, string displayString, float percentComplete);

        // World heights. Land never starts below LandLevel and the seabed never rises above
        // SeabedLevel, so the generators always find ground above 60 and water below 57.
        private const float LandLevel = 62f;
        private const float LandRelief = 180f;
        private const float SeabedLevel = 55f;
        private const float SeaDepth = 100f;
        private const float DeepestSeabed = 8f;
        // Island radius as a part of the half-size of the terrain; noise moves the coast.
        private const float IslandRadius = 0.55f;
        // Alphamap layers: 0 sand, 1 grass, 2 rock. Sand up to SandLevel, rock on steep slopes.
        private const float SandLevel = 66f;
        private const float RockSlope = 35f;

        private int _perlinFrequency = 4;
        private float _perlinAmplitude = 0.3f;
        private int _perlinOctaves = 5;
        private float _perlinBlend = 1f;

        private int[] _permutation;
        private Vector2 _noiseOffset;

        /// <summary>
        /// Frequency is how many noise cells cross the terrain at the first octave; every further
        /// octave doubles it at half the weight. Amplitude is how far the noise moves the coast
        /// and the hills; blend 1 replaces the old heights, 0 keeps them.
        /// </summary>
        public void SetPerlinGenerator(int frequency, float amplitude, int octaves, float blend)
        {
            _perlinFrequency = frequency;
            _perlinAmplitude = amplitude;
            _perlinOctaves = octaves;
            _perlinBlend = blend;
        }

        /// <summary>
        /// Runs over several frames, yielding once per whole percent: heights 0-30, alphamaps
        /// 30-50, world contents 50-100. Heights are [y, x] in parts of the terrain height.
        /// </summary>
        public IEnumerator generatePerlinCoroutine(float[,] heights, int alphamapResolution, Vector2 size,
            GeneratorProgressDelegate progress, EventHandler<LandscapeGenerator.LandscapeGeneratorEndEventArgs> finished)
        {
            var terrain = GetComponent<Terrain>();
            if (terrain == null) terrain = Terrain.activeTerrain;
            var terrainData = terrain.terrainData;
            int width = (int) size.x, height = (int) size.y;
            var lastPercent = -1;

            // Reports each new whole percent; the caller then waits a frame so the screen shows it.
            bool Report(string display, float percent)
            {
                if ((int) percent == lastPercent) return false;
                lastPercent = (int) percent;
                progress?.Invoke("Generating world", display, percent);
                return true;
            }

            SeedNoise();
            var worldHeights = new float[height, width];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var generated = IslandHeight(x / (width - 1f), y / (height - 1f)) / terrainData.size.y;
                    heights[y, x] += (generated - heights[y, x]) * _perlinBlend;
                    worldHeights[y, x] = heights[y, x] * terrainData.size.y;
                }

                if (Report("Heights", 30f * (y + 1) / height)) yield return null;
            }

            terrainData.SetHeights(0, 0, heights);

            // The terrain's own layer count, or sand, grass and rock when it has no layers yet.
            var layers = terrainData.alphamapLayers > 0 ? terrainData.alphamapLayers : 3;
            var alphamaps = new float[alphamapResolution, alphamapResolution, layers];
            for (int y = 0; y < alphamapResolution; y++)
            {
                for (int x = 0; x < alphamapResolution; x++)
                {
                    PaintAlphamap(alphamaps, x, y, worldHeights, terrainData.size, alphamapResolution);
                }

                if (Report("Textures", 30f + 20f * (y + 1) / alphamapResolution)) yield return null;
            }

            terrainData.SetAlphamaps(0, 0, alphamaps);

            var worldSize = (int) terrainData.size.x;
            var result = new LandscapeGenerator.LandscapeGeneratorEndEventArgs
            {
                Heights = heights,
                Alphamaps = alphamaps,
                Forests = new List<Forest>(),
                Deposits = new List<Deposit>(),
                Wells = new List<Well>(),
                ItemsInWorldHolder = new ItemsInWorldHolder(),
                CreatureInWorldHolder = new CreaturesInWorldHolder(),
                Fishes = new List<Fish>(),
                Camps = new List<Camp>()
            };

            // Every generator runs its count of times; progress moves by one step per object.
            var steps = new List<(string display, Action place)>();
            void Add(string display, int min, int max, Action place)
            {
                var count = Random.Range(min, max + 1);
                for (int i = 0; i < count; i++) steps.Add((display, place));
            }

            Add("Forests", ForestGenerator.MinForestCount, ForestGenerator.MaxForestCount,
                () => result.Forests.Add(ForestGenerator.Generate(worldSize)));
            Add("Deposits", DepositGenerator.MinDepositCount, DepositGenerator.MaxDepositCount,
                () => result.Deposits.Add(DepositGenerator.Generate(worldSize)));
            Add("Wells", WellGenerator.MinWellCount, WellGenerator.MaxWellCount,
                () => result.Wells.Add(WellGenerator.Generate(worldSize)));
            Add("Fishes", FishPlaceGenerator.MinFishCount, FishPlaceGenerator.MaxFishCount,
                () => result.Fishes.Add(FishPlaceGenerator.Generate(worldSize)));
            Add("Camps", CampGenerator.MinCampCount, CampGenerator.MaxCampCount,
                () => result.Camps.Add(CampGenerator.Generate(worldSize)));
            Add("Creatures", CreaturesGenerator.MinCreaturesCount, CreaturesGenerator.MaxCreaturesCount,
                () => result.CreatureInWorldHolder.CreaturesInWorld.Add(CreaturesGenerator.Generate(worldSize)));
            Add("Items", ItemInWorldGenerator.MinItemInWorldCount, ItemInWorldGenerator.MaxItemInWorldCount,
                () => result.ItemsInWorldHolder.ItemsInWorld.Add(ItemInWorldGenerator.Generate(worldSize)));

            for (int i = 0; i < steps.Count; i++)
            {
                steps[i].place();
                if (Report(steps[i].display, 50f + 50f * (i + 1) / steps.Count)) yield return null;
            }

            finished?.Invoke(this, result);
        }

        /// <summary>
        /// Height in world units at a point given in parts of the terrain (0..1 on both axes).
        /// The land score falls with the distance from the centre and is moved by the noise; the
        /// edges of the terrain are always sea.
        /// </summary>
        private float IslandHeight(float u, float v)
        {
            var dx = u * 2f - 1f;
            var dy = v * 2f - 1f;
            var distance = Mathf.Sqrt(dx * dx + dy * dy);
            var land = IslandRadius - distance + _perlinAmplitude * 1.5f * FractalNoise(u, v);

            return land >= 0
                ? LandLevel + land * LandRelief
                : Mathf.Max(DeepestSeabed, SeabedLevel + land * SeaDepth);
        }

        private void PaintAlphamap(float[,,] alphamaps, int x, int y, float[,] worldHeights, Vector3 terrainSize,
            int resolution)
        {
            int rows = worldHeights.GetLength(0), columns = worldHeights.GetLength(1);
            // Nearest heightmap cell and its neighbours for the slope.
            int cx = Mathf.RoundToInt(x * (columns - 1f) / (resolution - 1f));
            int cy = Mathf.RoundToInt(y * (rows - 1f) / (resolution - 1f));
            int left = Math.Max(cx - 1, 0), right = Math.Min(cx + 1, columns - 1);
            int down = Math.Max(cy - 1, 0), up = Math.Min(cy + 1, rows - 1);
            var slopeX = (worldHeights[cy, right] - worldHeights[cy, left]) / ((right - left) * terrainSize.x / (columns - 1));
            var slopeY = (worldHeights[up, cx] - worldHeights[down, cx]) / ((up - down) * terrainSize.z / (rows - 1));
            var slope = Mathf.Atan(Mathf.Sqrt(slopeX * slopeX + slopeY * slopeY)) * Mathf.Rad2Deg;

            var rock = Mathf.Clamp01((slope - RockSlope + 5f) / 10f);
            var sand = Mathf.Clamp01((SandLevel - worldHeights[cy, cx]) / 4f) * (1 - rock);
            var grass = 1 - rock - sand;
            var layers = alphamaps.GetLength(2);
            alphamaps[y, x, 0] += sand;
            alphamaps[y, x, Math.Min(1, layers - 1)] += grass;
            alphamaps[y, x, Math.Min(2, layers - 1)] += rock;
        }

        /// <summary>
        /// A new permutation and offset from UnityEngine.Random, so the seed decides the island.
        /// </summary>
        private void SeedNoise()
        {
            _permutation = new int[512];
            for (int i = 0; i < 256; i++) _permutation[i] = i;
            for (int i = 255; i > 0; i--)
            {
                var j = Random.Range(0, i + 1);
                (_permutation[i], _permutation[j]) = (_permutation[j], _permutation[i]);
            }

            for (int i = 0; i < 256; i++) _permutation[256 + i] = _permutation[i];
            _noiseOffset = new Vector2(Random.Range(0f, 256f), Random.Range(0f, 256f));
        }

        /// <summary>
        /// Sum of the octaves, each twice the frequency and half the weight of the last, scaled
        /// back to about -0.7..0.7.
        /// </summary>
        private float FractalNoise(float u, float v)
        {
            float sum = 0, weight = 1, weights = 0, frequency = _perlinFrequency;
            for (int octave = 0; octave < _perlinOctaves; octave++)
            {
                sum += weight * Perlin(_noiseOffset.x + u * frequency, _noiseOffset.y + v * frequency);
                weights += weight;
                weight *= 0.5f;
                frequency *= 2;
            }

            return weights > 0 ? sum / weights : 0;
        }

        /// <summary>
        /// Gradient noise: eight unit gradients on the grid corners, blended with the quintic fade.
        /// </summary>
        private float Perlin(float x, float y)
        {
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            float u = Fade(fx), v = Fade(fy);
            x0 &= 255;
            y0 &= 255;

            var bottom = Mathf.Lerp(Gradient(x0, y0, fx, fy), Gradient(x0 + 1, y0, fx - 1, fy), u);
            var top = Mathf.Lerp(Gradient(x0, y0 + 1, fx, fy - 1), Gradient(x0 + 1, y0 + 1, fx - 1, fy - 1), u);
            return Mathf.Lerp(bottom, top, v);
        }

        private float Gradient(int cornerX, int cornerY, float x, float y)
        {
            var angle = (_permutation[_permutation[cornerX] + cornerY] & 7) * Mathf.PI / 4f;
            return Mathf.Cos(angle) * x + Mathf.Sin(angle) * y;
        }

        private static float Fade(float t)
        {
            return t * t * t * (t * (t * 6 - 15) + 10);
        }
    }
}
