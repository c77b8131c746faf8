// Stand-in for Unity's engine part "terrain" (UnityEngine.Terrain, TerrainData; engine not available here), written for
// this project: heightmap, alphamaps and detail layers kept in arrays indexed [y, x] as Unity does, height sampling.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// An empty layer, unlike Unity's TerrainLayer, which carries textures and tiling settings;
    /// here a layer only sets how many alphamap channels exist.
    /// </summary>
    public class TerrainLayer : Object { }

    /// <summary>
    /// Holds no data, unlike Unity's DetailPrototype, which keeps the grass texture or prefab and
    /// its size and color ranges.
    /// </summary>
    public class DetailPrototype { }

    public sealed class TerrainData : Object
    {
        int heightRes = 33;
        float[,] heights = new float[33, 33];
        Vector3 m_Size = new Vector3(1000f, 600f, 1000f);
        int alphaRes = 512;
        float[,,] alphas = new float[512, 512, 0];
        TerrainLayer[] layers = new TerrainLayer[0];
        int detailRes = 1024, detailPerPatch = 8;
        /// <summary>
        /// A new TerrainData here starts with one detail layer, so detail layer 0 exists at once,
        /// while a new one in Unity starts with no detail prototypes.
        /// </summary>
        DetailPrototype[] prototypes = { new DetailPrototype() };    // one grass layer, as the game's terrains have
        readonly List<int[,]> details = new List<int[,]>();

        public TerrainData() => ResizeDetails();

        // ---- heightmap ----
        public int heightmapResolution
        {
            get => heightRes;
            set
            {
                int best = 33;    // Unity keeps it to 2^n + 1 within 33..4097; the heights are reset
                for (int r = 65; r <= 4097; r = (r - 1) * 2 + 1)
                    if (Math.Abs(r - value) < Math.Abs(best - value)) best = r;
                heightRes = best;
                heights = new float[best, best];
            }
        }
        public int heightmapWidth => heightRes;
        public int heightmapHeight => heightRes;
        public Vector3 size { get => m_Size; set => m_Size = value; }

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            Check(xBase, yBase, width, height, heightRes, "heightmap");
            var r = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) r[y, x] = heights[yBase + y, xBase + x];
            return r;
        }

        public void SetHeights(int xBase, int yBase, float[,] values)
        {
            int h = values.GetLength(0), w = values.GetLength(1);
            Check(xBase, yBase, w, h, heightRes, "heightmap");
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) heights[yBase + y, xBase + x] = Math.Clamp(values[y, x], 0f, 1f);
        }

        // World height above the terrain's base at a heightmap sample (clamped to the map).
        public float GetHeight(int x, int y) =>
            heights[Math.Clamp(y, 0, heightRes - 1), Math.Clamp(x, 0, heightRes - 1)] * m_Size.y;

        // Height at normalized coordinates (0..1 over the terrain), bilinear between samples.
        public float GetInterpolatedHeight(float x, float y)
        {
            float fx = Math.Clamp(x, 0f, 1f) * (heightRes - 1), fy = Math.Clamp(y, 0f, 1f) * (heightRes - 1);
            int ix = Math.Min((int)fx, heightRes - 2), iy = Math.Min((int)fy, heightRes - 2);
            float tx = fx - ix, ty = fy - iy;
            float h0 = heights[iy, ix] + (heights[iy, ix + 1] - heights[iy, ix]) * tx;
            float h1 = heights[iy + 1, ix] + (heights[iy + 1, ix + 1] - heights[iy + 1, ix]) * tx;
            return (h0 + (h1 - h0) * ty) * m_Size.y;
        }

        // ---- alphamaps (splat weights per terrain layer) ----
        public int alphamapResolution
        {
            get => alphaRes;
            set { alphaRes = Math.Clamp(value, 16, 2048); ResizeAlphas(alphamapLayers); }
        }
        public int alphamapWidth => alphaRes;
        public int alphamapHeight => alphaRes;
        public int alphamapLayers => alphas.GetLength(2);
        public TerrainLayer[] terrainLayers
        {
            get => (TerrainLayer[])layers.Clone();
            set { layers = value ?? new TerrainLayer[0]; if (layers.Length != alphamapLayers) ResizeAlphas(layers.Length); }
        }

        void ResizeAlphas(int count)
        {
            var old = alphas;
            alphas = new float[alphaRes, alphaRes, count];
            int n = Math.Min(old.GetLength(0), alphaRes), l = Math.Min(old.GetLength(2), count);
            for (int y = 0; y < n; y++)
                for (int x = 0; x < n; x++)
                    for (int k = 0; k < l; k++) alphas[y, x, k] = old[y, x, k];
        }

        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            Check(x, y, width, height, alphaRes, "alphamap");
            int l = alphamapLayers;
            var r = new float[height, width, l];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int k = 0; k < l; k++) r[j, i, k] = alphas[y + j, x + i, k];
            return r;
        }

        // A map with another number of layers than the terrain has sets the layer count (no layer assets here).
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            int h = map.GetLength(0), w = map.GetLength(1), l = map.GetLength(2);
            Check(x, y, w, h, alphaRes, "alphamap");
            if (l != alphamapLayers) ResizeAlphas(l);
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                    for (int k = 0; k < l; k++) alphas[y + j, x + i, k] = map[j, i, k];
        }

        // ---- detail layers (grass density per detail prototype) ----
        public int detailResolution => detailRes;
        public int detailResolutionPerPatch => detailPerPatch;
        public int detailWidth => detailRes;
        public int detailHeight => detailRes;
        public DetailPrototype[] detailPrototypes
        {
            get => (DetailPrototype[])prototypes.Clone();
            set { prototypes = value ?? new DetailPrototype[0]; ResizeDetails(); }
        }

        public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
        {
            detailRes = Math.Clamp(detailResolution, 0, 4048);
            detailPerPatch = Math.Clamp(resolutionPerPatch, 8, 128);
            details.Clear();
            ResizeDetails();
        }

        void ResizeDetails()
        {
            while (details.Count > prototypes.Length) details.RemoveAt(details.Count - 1);
            while (details.Count < prototypes.Length) details.Add(new int[detailRes, detailRes]);
        }

        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer)
        {
            CheckLayer(layer);
            Check(xBase, yBase, width, height, detailRes, "detail");
            var src = details[layer];
            var r = new int[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) r[y, x] = src[yBase + y, xBase + x];
            return r;
        }

        public void SetDetailLayer(int xBase, int yBase, int layer, int[,] values)
        {
            CheckLayer(layer);
            int h = values.GetLength(0), w = values.GetLength(1);
            Check(xBase, yBase, w, h, detailRes, "detail");
            var dst = details[layer];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) dst[yBase + y, xBase + x] = Math.Clamp(values[y, x], 0, 255);
        }

        void CheckLayer(int layer)
        {
            if (layer < 0 || layer >= details.Count)
                throw new ArgumentOutOfRangeException(nameof(layer), $"detail layer {layer} does not exist ({details.Count} detail prototypes)");
        }

        static void Check(int x, int y, int w, int h, int res, string what)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > res || y + h > res)
                throw new ArgumentException($"{what} region {x},{y} {w}x{h} is outside the {res}x{res} map");
        }
    }

    public sealed class Terrain : Behaviour
    {
        static readonly List<Terrain> all = new List<Terrain>();
        [SerializeField] TerrainData m_TerrainData;
        [SerializeField] float m_DetailObjectDistance = 80f;

        public TerrainData terrainData { get => m_TerrainData; set => m_TerrainData = value; }
        public float detailObjectDistance { get => m_DetailObjectDistance; set => m_DetailObjectDistance = Math.Clamp(value, 0f, 250f); }

        // The last terrain made that is enabled on an active object.
        public static Terrain activeTerrain
        {
            get
            {
                all.RemoveAll(t => t.destroyed);
                for (int i = all.Count - 1; i >= 0; i--)
                    if (all[i].enabled && all[i].gameObject.activeInHierarchy) return all[i];
                return null;
            }
        }

        internal override void EngineAttached() => all.Add(this);
        internal static void Reset() => all.Clear();

        public Vector3 GetPosition() => transform.position;

        // Surface height at a world position, measured from the terrain's base (as Unity returns it).
        public float SampleHeight(Vector3 worldPosition)
        {
            if (m_TerrainData == null) return 0f;
            var p = transform.position;
            var s = m_TerrainData.size;
            return m_TerrainData.GetInterpolatedHeight((worldPosition.x - p.x) / s.x, (worldPosition.z - p.z) / s.z);
        }
    }
}
