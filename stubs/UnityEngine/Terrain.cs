// Stand-in for the game engine's terrain (Terrain, TerrainData) and for the one physics query that
// the scripts make: a ray cast straight down onto a terrain whose layer is in the mask. The height
// field is real: heights are kept normalised (0 to 1 of size.y), read and written in blocks
// indexed [row = z, column = x], and blocks that reach outside it are refused.
using System;

namespace UnityEngine
{
    public class TerrainData : Object
    {
        float[,] heights = new float[33, 33];
        Vector3 m_Size = new Vector3(1000, 600, 1000);

        public int heightmapResolution
        {
            get { return heights.GetLength(0); }
            set { heights = new float[value, value]; }
        }

        public int heightmapWidth { get { return heights.GetLength(1); } }
        public int heightmapHeight { get { return heights.GetLength(0); } }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        public Vector3 heightmapScale
        {
            get { return new Vector3(m_Size.x / (heightmapWidth - 1), m_Size.y, m_Size.z / (heightmapHeight - 1)); }
        }

        void CheckBlock(int xBase, int yBase, int width, int height)
        {
            if (xBase < 0 || yBase < 0 || width < 0 || height < 0 || xBase + width > heightmapWidth || yBase + height > heightmapHeight)
                throw new ArgumentException("Trying to access out-of-bounds terrain height information.");
        }

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            CheckBlock(xBase, yBase, width, height);
            var block = new float[height, width];
            for (int z = 0; z < height; z++)
                for (int x = 0; x < width; x++)
                    block[z, x] = heights[yBase + z, xBase + x];
            return block;
        }

        public void SetHeights(int xBase, int yBase, float[,] block)
        {
            CheckBlock(xBase, yBase, block.GetLength(1), block.GetLength(0));
            for (int z = 0; z < block.GetLength(0); z++)
                for (int x = 0; x < block.GetLength(1); x++)
                    heights[yBase + z, xBase + x] = Mathf.Clamp01(block[z, x]);
        }

        // Height at a point given in the terrain's own x and z, interpolated between samples.
        internal float Interpolate(float localX, float localZ)
        {
            float gx = Mathf.Clamp(localX / heightmapScale.x, 0, heightmapWidth - 1);
            float gz = Mathf.Clamp(localZ / heightmapScale.z, 0, heightmapHeight - 1);
            int x0 = Math.Min((int)gx, heightmapWidth - 2);
            int z0 = Math.Min((int)gz, heightmapHeight - 2);
            float tx = gx - x0;
            float tz = gz - z0;
            float near = heights[z0, x0] * (1 - tx) + heights[z0, x0 + 1] * tx;
            float far = heights[z0 + 1, x0] * (1 - tx) + heights[z0 + 1, x0 + 1] * tx;
            return (near * (1 - tz) + far * tz) * m_Size.y;
        }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;

        // The last terrain enabled.
        public static Terrain activeTerrain { get; private set; }

        void OnEnable()
        {
            activeTerrain = this;
        }

        void OnDisable()
        {
            if (activeTerrain == this)
                activeTerrain = null;
        }

        public Vector3 GetPosition()
        {
            return transform.position;
        }

        // The terrain's height at a world position, measured from the terrain's own position.
        public float SampleHeight(Vector3 worldPosition)
        {
            Vector3 local = worldPosition - GetPosition();
            return terrainData.Interpolate(local.x, local.z);
        }

        public void Flush()
        {
            Console.WriteLine("Terrain " + name + " flushed");
        }

        internal bool Covers(Vector3 worldPosition)
        {
            Vector3 local = worldPosition - GetPosition();
            return local.x >= 0 && local.z >= 0 && local.x <= terrainData.size.x && local.z <= terrainData.size.z;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        // Hits the highest terrain in the mask under a ray cast straight down; nothing else.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir.y >= 0 || !Mathf.Approximately(dir.x, 0) || !Mathf.Approximately(dir.z, 0))
                return false;
            bool found = false;
            foreach (Terrain terrain in Object.FindObjectsOfType(typeof(Terrain)))
            {
                if (!terrain.enabled || (layerMask & (1 << terrain.gameObject.layer)) == 0 || !terrain.Covers(origin))
                    continue;
                float height = terrain.GetPosition().y + terrain.SampleHeight(origin);
                float distance = origin.y - height;
                if (distance >= 0 && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    hitInfo.point = new Vector3(origin.x, height, origin.z);
                    hitInfo.distance = distance;
                    found = true;
                }
            }
            return found;
        }
    }
}
