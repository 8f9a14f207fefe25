using System;
using System.Collections.Generic;
using UnityEngine;

// A Road between two CiDyNodes. It runs a smooth curve through its Knots from nodeA to nodeB, laid on
// the Terrain, and keeps its Mesh on the Road Object's MeshFilter in World Space: two vertices per
// curve point (left edge then right edge, width/2 either side), so vertices k, k+1, k+2, k+3 make
// the quad between two points.
public class CiDyRoad : MonoBehaviour
{
    public enum LaneType { OneLane, TwoLane, FourLane, SixLane };

    public LaneType laneType;
    public float width;
    public CiDyNode nodeA;
    public CiDyNode nodeB;

    // What we were built with, kept so the Road can be Replotted
    int segmentLength;
    int flattenAmount;
    GameObject roadObject;
    CiDyGraph graph;

    // Curve samples per Knot span, used to measure the curve before spacing its points
    const int spanSamples = 32;

    public void InitilizeRoad(List<Vector3> knots, float newWidth, int newSegmentLength, int newFlattenAmount, CiDyNode newNodeA, CiDyNode newNodeB, GameObject newRoadObject, CiDyGraph newGraph)
    {
        width = newWidth;
        segmentLength = newSegmentLength;
        flattenAmount = newFlattenAmount;
        nodeA = newNodeA;
        nodeB = newNodeB;
        roadObject = newRoadObject;
        graph = newGraph;

        ReplotRoad(knots);
    }

    // Build the Road again along new Knots
    public void ReplotRoad(List<Vector3> knots)
    {
        List<Vector3> points = PlotCurve(knots);

        // Lay the Road on the Terrain
        graph.ContourPathToTerrain(ref points);

        // Hold the ends at their Node's height, the nearer Node winning where they overlap
        for (int i = 0; i < points.Count; i++)
        {
            int fromEnd = points.Count - 1 - i;
            Vector3 point = points[i];
            if (i < flattenAmount && i <= fromEnd)
                point.y = nodeA.position.y;
            else if (fromEnd < flattenAmount)
                point.y = nodeB.position.y;
            points[i] = point;
        }

        BuildMesh(points);
        UpdateRoadNodes();
    }

    // Have both end Nodes rebuild their Intersection Meshes
    public void UpdateRoadNodes()
    {
        if (nodeA)
            nodeA.UpdateNodeMesh();
        if (nodeB)
            nodeB.UpdateNodeMesh();
    }

    // A Catmull-Rom Curve through the Knots from the first to the last, sampled about every
    // segmentLength along its length (at least its two ends). The Curve always runs from nodeA to nodeB.
    List<Vector3> PlotCurve(List<Vector3> knots)
    {
        List<Vector3> path = new List<Vector3>(knots);
        if (path.Count > 1 && nodeA != null && nodeB != null && FlatDistance(path[0], nodeB.position) < FlatDistance(path[0], nodeA.position))
            path.Reverse();

        List<Vector3> points = new List<Vector3>();
        if (path.Count < 2)
        {
            points.AddRange(path);
            return points;
        }

        // Sample the Curve finely and measure its length on the X-Z Plane
        List<Vector3> fine = new List<Vector3>();
        List<float> lengths = new List<float>();
        fine.Add(path[0]);
        lengths.Add(0);
        for (int i = 0; i < path.Count - 1; i++)
        {
            // Phantom Knots beyond the ends mirror their neighbours
            Vector3 p0 = i > 0 ? path[i - 1] : 2 * path[0] - path[1];
            Vector3 p1 = path[i];
            Vector3 p2 = path[i + 1];
            Vector3 p3 = i + 2 < path.Count ? path[i + 2] : 2 * path[i + 1] - path[i];
            for (int j = 1; j <= spanSamples; j++)
            {
                Vector3 next = CatmullRom(p0, p1, p2, p3, (float)j / spanSamples);
                lengths.Add(lengths[lengths.Count - 1] + FlatDistance(fine[fine.Count - 1], next));
                fine.Add(next);
            }
        }

        float total = lengths[lengths.Count - 1];
        int segments = Math.Max(1, (int)Math.Round(total / Math.Max(1, segmentLength)));

        // Pick points at even distances along the Curve
        int k = 0;
        for (int s = 0; s <= segments; s++)
        {
            float target = total * s / segments;
            while (k < lengths.Count - 2 && lengths[k + 1] < target)
                k++;
            float span = lengths[k + 1] - lengths[k];
            float t = span > 0 ? (target - lengths[k]) / span : 0;
            points.Add(Vector3.Lerp(fine[k], fine[k + 1], t));
        }

        points[0] = path[0];
        points[points.Count - 1] = path[path.Count - 1];
        return points;
    }

    // A point of the Catmull-Rom span from p1 (t 0) to p2 (t 1)
    Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float t2 = t * t;
        float t3 = t2 * t;
        return 0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t2 + (3 * p1 - p0 - 3 * p2 + p3) * t3);
    }

    float FlatDistance(Vector3 a, Vector3 b)
    {
        return Vector3.Distance(new Vector3(a.x, 0, a.z), new Vector3(b.x, 0, b.z));
    }

    // The Road Mesh: a left and a right vertex for each point, at width/2 across the Road's heading,
    // and two triangles between each pair of points, wound to face up
    void BuildMesh(List<Vector3> points)
    {
        Vector3[] vertices = new Vector3[points.Count * 2];
        for (int i = 0; i < points.Count; i++)
        {
            Vector3 prev = points[Math.Max(0, i - 1)];
            Vector3 next = points[Math.Min(points.Count - 1, i + 1)];
            Vector3 heading = new Vector3(next.x - prev.x, 0, next.z - prev.z).normalized;
            // Cross(up, heading) points to the right of the heading
            Vector3 right = Vector3.Cross(Vector3.up, heading).normalized;

            vertices[i * 2] = points[i] - right * (width / 2);
            vertices[i * 2 + 1] = points[i] + right * (width / 2);
        }

        int[] triangles = new int[Math.Max(0, points.Count - 1) * 6];
        for (int i = 0; i < points.Count - 1; i++)
        {
            int k = i * 2;
            triangles[i * 6] = k;
            triangles[i * 6 + 1] = k + 2;
            triangles[i * 6 + 2] = k + 1;
            triangles[i * 6 + 3] = k + 1;
            triangles[i * 6 + 4] = k + 2;
            triangles[i * 6 + 5] = k + 3;
        }

        Mesh roadMesh = new Mesh();
        roadMesh.name = roadObject.name;
        roadMesh.vertices = vertices;
        roadMesh.triangles = triangles;

        MeshFilter mFilter = roadObject.GetComponent<MeshFilter>();
        if (mFilter == null)
            mFilter = roadObject.AddComponent<MeshFilter>();
        if (roadObject.GetComponent<MeshRenderer>() == null)
            roadObject.AddComponent<MeshRenderer>();
        mFilter.sharedMesh = roadMesh;
    }
}
