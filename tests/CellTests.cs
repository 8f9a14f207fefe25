using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Cycles, cells, lots and terrain blending, through the designer's calls on
// the city scene: nodes placed on the terrain with NewMasterNode, joined with ConnectNodes.
public class CellTests : SceneTest
{
    const float roadWidth = 10;

    // A 3 x 3 grid of nodes 100 apart on the flat part of the terrain, its 12 roads, and a dead end
    // from the east middle node. grid[ix, iz] is the node at x = 120 + 100 ix, z = 120 + 100 iz.
    static CiDyNode[,] Grid(CityScene scene, out CiDyNode tip)
    {
        var grid = new CiDyNode[3, 3];
        for (int ix = 0; ix < 3; ix++)
            for (int iz = 0; iz < 3; iz++)
                grid[ix, iz] = Node(scene, 120 + 100 * ix, 120 + 100 * iz);
        for (int ix = 0; ix < 3; ix++)
            for (int iz = 0; iz < 3; iz++)
            {
                if (ix < 2)
                    Assert.True(scene.graph.ConnectNodes(grid[ix, iz], grid[ix + 1, iz], roadWidth, 5, 2));
                if (iz < 2)
                    Assert.True(scene.graph.ConnectNodes(grid[ix, iz], grid[ix, iz + 1], roadWidth, 5, 2));
            }
        tip = Node(scene, 400, 220);
        Assert.True(scene.graph.ConnectNodes(grid[2, 1], tip, roadWidth, 5, 2));
        return grid;
    }

    static CiDyNode Node(CityScene scene, float x, float z)
    {
        var p = new Vector3(x, 0, z);
        p.y = scene.terrain.SampleHeight(p);
        return scene.graph.NewMasterNode(p, 5);
    }

    // Signed area on the x-z plane, positive counter clockwise seen from above
    static float Area(List<Vector3> p)
    {
        return Enumerable.Range(0, p.Count).Sum(i => p[i].x * p[(i + 1) % p.Count].z - p[(i + 1) % p.Count].x * p[i].z) / 2;
    }

    static List<Vector3> Positions(List<CiDyNode> nodes) => nodes.Select(n => n.position).ToList();

    static string Names(IEnumerable<CiDyNode> nodes) => string.Join(",", nodes.Select(n => n.name).OrderBy(n => n));

    static int Count(GameObject holder, string name) => holder.transform.Cast<Transform>().Count(child => child.name == name);

    // Every point of the lots lies in the block: inside the cycle, at least half a road plus a
    // sidewalk away from each side (the cycles here are convex)
    static void AssertInsideBlock(CiDyCell cell, float inset)
    {
        List<Vector3> cycle = Positions(cell.cycleNodes);
        foreach (CiDyLot lot in cell.cidyLots)
            foreach (Vector3 p in lot.lotPrint)
                for (int j = 0; j < cycle.Count; j++)
                {
                    float t = 0, side = 0;
                    CiDyUtils.DistanceToLine(p, cycle[j], cycle[(j + 1) % cycle.Count], ref t, ref side);
                    // A counter clockwise cycle has its inside on the left: side negative
                    Assert.True(-side >= inset - 0.01f, cell.name + " lot at " + p);
                }
    }

    [Fact]
    public void FindCyclesReturnsTheFacesAndTheDeadEnd()
    {
        CityScene scene = CityScene.Build();
        CiDyNode[,] grid = Grid(scene, out CiDyNode tip);
        var links = scene.graph.masterGraph.Select(n => Names(n.adjacentNodes)).ToList();

        List<List<CiDyNode>> cycles = scene.graph.FindCycles();

        Assert.Equal(4, cycles.Count);
        var faces = from ix in new[] { 0, 1 } from iz in new[] { 0, 1 } select Names(new[] { grid[ix, iz], grid[ix + 1, iz], grid[ix + 1, iz + 1], grid[ix, iz + 1] });
        Assert.Equal(faces.OrderBy(f => f), cycles.Select(c => Names(c)).OrderBy(f => f));
        foreach (List<CiDyNode> cycle in cycles)
        {
            // In order around the face, counter clockwise seen from above, first not repeated
            Assert.Equal(10000, Area(Positions(cycle)), 0);
            for (int j = 0; j < cycle.Count; j++)
                Assert.Contains(cycle[(j + 1) % cycle.Count], cycle[j].adjacentNodes);
        }
        // The graph's nodes keep their links
        Assert.Equal(links, scene.graph.masterGraph.Select(n => Names(n.adjacentNodes)).ToList());

        // The dead end is a filament from its tip to the junction
        var filaments = new List<List<CiDyNode>>();
        CiDyMCB.ExtractCells(scene.graph.masterGraph, ref filaments);
        Assert.Equal(new[] { tip, grid[2, 1] }, Assert.Single(filaments));
    }

    [Fact]
    public void BridgesNestedBlocksAndSharedCornersAreSeparated()
    {
        // Squares a and b joined by a two-road bridge, a square inside a (not joined), a triangle
        // inside b hanging from its corner
        CityScene scene = CityScene.Build();
        CiDyGraph graph = scene.graph;
        CiDyNode[] a = { Node(scene, 100, 100), Node(scene, 220, 100), Node(scene, 220, 220), Node(scene, 100, 220) };
        CiDyNode[] inner = { Node(scene, 140, 140), Node(scene, 180, 140), Node(scene, 180, 180), Node(scene, 140, 180) };
        CiDyNode mid = Node(scene, 280, 160);
        CiDyNode[] b = { Node(scene, 340, 100), Node(scene, 460, 100), Node(scene, 460, 220), Node(scene, 340, 220) };
        CiDyNode[] tri = { Node(scene, 400, 130), Node(scene, 420, 180) };
        foreach (CiDyNode[] square in new[] { a, inner, b })
            for (int i = 0; i < 4; i++)
                Assert.True(graph.ConnectNodes(square[i], square[(i + 1) % 4], 8, 5, 2));
        Assert.True(graph.ConnectNodes(a[1], mid, 8, 5, 2));
        Assert.True(graph.ConnectNodes(mid, b[0], 8, 5, 2));
        Assert.True(graph.ConnectNodes(b[3], tri[0], 8, 5, 2));
        Assert.True(graph.ConnectNodes(tri[0], tri[1], 8, 5, 2));
        Assert.True(graph.ConnectNodes(tri[1], b[3], 8, 5, 2));

        List<List<CiDyNode>> cycles = graph.FindCycles();

        Assert.Equal(new[] { Names(a), Names(inner), Names(b), Names(new[] { b[3], tri[0], tri[1] }) }.OrderBy(f => f), cycles.Select(c => Names(c)).OrderBy(f => f));
        Assert.All(cycles, c => Assert.True(Area(Positions(c)) > 0));
        var filaments = new List<List<CiDyNode>>();
        CiDyMCB.ExtractCells(graph.masterGraph, ref filaments);
        List<CiDyNode> bridge = Assert.Single(filaments);
        Assert.Equal(Names(new[] { a[1], mid, b[0] }), Names(bridge));
        Assert.Equal(mid, bridge[1]);
    }

    // A block of fresh nodes w along x and d along z, counter clockwise (or clockwise) from (0, 0)
    static List<CiDyNode> Block(CiDyGraph graph, float w, float d, bool ccw, bool corners = false)
    {
        var points = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(w, 0, 0), new Vector3(w, 0, d), new Vector3(0, 0, d) };
        if (!ccw)
            points.Reverse();
        var block = new List<CiDyNode>();
        for (int i = 0; i < 4; i++)
        {
            block.Add(graph.NewNode("B" + i, points[i], i));
            block[i].isCorner = corners;
        }
        return block;
    }

    // Whether the side a-b lies on the outline of the block w x d at (0, 0), along one of its roads
    static bool OnRoad(Vector3 a, Vector3 b, float w, float d)
    {
        System.Func<float, float, bool> near = (u, v) => Mathf.Abs(u - v) < 0.01f;
        return (near(a.x, 0) && near(b.x, 0)) || (near(a.x, w) && near(b.x, w)) || (near(a.z, 0) && near(b.z, 0)) || (near(a.z, d) && near(b.z, d));
    }

    // Each lot lies in the block and touches a road; its road sides are no longer than lotWidth, its
    // other sides no longer than lotDepth. Returns the total area of the pieces.
    static float AssertLots(List<List<CiDyNode>> lots, float w, float d, bool green = false)
    {
        float total = 0;
        foreach (List<CiDyNode> lot in lots)
        {
            int roadSides = 0;
            for (int i = 0; i < lot.Count; i++)
            {
                Vector3 a = lot[i].position, b = lot[(i + 1) % lot.Count].position;
                Assert.InRange(a.x, -0.01f, w + 0.01f);
                Assert.InRange(a.z, -0.01f, d + 0.01f);
                bool road = OnRoad(a, b, w, d);
                if (road)
                    roadSides++;
                if (!green)
                    Assert.True(Vector3.Distance(a, b) <= (road ? 20 : 30) + 0.01f, "side " + a + " " + b);
            }
            Assert.Equal(green, roadSides == 0);
            total += Mathf.Abs(Area(Positions(lot)));
        }
        return total;
    }

    // The greenSpace forms: the pieces off the roads come back too, and with the lots make the block
    static void AssertGreen(List<List<CiDyNode>> lots, List<List<CiDyNode>> green, float w, float d)
    {
        Assert.NotEmpty(green);
        Assert.Equal(w * d, AssertLots(lots, w, d) + AssertLots(green, w, d, true), 1);
    }

    [Fact]
    public void SubdivideLotsKeepLotsOnTheRoadWithinWidthAndDepth()
    {
        CiDyGraph g = CityScene.Build().graph;
        foreach (bool ccw in new[] { true, false })
        {
            // SubdivideLots2, and the older SubdivideLots on a block whose nodes are marked as corners
            Assert.InRange(AssertLots(g.SubdivideLots2(Block(g, 100, 60, ccw), 20, 30), 100, 60), 1000, 6000.5f);
            Assert.InRange(AssertLots(g.SubdivideLots(Block(g, 100, 60, ccw, true), 20, 30), 100, 60), 1000, 6000.5f);

            var green = new List<List<CiDyNode>>();
            AssertGreen(g.SubdivideLots2(Block(g, 100, 100, ccw), 20, 30, ref green), green, 100, 100);
            AssertGreen(g.SubdivideLots(Block(g, 100, 100, ccw, true), 20, 30, ref green), green, 100, 100);
        }
    }

    // Each cell: a sidewalk per side between the road edge and the block, with its corner piece at
    // the side's first node, lots with buildings of the type, a path light and clutter per sidewalk,
    // and a stop sign at each corner of three or more roads
    static void AssertCell(CityScene scene, CiDyCell cell, string building, bool signs)
    {
        Assert.Equal(scene.graph.cellsHolder.transform, cell.transform.parent);
        List<Vector3> cycle = Positions(cell.cycleNodes);
        int n = cycle.Count;
        Assert.Equal(n, cell.sideWalkHolders.Length);
        for (int j = 0; j < n; j++)
        {
            Vector3[] strip = cell.sideWalkHolders[j].GetComponent<MeshFilter>().sharedMesh.vertices;
            Assert.True(strip.Length >= 4 && strip.Length % 2 == 0);
            foreach (Vector3 v in strip)
            {
                float t = 0, side = 0;
                CiDyUtils.DistanceToLine(v + cell.transform.position, cycle[j], cycle[(j + 1) % n], ref t, ref side);
                Assert.InRange(-side, roadWidth / 2 - 0.01f, roadWidth / 2 + cell.sideWalkWidth + 0.01f);
                Assert.InRange(t, 0, 1);
            }
            Transform corner = cell.sideWalkHolders[j].transform.Find("CornerWalk" + j);
            List<Vector3> outline = corner.GetComponent<MeshFilter>().sharedMesh.vertices.Select(v => v + cell.transform.position).ToList();
            Assert.InRange(Vector3.Distance(CiDyUtils.FindCentroid(outline), new Vector3(cycle[j].x, 0, cycle[j].z)), 1, roadWidth + 2 * cell.sideWalkWidth);
        }
        Assert.NotEmpty(cell.cidyLots);
        AssertInsideBlock(cell, roadWidth / 2 + cell.sideWalkWidth);
        Assert.All(cell.cidyLots, lot => Assert.Equal(building == null, lot.empty));
        Assert.Equal(building == null ? 0 : cell.cidyLots.Count, Count(cell.holder, building));
        Assert.Equal(n, Count(cell.holder, "PathLight(Clone)"));
        Assert.Equal(scene.graph.clutterObjectsPrefabs.Length > 0 ? n : 0, Count(cell.holder, "Bench(Clone)"));
        Assert.Equal(signs ? cell.cycleNodes.Count(c => c.adjacentNodes.Count >= 3) : 0, Count(cell.holder, "StopSign(Clone)"));
    }

    [Fact]
    public void UpdateCellsBuildsKeepsAndRemovesCells()
    {
        CityScene scene = CityScene.Build();
        CiDyGraph graph = scene.graph;
        CiDyNode[,] grid = Grid(scene, out CiDyNode tip);
        graph.buildingType = CiDyGraph.BuildingType.Industrial;

        graph.UpdateCells(graph.FindCycles());

        Assert.Equal(4, graph.cells.Count);
        Assert.Equal(4, graph.cellsHolder.transform.childCount);
        foreach (CiDyCell cell in graph.cells)
            AssertCell(scene, cell, "IndustrialBuilding(Clone)", true);

        // The same cycles again: the cells stay as they are
        var kept = graph.cells.ToList();
        var walks = kept.Select(c => c.sideWalkHolders[0]).ToList();
        graph.UpdateCells(graph.FindCycles());
        Assert.Equal(kept, graph.cells);
        Assert.All(walks, w => Assert.True(w != null));

        // Without the road from the centre northwards the two northern faces are one; the new cell
        // follows the graph's settings: no residential prefab (empty lots), no stop signs, no clutter
        graph.DestroyRoad(new CiDyEdge(grid[1, 1], grid[1, 2]).name);
        graph.buildingType = CiDyGraph.BuildingType.Residential;
        graph.residentialPrefabs = new GameObject[0];
        graph.clutterObjectsPrefabs = new GameObject[0];
        graph.useStopSigns = false;
        graph.UpdateCells(graph.FindCycles());

        Assert.Equal(3, graph.cells.Count);
        Assert.Equal(3, graph.cellsHolder.transform.childCount);
        foreach (CiDyCell cell in kept)
            Assert.Equal(cell.cycleNodes.Contains(grid[1, 2]), cell == null);
        CiDyCell merged = graph.cells.Single(c => !kept.Contains(c));
        Assert.Equal(6, merged.cycleNodes.Count);
        AssertCell(scene, merged, null, false);
    }

    [Fact]
    public void MovedNodeRebuildsTheCellsAroundIt()
    {
        CityScene scene = CityScene.Build();
        CiDyGraph graph = scene.graph;
        CiDyNode[,] grid = Grid(scene, out CiDyNode tip);
        graph.UpdateCells(graph.FindCycles());
        var walks = graph.cells.Select(c => c.sideWalkHolders[0]).ToList();
        CiDyNode moved = grid[0, 0];
        var to = new Vector3(105, 0, 112);
        to.y = scene.terrain.SampleHeight(to);

        Assert.True(graph.MovedNode(ref moved, to));

        for (int i = 0; i < 4; i++)
        {
            CiDyCell cell = graph.cells[i];
            int j = cell.cycleNodes.IndexOf(moved);
            // Only the cell with the moved node is rebuilt, around the node's new place
            Assert.Equal(j >= 0, walks[i] == null);
            if (j < 0)
                continue;
            AssertCell(scene, cell, "DownTownBuilding(Clone)", true);
        }
    }

    [Fact]
    public void CellGraphicsHideShowAndClear()
    {
        CityScene scene = CityScene.Build();
        CiDyGraph graph = scene.graph;
        Grid(scene, out CiDyNode tip);
        graph.UpdateCells(graph.FindCycles());
        var walks = graph.cells.SelectMany(c => c.sideWalkHolders).ToList();

        graph.DisableCellGraphics();
        Assert.All(walks, w => Assert.False(w.activeSelf));
        graph.EnableCellGraphics();
        Assert.All(walks, w => Assert.True(w.activeSelf));

        // ClearCells leaves no cell and keeps the roads
        var cells = graph.cells.ToList();
        graph.ClearCells();
        Assert.Empty(graph.cells);
        Assert.Equal(0, graph.cellsHolder.transform.childCount);
        Assert.All(cells, c => Assert.True(c == null));
        Assert.All(walks, w => Assert.True(w == null));
        Assert.Equal(13, graph.roads.Count);

        // ClearGraph with cells leaves no node, road, edge or cell
        graph.UpdateCells(graph.FindCycles());
        Assert.Equal(4, graph.cells.Count);
        graph.ClearGraph();
        Assert.Empty(graph.cells);
        Assert.Equal(0, graph.cellsHolder.transform.childCount);
        Assert.Empty(graph.masterGraph);
        Assert.Empty(graph.roads);
        Assert.Empty(graph.graphEdges);
        Assert.Equal(0, graph.boundaryHolder.transform.childCount);
    }

    // The centre of the middle quad of a strip mesh (road or sidewalk), in world space
    static Vector3 MiddleQuad(Mesh mesh, Vector3 offset)
    {
        Vector3[] v = mesh.vertices;
        int k = v.Length / 4 * 2 - 2;
        return (v[k] + v[k + 1] + v[k + 2] + v[k + 3]) / 4 + offset;
    }

    // The ground under p is the shape's height y, less zBuffer
    static void AssertGround(CityScene scene, Vector3 p, float y, string what)
    {
        float ground = scene.terrain.SampleHeight(p);
        Assert.True(Mathf.Abs(ground - (y - scene.graph.zBuffer)) < 0.05f, what + " at " + p + ": ground " + ground + ", shape " + y);
    }

    // The lot of the first cell farthest from its roads (out of their blend's reach)
    static void AssertLotGround(CityScene scene)
    {
        CiDyCell cell = scene.graph.cells[0];
        List<Vector3> cycle = Positions(cell.cycleNodes);
        System.Func<Vector3, float> roadDistance = p => Enumerable.Range(0, cycle.Count).Min(j => scene.graph.DistanceToLine(p, cycle[j], cycle[(j + 1) % cycle.Count]));
        Vector3 centre = cell.cidyLots.Select(l => CiDyUtils.FindCentroid(l.lotPrint, true)).OrderBy(roadDistance).Last();
        Assert.True(roadDistance(centre) > roadWidth / 2 + scene.graph.edgeOffset + scene.graph.smoothBorder);
        AssertGround(scene, centre, centre.y, "lot");
    }

    // The middle of each road, and each node
    static void AssertRoadGround(CityScene scene)
    {
        foreach (Vector3 middle in scene.graph.roads.Select(r => MiddleQuad(r.GetComponent<MeshFilter>().sharedMesh, Vector3.zero)))
            AssertGround(scene, middle, middle.y, "road");
    }

    static void AssertNodeGround(CityScene scene)
    {
        scene.graph.masterGraph.ForEach(node => AssertGround(scene, node.position, node.position.y, node.name));
    }

    [Fact]
    public void GrabbedHeightsAreRestored()
    {
        CityScene scene = CityScene.Build();
        TerrainData data = scene.terrain.terrainData;
        float[,] before = data.GetHeights(0, 0, 257, 257);
        scene.graph.GrabOriginalHeights();
        data.SetHeights(20, 130, new float[40, 90]);

        scene.graph.RestoreOriginalTerrainHeights();

        Assert.Equal(before, data.GetHeights(0, 0, 257, 257));
    }

    [Fact]
    public void BlendTerrainBringsTheGroundToTheCity()
    {
        CityScene scene = CityScene.Build();
        CiDyGraph graph = scene.graph;
        Grid(scene, out CiDyNode tip);
        graph.UpdateCells(graph.FindCycles());
        // A node just placed, with no road yet: it has nothing to blend but counts as a step
        CiDyNode lone = Node(scene, 150, 420);
        // A deeper cut than the default, so that the ground is seen to move
        graph.zBuffer = 1;
        var away = new Vector3(700, 0, 300);
        float awayHeight = scene.terrain.SampleHeight(away);

        IEnumerator blend = graph.BlendTerrain();
        var progress = new List<float>();
        while (blend.MoveNext())
            progress.Add(scene.designer.blendProgress);

        // One step per cell, road and node, its progress rising to 100
        Assert.Equal(4 + 13 + 11, progress.Count);
        Assert.Equal(progress.OrderBy(p => p), progress);
        Assert.Equal(100, progress.Last());
        AssertLotGround(scene);
        AssertRoadGround(scene);
        graph.masterGraph.Remove(lone);
        AssertNodeGround(scene);
        Assert.Equal(awayHeight, scene.terrain.SampleHeight(away));
        Assert.Equal(lone.position.y, scene.terrain.SampleHeight(lone.position), 3);
    }

    [Fact]
    public void BlendStepByStep()
    {
        CityScene scene = CityScene.Build();
        CiDyGraph graph = scene.graph;
        Grid(scene, out CiDyNode tip);
        graph.UpdateCells(graph.FindCycles());
        graph.zBuffer = 1;

        Assert.Equal(4 + 13 + 10, graph.CalculateBlendTime());
        Assert.Equal(13 + 10, graph.BlendCells());
        AssertLotGround(scene);
        CiDyCell cell = graph.cells[0];
        Vector3 walk = MiddleQuad(cell.sideWalkHolders[0].GetComponent<MeshFilter>().sharedMesh, cell.transform.position);
        AssertGround(scene, walk, walk.y, "sidewalk");
        // The corner at node 1 (the last sidewalk, ending at node 0, comes after corner 0)
        List<Vector3> corner = cell.sideWalkHolders[1].transform.Find("CornerWalk1").GetComponent<MeshFilter>().sharedMesh.vertices.Select(v => v + cell.transform.position).ToList();
        AssertGround(scene, CiDyUtils.FindCentroid(corner), corner[0].y, "corner");

        Assert.Equal(10, graph.BlendRoads());
        AssertRoadGround(scene);
        Assert.Equal(0, graph.BlendNodes());
        AssertNodeGround(scene);
        graph.FlushTerrain();
    }
}
