/*
 * Drives the city graph through the calls a designer's clicks make: placing nodes at sampled
 * terrain heights, connecting them with roads, building roads from knot lists, moving and
 * destroying nodes and roads, plotting paths over the terrain, and drawing debug lines. Each test
 * starts from a freshly built CityScene, so node names restart at V0 and an edge between V0 and V1
 * is named "V0V1". Helpers turn a road mesh into a centre line by averaging vertex pairs, measure
 * distances in the x-z plane only, and compare vectors within a tolerance. Refused calls are
 * checked by asserting that edges, roads, holder children and adjacency lists stay as they were.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The city designer's calls on nodes, roads and paths, on the CityScene terrain with its
// hill at (500, _, 500).
public class CityTests : SceneTest
{
    /// <summary>
    /// Road width given to ConnectNodes; each left/right vertex pair of a road mesh is expected to
    /// lie exactly this far apart in the x-z plane.
    /// </summary>
    const float Width = 10;
    /// <summary>
    /// Expected spacing between centre-line points; the step check accepts 80% to 120% of it, so 8
    /// to 12 units.
    /// </summary>
    const int Segment = 10;
    /// <summary>
    /// Centre-line points held at a node's height rather than the terrain's: with 2, line[1] and
    /// line[Count-2] carry the nodes' y, and terrain-following is checked only from index 2 to
    /// Count-3.
    /// </summary>
    const int Flatten = 2;

    /// <summary>
    /// xUnit makes a new instance for every test, so each test gets its own scene and an empty
    /// graph.
    /// </summary>
    readonly CityScene scene;

    // Built after SceneTest has emptied the scene
    public CityTests()
    {
        scene = CityScene.Build();
    }

    CiDyGraph Graph
    {
        get { return scene.graph; }
    }

    // The point on the terrain where the designer clicks
    Vector3 Ground(float x, float z)
    {
        Vector3 p = new Vector3(x, 0, z);
        // SampleHeight gives a height relative to the terrain's own position, so the terrain's
        // world y is added to get a world-space point.
        p.y = scene.terrain.SampleHeight(p) + scene.terrain.GetPosition().y;
        return p;
    }

    // A click that places a node where the spacing rule allows it
    CiDyNode Place(float x, float z)
    {
        Vector3 p = Ground(x, z);
        // Fails the test outright when the spacing rule rejects the spot, so every node returned
        // here is known to be legally placed.
        Assert.True(Graph.NodePlacement(p));
        return Graph.NewMasterNode(p, 5);
    }

    bool Connect(CiDyNode a, CiDyNode b, float width = Width)
    {
        return Graph.ConnectNodes(a, b, width, Segment, Flatten);
    }

    GameObject Road(CiDyNode a, CiDyNode b)
    {
        // A throwaway edge is built only for its name, which is also the name of the road
        // GameObject; a null result means no road carries that name.
        string name = new CiDyEdge(a, b).name;
        return Graph.roads.FirstOrDefault(r => r.name == name);
    }

    // The road's centre line: the middle of each left/right vertex pair
    static List<Vector3> Centre(GameObject road)
    {
        // Vertices are read as consecutive left/right pairs running from the first node's end to
        // the second's, so pair 0/1 gives line[0] at the start.
        Vector3[] v = road.GetComponent<MeshFilter>().sharedMesh.vertices;
        List<Vector3> line = new List<Vector3>();
        // Each step of two yields one centre point: a mesh of 2n vertices gives n points.
        for (int k = 0; k < v.Length; k += 2)
            line.Add((v[k] + v[k + 1]) / 2);
        return line;
    }

    static float Flat(Vector3 a, Vector3 b)
    {
        // Height is dropped so slope does not count: (0,0,0) and (3,5,4) are 5 apart here.
        return Vector3.Distance(new Vector3(a.x, 0, a.z), new Vector3(b.x, 0, b.z));
    }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        // The tolerance applies to the full 3D distance, so a height error counts as much as a
        // sideways one.
        Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + " got " + actual);
    }

    // The node's intersection outline in world space
    static List<Vector3> Outline(CiDyNode node)
    {
        // Mesh vertices are taken as offsets from the node's position.
        return node.mFilter.sharedMesh.vertices.Select(v => v + node.position).ToList();
    }

    [Fact]
    public void NodesKeepTheirSpacingAndTheirMarkersFollowTheGraphCalls()
    {
        CiDyNode v0 = Place(200, 200);
        // One unit inside nodeSpacing is refused, and one unit outside it is accepted on the next
        // line.
        Assert.False(Graph.NodePlacement(Ground(200, 200 + Graph.nodeSpacing - 1)));
        CiDyNode v1 = Place(200, 200 + Graph.nodeSpacing + 1);

        Assert.Equal(new[] { "V0", "V1" }, Graph.masterGraph.Select(n => n.name));
        foreach (CiDyNode node in new[] { v0, v1 })
        {
            // Each node's GameObject carries the node's name, sits under nodeHolder and stands at
            // the node's position.
            Assert.Equal(node.name, node.nodeObject.name);
            Assert.Same(Graph.nodeHolder.transform, node.nodeObject.transform.parent);
            Near(node.position, node.nodeObject.transform.position);
        }

        // Scale is applied uniformly to the node's graphic, not to its node object.
        Graph.ChangeNodeScale(3);
        Assert.Equal(Vector3.one * 3, v1.graphicTransform.localScale);
        Graph.DisableNodeGraphics();
        Assert.False(v0.graphicTransform.gameObject.activeSelf);
        Graph.EnableNodeGraphics();
        Assert.True(v0.graphicTransform.gameObject.activeSelf);
    }

    [Fact]
    public void ConnectNodesLaysAWideRoadOnTheTerrainAndLinksItsNodes()
    {
        CiDyNode a = Place(300, 350);
        CiDyNode b = Place(420, 480);

        Assert.True(Connect(a, b));

        GameObject road = Road(a, b);
        // Single also proves that no second edge was created for the same pair.
        Assert.Equal("V0V1", Graph.graphEdges.Single().name);
        Assert.Equal("V0V1", road.name);
        Assert.Same(Graph.boundaryHolder.transform, road.transform.parent);
        Assert.Contains(b, a.adjacentNodes);
        Assert.Contains(a, b.adjacentNodes);

        Vector3[] v = road.GetComponent<MeshFilter>().sharedMesh.vertices;
        // Every pair is Width apart to three decimals, so the road keeps its width along bends and
        // slopes.
        for (int k = 0; k < v.Length; k += 2)
            Assert.Equal(Width, Flat(v[k], v[k + 1]), 3);

        List<Vector3> line = Centre(road);
        Near(a.position, line[0]);
        Near(b.position, line[line.Count - 1]);
        // Flatten - 1 is 1: the second centre point already keeps a's height, and the
        // second-to-last keeps b's.
        Assert.Equal(a.position.y, line[Flatten - 1].y, 3);
        Assert.Equal(b.position.y, line[line.Count - Flatten].y, 3);
        for (int i = Flatten; i < line.Count - Flatten; i++)
            Assert.Equal(Ground(line[i].x, line[i].z).y, line[i].y, 3);
        // Zip pairs each point with the next and uses Flat as the result selector, which gives the
        // length of every step.
        Assert.All(line.Zip(line.Skip(1), Flat), step => Assert.InRange(step, Segment * 0.8f, Segment * 1.2f));

        // Both ends are covered by their node's intersection outline
        Assert.True(CiDyUtils.PointInsidePolygon(Outline(a), v[0]) && CiDyUtils.PointInsidePolygon(Outline(a), v[1]));
        Assert.True(CiDyUtils.PointInsidePolygon(Outline(b), v[v.Length - 1]) && CiDyUtils.PointInsidePolygon(Outline(b), v[v.Length - 2]));
    }

    [Fact]
    public void ConnectNodesRefusesWhatBreaksTheRulesAndLeavesTheEdgesAsTheyWere()
    {
        CiDyNode a = Place(300, 300);
        CiDyNode b = Place(300, 450);
        Assert.True(Connect(a, b));
        CiDyNode narrow = Place(352, 595);     // 10 degrees off a's road to b, seen from a
        CiDyNode lone = Place(352, 155);       // 10 degrees off b's road to a, seen from b
        CiDyNode left = Place(200, 375);
        CiDyNode right = Place(400, 375);      // left-right crosses a-b
        CiDyNode far1 = Place(800, 200);
        CiDyNode far2 = Place(800, 300);

        // Connecting an existing pair again in reverse order counts as a duplicate.
        Assert.False(Connect(b, a));
        Assert.False(Connect(a, narrow));
        Assert.False(Connect(lone, b));
        Assert.False(Connect(left, right));
        // Half the flat distance between the two nodes, roughly 50 here; a road this wide is
        // refused, and one 0.01 narrower is accepted at the end.
        float half = Vector3.Distance(far1.position, far2.position) / 2;
        Assert.False(Connect(far1, far2, half));

        // After the five refusals exactly the a-b road remains, in the graph, in the road list and
        // under the holder.
        Assert.Single(Graph.graphEdges);
        Assert.Single(Graph.roads);
        Assert.Equal(1, Graph.boundaryHolder.transform.childCount);
        Assert.Empty(left.adjacentNodes);
        Assert.Empty(narrow.adjacentNodes);
        Assert.Empty(lone.adjacentNodes);

        Assert.True(Connect(far1, far2, half - 0.01f));
    }

    [Fact]
    public void TheThreeKnotFormsBuildTheirRoadsAlongTheKnots()
    {
        List<Vector3> knots = new List<Vector3> { Ground(100, 600), Ground(160, 700), Ground(100, 800) };
        // The list-only form creates both end nodes, which become masterGraph[0] and [1] at the
        // first and last knots.
        Graph.CreateRoadFromKnots(knots, Width, 5, Segment, Flatten);
        CiDyNode start = Graph.masterGraph[0];
        CiDyNode end = Graph.masterGraph[1];
        Near(knots[0], start.position);
        Near(knots[2], end.position);

        List<Vector3> fromNode = new List<Vector3> { end.position, Ground(250, 850), Ground(350, 800) };
        // The form taking a node starts at that existing node and creates only the end node,
        // masterGraph[2].
        Graph.CreateRoadFromKnots(end, fromNode, Width, 5, Segment, Flatten);
        CiDyNode tip = Graph.masterGraph[2];
        Near(fromNode[2], tip.position);

        List<Vector3> between = new List<Vector3> { tip.position, Ground(300, 700), start.position };
        // The form taking two existing nodes reports success; repeating it with the ends swapped
        // is refused as a duplicate.
        Assert.True(Graph.CreateRoadFromKnots(tip, start, between, Width, 5, Segment, Flatten));
        Assert.False(Graph.CreateRoadFromKnots(start, tip, between, Width, 5, Segment, Flatten));

        Assert.Contains(end, start.adjacentNodes);
        Assert.Contains(tip, end.adjacentNodes);
        Assert.Contains(start, tip.adjacentNodes);
        Assert.Equal(3, Graph.roads.Count);

        // Each road is paired with the knots it was built from, in the same start-to-end order as
        // its centre line.
        var built = new[] { (Road(start, end), knots), (Road(end, tip), fromNode), (Road(tip, start), between) };
        foreach (var (road, along) in built)
        {
            List<Vector3> line = Centre(road);
            Near(along[0], line[0], 0.1f);
            Near(along[2], line[line.Count - 1], 0.1f);
            // Some centre point must lie within half a Segment (5 units) of the middle knot, so
            // the road bends through it rather than cutting straight across.
            Assert.True(line.Min(p => Flat(p, along[1])) < Segment / 2f, road.name + " misses its middle knot");
        }
    }

    [Fact]
    public void RoadsFromKnotsAreEdgesOfTheGraph()
    {
        Graph.CreateRoadFromKnots(new List<Vector3> { Ground(100, 600), Ground(100, 800) }, Width, 5, Segment, Flatten);
        CiDyNode start = Graph.masterGraph[0];
        CiDyNode end = Graph.masterGraph[1];
        Graph.CreateRoadFromKnots(end, new List<Vector3> { end.position, Ground(300, 800) }, Width, 5, Segment, Flatten);
        CiDyNode tip = Graph.masterGraph[2];

        // The crossing rule sees the road from knots
        Assert.False(Connect(Place(50, 700), Place(200, 700)));

        // Removing the other road unlinks its nodes, so the end node moves with its one road left
        Graph.DestroyRoad(new CiDyEdge(end, tip).name);
        Assert.Equal(new[] { start }, end.adjacentNodes);
        Assert.Empty(tip.adjacentNodes);
        // The node is passed by ref, so the call may hand back a different node object.
        Assert.True(Graph.MovedNode(ref end, Ground(120, 850)));
    }

    [Fact]
    public void MovedNodeMovesTheNodeItsObjectAndItsRoads()
    {
        CiDyNode a = Place(300, 300);
        CiDyNode b = Place(300, 500);
        CiDyNode c = Place(500, 300);
        Assert.True(Connect(a, b));
        Assert.True(Connect(c, a));

        Vector3 target = Ground(380, 620);
        Assert.True(Graph.MovedNode(ref b, target));

        Near(target, b.position);
        Near(target, b.nodeObject.transform.position);
        // The moved node's road is rebuilt: it still starts at a, ends at the target and follows
        // the terrain between its flattened ends.
        List<Vector3> line = Centre(Road(a, b));
        Near(a.position, line[0]);
        Near(target, line[line.Count - 1]);
        for (int i = Flatten; i < line.Count - Flatten; i++)
            Assert.Equal(Ground(line[i].x, line[i].z).y, line[i].y, 3);

        // The other road keeps its place
        Near(c.position, Centre(Road(a, c))[0]);
    }

    [Fact]
    public void MovedNodeRefusesMovesThatBreakTheRulesAndLeavesTheNodeWhereItWas()
    {
        CiDyNode a = Place(300, 300);
        CiDyNode b = Place(300, 500);
        CiDyNode c = Place(500, 300);
        CiDyNode d = Place(450, 400);
        CiDyNode e = Place(350, 700);
        Assert.True(Connect(a, b));
        Assert.True(Connect(a, c));
        Assert.True(Connect(d, e));
        // Position and mesh are snapshotted so each refused move can be checked against the
        // original state.
        Vector3 start = c.position;
        Vector3[] roadBefore = Road(a, c).GetComponent<MeshFilter>().sharedMesh.vertices;

        // Each key names the rule its target is meant to break; it becomes the failure message.
        var refused = new Dictionary<string, Vector3>
        {
            { "angle at a", Ground(330, 600) },
            { "spacing to d", Ground(490, 420) },
            { "path crosses a-b", Ground(200, 450) },
            { "new road crosses d-e", Ground(500, 600) },
        };
        foreach (var move in refused)
        {
            Assert.False(Graph.MovedNode(ref c, move.Value), move.Key);
            Near(start, c.position);
            Near(start, c.nodeObject.transform.position);
            // Assert.Equal on arrays compares element by element, so the road mesh must be left
            // untouched.
            Assert.Equal(roadBefore, Road(a, c).GetComponent<MeshFilter>().sharedMesh.vertices);
        }
    }

    [Fact]
    public void RemovingNodesRoadsAndTheGraphLeavesNothingOfThem()
    {
        CiDyNode a = Place(300, 300);
        CiDyNode b = Place(300, 500);
        CiDyNode c = Place(500, 300);
        CiDyNode d = Place(500, 500);
        Assert.True(Connect(a, b));
        Assert.True(Connect(a, c));
        Assert.True(Connect(c, d));
        GameObject ab = Road(a, b);
        GameObject nodeObject = a.nodeObject;

        // Removing a takes its node object and its two roads with it.
        Graph.DestroyMasterNode(a);
        Assert.DoesNotContain(Graph.masterGraph, n => n.name == "V0");
        // Unity's overloaded == treats destroyed objects as null, so references taken before the
        // removal compare equal to null.
        Assert.True(nodeObject == null && ab == null);
        Assert.Equal(new[] { "V2V3" }, Graph.graphEdges.Select(x => x.name));
        Assert.Equal(new[] { "V2V3" }, Graph.roads.Select(r => r.name));
        Assert.Empty(b.adjacentNodes);
        Assert.Equal(new[] { d }, c.adjacentNodes);
        // b lost its only road, so its intersection outline is gone
        Assert.Empty(b.mFilter.sharedMesh.vertices);

        // The name is built with d first, although the road was created as c-d.
        Graph.DestroyRoad(new CiDyEdge(d, c).name);
        Assert.Empty(Graph.graphEdges);
        Assert.Empty(Graph.roads);
        Assert.Equal(0, Graph.boundaryHolder.transform.childCount);
        Assert.Empty(c.adjacentNodes);
        Assert.Empty(d.adjacentNodes);

        Assert.True(Connect(c, d));
        Graph.CreateRoadFromKnots(new List<Vector3> { Ground(700, 700), Ground(800, 800) }, Width, 5, Segment, Flatten);
        // ClearGraph is called with roads from both ConnectNodes and knots present.
        Graph.ClearGraph();
        Assert.Empty(Graph.masterGraph);
        Assert.Empty(Graph.graphEdges);
        Assert.Empty(Graph.roads);
        Assert.Equal(0, Graph.nodeHolder.transform.childCount);
        Assert.Equal(0, Graph.boundaryHolder.transform.childCount);
        // Node naming restarts at V0 after a clear.
        Assert.Equal("V0", Graph.NewMasterNode(Ground(100, 100), 5).name);
    }

    [Theory]
    [InlineData(CiDyGraph.HeightSample.EvenElevation)]
    [InlineData(CiDyGraph.HeightSample.MinElevationDiff)]
    [InlineData(CiDyGraph.HeightSample.MinElevation)]
    public void PlotPathCrossesTheHillOnTheTerrain(CiDyGraph.HeightSample mode)
    {
        // The two nodes lie either side of the hill centred at x 500.
        CiDyNode west = Place(380, 500);
        CiDyNode east = Place(620, 500);
        Graph.sampleType = mode;

        List<Vector3> path = Graph.PlotPath(west, east);

        // More than two points means the path was not a straight join of its ends.
        Assert.True(path.Count > 2);
        Near(west.position, path[0]);
        Near(east.position, path[path.Count - 1]);
        foreach (Vector3 p in path)
            Assert.Equal(Ground(p.x, p.z).y, p.y, 3);
        // No gap larger than a few probe steps
        Assert.All(path.Zip(path.Skip(1), Flat), step => Assert.True(step <= 4 * Graph.fovRange, "gap " + step));

        // Past the terrain's edge no probe hits: the path joins its two ends directly
        CiDyNode off1 = Graph.NewMasterNode(new Vector3(1200, 0, 500), 5);
        CiDyNode off2 = Graph.NewMasterNode(new Vector3(1300, 0, 500), 5);
        Assert.Equal(new[] { off1.position, off2.position }, Graph.PlotPath(off1, off2));
    }

    [Fact]
    public void ContourPathToTerrainDropsPointsOntoTheTerrain()
    {
        // One point is above the terrain, one below it, and one at the hill's centre.
        List<Vector3> path = new List<Vector3> { new Vector3(500, 0, 500), new Vector3(450, 200, 520), new Vector3(100, -20, 900) };

        Graph.ContourPathToTerrain(ref path);

        foreach (Vector3 p in path)
            Near(Ground(p.x, p.z), p);
        // Only heights change: x values and the order of points are kept.
        Assert.Equal(new[] { 500f, 450f, 100f }, path.Select(p => p.x));
    }

    [Fact]
    public void LateUpdateDrawsEachEdgeFilamentAndCycle()
    {
        CiDyNode a = Place(300, 300);
        CiDyNode b = Place(300, 500);
        CiDyNode c = Place(500, 500);
        CiDyNode d = Place(500, 300);
        CiDyNode tail = Place(700, 300);
        // A square a-b-c-d-a with a tail d-tail hanging off d.
        Assert.True(Connect(a, b) && Connect(b, c) && Connect(c, d) && Connect(d, a) && Connect(d, tail));
        // Cycles are computed before the frame so the test knows which sides the blue lines must
        // follow.
        List<List<CiDyNode>> cycles = Graph.FindCycles();
        Graph.drawEdges = true;
        Graph.drawFilaments = true;
        Graph.drawCycles = true;

        // Console output is captured, and restored in finally so a failing frame does not leave it
        // redirected.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Engine.Frame();
        }
        finally
        {
            Console.SetOut(console);
        }

        // Lines are split on '\n' and any trailing '\r' is stripped, so both line-ending styles
        // match.
        List<string> lines = output.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToList();
        // Expected text of one drawn line: "Line <from> - <to> <colour>".
        Func<CiDyNode, CiDyNode, string, string> line = (p, q, color) => "Line " + p.position + " - " + q.position + " " + color;
        foreach (CiDyEdge edge in Graph.graphEdges)
            Assert.Contains(line(edge.v1, edge.v2, "green"), lines);
        // Five edges and exactly five green lines: one per edge.
        Assert.Equal(5, lines.Count(l => l.EndsWith(" green")));

        // The square is one cycle, drawn side by side back to its first node; d-tail is a filament
        List<CiDyNode> cycle = Assert.Single(cycles);
        for (int i = 0; i < cycle.Count; i++)
            Assert.Contains(line(cycle[i], cycle[(i + 1) % cycle.Count], "blue"), lines);
        // The filament may be drawn in either direction.
        Assert.Contains(lines, l => l == line(d, tail, "white") || l == line(tail, d, "white"));
    }
}
