using UnityEngine;

// The city designer's scene, as the engine would load it: a terrain with a hill on its height
// field (layer Terrain) and one object holding CiDyGraph and CiDyDesigner.
public class CityScene
{
    public Terrain terrain;
    public CiDyGraph graph;
    public CiDyDesigner designer;

    // The hill's top, in the middle of the terrain
    public static readonly Vector3 hillTop = new Vector3(500, 0, 500);

    public static CityScene Build()
    {
        var scene = new CityScene();
        var data = new TerrainData();
        data.heightmapResolution = 257;
        data.size = new Vector3(1000, 100, 1000);
        var heights = new float[257, 257];
        for (int z = 0; z < 257; z++)
        {
            for (int x = 0; x < 257; x++)
            {
                float dx = x * data.heightmapScale.x - hillTop.x;
                float dz = z * data.heightmapScale.z - hillTop.z;
                heights[z, x] = 0.1f + 0.3f * Mathf.Pow(2.718f, -(dx * dx + dz * dz) / (2 * 120f * 120f));
            }
        }
        data.SetHeights(0, 0, heights);

        var terrainObject = new GameObject("Terrain");
        terrainObject.layer = LayerMask.NameToLayer("Terrain");
        scene.terrain = terrainObject.AddComponent<Terrain>();
        scene.terrain.terrainData = data;

        var cityObject = new GameObject("CiDyGraph");
        scene.graph = cityObject.AddComponent<CiDyGraph>();
        scene.designer = cityObject.AddComponent<CiDyDesigner>();
        return scene;
    }

    public static void Run()
    {
        CityScene scene = Build();
        Engine.Frame();
        CityBlocks.Run(scene);
    }
}
