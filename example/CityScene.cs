using System;
using System.Collections.Generic;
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

    // A point on the terrain, where the designer clicks
    public Vector3 Ground(float x, float z)
    {
        Vector3 point = new Vector3(x, 0, z);
        point.y = terrain.SampleHeight(point) + terrain.GetPosition().y;
        return point;
    }

    // The designer's click on the terrain: a new node where the spacing rule allows it
    CiDyNode Click(float x, float z)
    {
        Vector3 point = Ground(x, z);
        if (!graph.NodePlacement(point))
        {
            Console.WriteLine("City: no node at " + point + ", too close to another");
            return null;
        }
        CiDyNode node = graph.NewMasterNode(point, 5);
        Console.WriteLine("City: node " + node.name + " placed at " + node.position);
        return node;
    }

    void Connect(CiDyNode a, CiDyNode b)
    {
        bool built = graph.ConnectNodes(a, b, 10, 10, 2);
        Console.WriteLine("City: road " + a.name + "-" + b.name + (built ? " built, " + Points(new CiDyEdge(a, b).name) + " points" : " refused"));
    }

    int Points(string roadName)
    {
        GameObject road = graph.roads.Find(x => x.name == roadName);
        return road.GetComponent<MeshFilter>().sharedMesh.vertices.Length / 2;
    }

    public static void Run()
    {
        CityScene scene = Build();
        Engine.Frame();
        CiDyGraph graph = scene.graph;

        // Nodes around the hill, one click too close to another
        CiDyNode a = scene.Click(300, 300);
        CiDyNode b = scene.Click(300, 700);
        CiDyNode c = scene.Click(700, 700);
        CiDyNode d = scene.Click(700, 300);
        scene.Click(320, 320);

        // Roads between them; the one from e to f would cross a-b
        scene.Connect(a, b);
        scene.Connect(b, c);
        scene.Connect(c, d);
        scene.Connect(d, a);
        CiDyNode e = scene.Click(150, 500);
        CiDyNode f = scene.Click(450, 500);
        scene.Connect(e, f);
        scene.Connect(a, c);

        // The two nodes left without a road are removed again
        string removed = e.name + " and " + f.name;
        graph.DestroyMasterNode(e);
        graph.DestroyMasterNode(f);
        Console.WriteLine("City: nodes " + removed + " removed, " + graph.masterGraph.Count + " nodes left");

        // A road along knots from d, ending in a new node
        List<Vector3> knots = new List<Vector3> { d.position, scene.Ground(800, 200), scene.Ground(900, 250) };
        graph.CreateRoadFromKnots(d, knots, 10, 5, 10, 2);
        Console.WriteLine("City: road from knots to " + graph.masterGraph[graph.masterGraph.Count - 1].name + ", " + graph.roads.Count + " roads");

        // Move c, then try to move it onto b
        Vector3 target = scene.Ground(650, 750);
        Console.WriteLine("City: move " + c.name + " to " + target + (graph.MovedNode(ref c, target) ? " done" : " refused"));
        target = scene.Ground(320, 690);
        Console.WriteLine("City: move " + c.name + " to " + target + (graph.MovedNode(ref c, target) ? " done" : " refused"));

        // A path over the hill, from a to c, in each sampling mode
        foreach (CiDyGraph.HeightSample mode in Enum.GetValues(typeof(CiDyGraph.HeightSample)))
        {
            graph.sampleType = mode;
            List<Vector3> path = graph.PlotPath(a, c);
            float top = 0;
            foreach (Vector3 point in path)
                top = Mathf.Max(top, point.y);
            Console.WriteLine("City: path " + mode + " " + a.name + " to " + c.name + ", " + path.Count + " points, highest at y " + top.ToString("F1"));
        }

        // Node graphics and the debug lines of the graph
        graph.ChangeNodeScale(8);
        graph.DisableNodeGraphics();
        graph.EnableNodeGraphics();
        graph.drawEdges = true;
        graph.drawFilaments = true;
        graph.drawCycles = true;
        Console.WriteLine("City: " + graph.FindCycles().Count + " cycles, drawing the graph's debug lines");
        Engine.Frame();
        Console.WriteLine("City: " + graph.masterGraph.Count + " nodes, " + graph.graphEdges.Count + " edges, " + graph.roads.Count + " roads");

        CityBlocks.Run(scene);
    }
}
