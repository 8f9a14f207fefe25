using System.Collections.Generic;
using UnityEngine;

// A City Block inside a Cycle of the Graph
// The Block is the Cycle inset by each side Road's half width plus the SideWalk width. Around it one
// SideWalk strip per side (with a CornerWalk piece at each corner Node), and inside it the Lots of the
// Block, each with a Building of the Cell's type. Everything is a child of our holder.
public class CiDyCell : MonoBehaviour
{
    public enum BuildingType { Downtown, Industrial, Residential };

    public BuildingType buildingType;
    public GameObject holder;
    public List<CiDyNode> cycleNodes = new List<CiDyNode>();
    public List<CiDyLot> cidyLots = new List<CiDyLot>();
    public GameObject[] sideWalkHolders = new GameObject[0];
    public float sideWalkWidth = 4.0f;
    public float lotWidth = 20.0f;
    public float lotDepth = 30.0f;

    CiDyGraph graph;

    // Longest Quad of a SideWalk strip, so that each Quad fits in the Graph's blend window
    const float sideWalkSegment = 10.0f;

    public void SetGraph(CiDyGraph newGraph)
    {
        graph = newGraph;
    }

    // Take our Cycle of Nodes from the Graph and Build the Cell around it
    public void UpdateCellCycle(int index)
    {
        List<List<CiDyNode>> filaments = new List<List<CiDyNode>>();
        cycleNodes = new List<CiDyNode>(graph.ReturnCell(index, ref filaments));
        UpdateCell();
    }

    // Rebuild the Cell from the current Positions of its Nodes
    public void UpdateCell()
    {
        if (holder == null)
            holder = gameObject;

        ClearCell();

        int count = cycleNodes.Count;
        if (count < 3)
            return;

        // The Cell sits at the Centroid of its Cycle. Every Mesh is relative to this position
        List<Vector3> points = new List<Vector3>();
        for (int i = 0; i < count; i++)
        {
            points.Add(cycleNodes[i].position);
        }
        transform.position = CiDyUtils.FindCentroid(points, true);
        name = "Cell";
        for (int i = 0; i < count; i++)
        {
            name += cycleNodes[i].name;
        }

        // The inward Normal of each side (left of it for a Counter ClockWise Cycle) and its Road's half width
        float orientation = Mathf.Sign(SignedArea(points));
        Vector3[] normals = new Vector3[count];
        float[] roadOffsets = new float[count];
        float[] blockOffsets = new float[count];
        for (int j = 0; j < count; j++)
        {
            Vector3 side = points[(j + 1) % count] - points[j];
            normals[j] = new Vector3(-side.z, 0, side.x).normalized * orientation;
            roadOffsets[j] = RoadWidth(cycleNodes[j], cycleNodes[(j + 1) % count]) / 2;
            blockOffsets[j] = roadOffsets[j] + sideWalkWidth;
        }

        // Corners of the Block and of the Road edges, on the ground
        List<Vector3> blockCorners = new List<Vector3>();
        List<Vector3> roadCorners = new List<Vector3>();
        for (int j = 0; j < count; j++)
        {
            blockCorners.Add(OffsetCorner(points, normals, blockOffsets, j));
            roadCorners.Add(OffsetCorner(points, normals, roadOffsets, j));
        }
        graph.ContourPathToTerrain(ref blockCorners);
        graph.ContourPathToTerrain(ref roadCorners);

        sideWalkHolders = new GameObject[count];
        for (int j = 0; j < count; j++)
        {
            int next = (j + 1) % count;
            int prev = (j + count - 1) % count;
            GameObject sideWalk = NewPiece("SideWalk" + j, holder.transform);
            sideWalkHolders[j] = sideWalk;

            // The Strip runs along side j between the Road edge and the Block, in Pairs (Road side, Block side)
            int segments = Mathf.FloorToInt(Vector3.Distance(blockCorners[j], blockCorners[next]) / sideWalkSegment) + 1;
            List<Vector3> strip = new List<Vector3>();
            for (int k = 0; k <= segments; k++)
            {
                Vector3 inner = Vector3.Lerp(blockCorners[j], blockCorners[next], (float)k / segments);
                strip.Add(inner - normals[j] * sideWalkWidth);
                strip.Add(inner);
            }
            graph.ContourPathToTerrain(ref strip);
            sideWalk.GetComponent<MeshFilter>().sharedMesh = StripMesh(strip, "SideWalk" + j);

            // The Corner piece at Node j fills the gap between the Strips of sides j - 1 and j
            List<Vector3> corner = new List<Vector3>();
            corner.Add(blockCorners[j]);
            corner.Add(blockCorners[j] - normals[prev] * sideWalkWidth);
            corner.Add(roadCorners[j]);
            corner.Add(blockCorners[j] - normals[j] * sideWalkWidth);
            graph.ContourPathToTerrain(ref corner);
            GameObject cornerWalk = NewPiece("CornerWalk" + j, sideWalk.transform);
            cornerWalk.GetComponent<MeshFilter>().sharedMesh = OutlineMesh(corner, "CornerWalk" + j);

            // Street Furniture: a Path Light half way along the SideWalk, Clutter a quarter way along
            int half = segments / 2;
            Vector3 middle = (strip[2 * half] + strip[2 * half + 1]) / 2;
            Quaternion facingRoad = Quaternion.LookRotation(Flat(-normals[j]));
            if (graph.pathLightPrefab != null)
                Instantiate(graph.pathLightPrefab, middle, facingRoad, holder.transform);

            if (graph.clutterObjectsPrefabs.Length > 0)
            {
                int quarter = 2 * (segments / 4);
                Vector3 clutterPos = (strip[quarter] + strip[quarter + 1] + strip[quarter + 2] + strip[quarter + 3]) / 4;
                Instantiate(graph.clutterObjectsPrefabs[j % graph.clutterObjectsPrefabs.Length], clutterPos, facingRoad, holder.transform);
            }

            // A Stop Sign at each Corner whose Node is an Intersection of three or more Roads
            if (graph.useStopSigns && graph.stopSignPrefab != null && cycleNodes[j].adjacentNodes.Count >= 3)
            {
                Vector3 signPos = CiDyUtils.FindCentroid(corner, true);
                Instantiate(graph.stopSignPrefab, signPos, Quaternion.LookRotation(Flat(points[j] - signPos)), holder.transform);
            }
        }

        // The Block is cut into Lots. A Block turned inside out by wide Roads has no Lots
        if (SignedArea(blockCorners) * orientation <= 1.0f)
            return;

        List<CiDyNode> blockRegion = new List<CiDyNode>();
        for (int j = 0; j < count; j++)
        {
            blockRegion.Add(graph.NewNode("Lot" + j, blockCorners[j], j));
        }

        GameObject[] prefabs = graph.residentialPrefabs;
        if (buildingType == BuildingType.Downtown)
            prefabs = graph.downtownPrefabs;
        else if (buildingType == BuildingType.Industrial)
            prefabs = graph.industrialPrefabs;

        List<List<CiDyNode>> lots = graph.SubdivideLots2(blockRegion, lotWidth, lotDepth);
        for (int i = 0; i < lots.Count; i++)
        {
            CiDyLot lot = new CiDyLot();
            for (int k = 0; k < lots[i].Count; k++)
            {
                lot.lotPrint.Add(lots[i][k].position);
            }
            graph.ContourPathToTerrain(ref lot.lotPrint);
            cidyLots.Add(lot);

            // No Prefab for our type leaves the Lot empty
            lot.empty = prefabs == null || prefabs.Length == 0;
            if (lot.empty)
                continue;

            // The Building stands at the Lot's Centre and faces its Road
            Vector3 centre = CiDyUtils.FindCentroid(lot.lotPrint, true);
            Quaternion facing = Quaternion.identity;
            for (int k = 0; k < lots[i].Count; k++)
            {
                CiDyNode lotNode = lots[i][k];
                if (lotNode.roadAccess)
                {
                    facing = Quaternion.LookRotation(Flat((lotNode.position + lotNode.succNode.position) / 2 - centre));
                    break;
                }
            }
            Instantiate(prefabs[Random.Range(0, prefabs.Length)], centre, facing, holder.transform);
        }
    }

    // Hide our SideWalks
    public void DisableGraphic()
    {
        for (int i = 0; i < sideWalkHolders.Length; i++)
        {
            if (sideWalkHolders[i] != null)
                sideWalkHolders[i].SetActive(false);
        }
    }

    // Show our SideWalks
    public void EnableGraphic()
    {
        for (int i = 0; i < sideWalkHolders.Length; i++)
        {
            if (sideWalkHolders[i] != null)
                sideWalkHolders[i].SetActive(true);
        }
    }

    // Destroy what the Cell built last time
    void ClearCell()
    {
        foreach (Transform child in holder.transform)
        {
            DestroyImmediate(child.gameObject);
        }
        sideWalkHolders = new GameObject[0];
        cidyLots = new List<CiDyLot>();
    }

    // The Width of the Road between two Nodes, found by its Edge name
    float RoadWidth(CiDyNode a, CiDyNode b)
    {
        string roadName = new CiDyEdge(a, b).name;
        for (int i = 0; i < graph.roads.Count; i++)
        {
            if (graph.roads[i] != null && graph.roads[i].name == roadName)
            {
                CiDyRoad road = graph.roads[i].GetComponent<CiDyRoad>();
                if (road != null)
                    return road.width;
            }
        }
        return 0;
    }

    // Where the Lines of sides j - 1 and j meet once each is moved inwards by its offset
    static Vector3 OffsetCorner(List<Vector3> points, Vector3[] normals, float[] offsets, int j)
    {
        int count = points.Count;
        int prev = (j + count - 1) % count;
        Vector3 a = points[prev] + normals[prev] * offsets[prev];
        Vector3 da = points[j] - points[prev];
        Vector3 b = points[j] + normals[j] * offsets[j];
        Vector3 db = points[(j + 1) % count] - points[j];

        float denominator = da.x * db.z - da.z * db.x;
        Vector3 corner;
        // Sides in one Line: the Corner is straight in from the Node
        if (Mathf.Abs(denominator) < 0.001f * da.magnitude * db.magnitude)
        {
            corner = points[j] + (normals[prev] * offsets[prev] + normals[j] * offsets[j]) / 2;
        }
        else
        {
            float t = ((b.x - a.x) * db.z - (b.z - a.z) * db.x) / denominator;
            corner = a + da * t;
        }
        corner.y = points[j].y;
        return corner;
    }

    // A SideWalk Mesh relative to the Cell: Vertices k, k + 1, k + 2 and k + 3 make each Quad
    Mesh StripMesh(List<Vector3> strip, string meshName)
    {
        Mesh mesh = new Mesh();
        mesh.name = meshName;
        mesh.vertices = Relative(strip);
        int[] triangles = new int[(strip.Count / 2 - 1) * 6];
        for (int k = 0, t = 0; k + 3 < strip.Count; k += 2, t += 6)
        {
            triangles[t] = k;
            triangles[t + 1] = k + 2;
            triangles[t + 2] = k + 1;
            triangles[t + 3] = k + 1;
            triangles[t + 4] = k + 2;
            triangles[t + 5] = k + 3;
        }
        mesh.triangles = triangles;
        return mesh;
    }

    // A flat Mesh relative to the Cell whose Vertices are its Outline in order
    Mesh OutlineMesh(List<Vector3> outline, string meshName)
    {
        Mesh mesh = new Mesh();
        mesh.name = meshName;
        mesh.vertices = Relative(outline);
        int[] triangles = new int[(outline.Count - 2) * 3];
        for (int i = 1; i < outline.Count - 1; i++)
        {
            triangles[(i - 1) * 3] = 0;
            triangles[(i - 1) * 3 + 1] = i;
            triangles[(i - 1) * 3 + 2] = i + 1;
        }
        mesh.triangles = triangles;
        return mesh;
    }

    Vector3[] Relative(List<Vector3> worldPoints)
    {
        Vector3[] local = new Vector3[worldPoints.Count];
        for (int i = 0; i < worldPoints.Count; i++)
        {
            local[i] = worldPoints[i] - transform.position;
        }
        return local;
    }

    // A new Piece of the Cell at the Cell's position, with a Mesh to show
    GameObject NewPiece(string pieceName, Transform parent)
    {
        GameObject piece = new GameObject(pieceName);
        piece.transform.parent = parent;
        piece.transform.position = transform.position;
        piece.layer = holder.layer;
        piece.AddComponent<MeshFilter>();
        piece.AddComponent<MeshRenderer>();
        return piece;
    }

    static Vector3 Flat(Vector3 v)
    {
        v.y = 0;
        if (v == Vector3.zero)
            return Vector3.forward;
        return v;
    }

    // Twice the Area on the X-Z plane, positive for Counter ClockWise seen from above
    static float SignedArea(List<Vector3> points)
    {
        float area = 0;
        for (int i = 0; i < points.Count; i++)
        {
            Vector3 a = points[i];
            Vector3 b = points[(i + 1) % points.Count];
            area += a.x * b.z - b.x * a.z;
        }
        return area;
    }
}
