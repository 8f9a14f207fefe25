using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/* CiDyGraph is the core of the CiDyFramework.
    This handles creating the graph layout including Node Creation, Road Creation, and storing Graph data
    Also this script contains the functions to create city lots, various scoring operations for
    the CiDyMCB Minimum Cycle basis to generate new cells and place the CiDyCell Scripts on the respective cells
    It also contains functions to generate height data and blend it to the existing terrain.
*/

[Serializable]
public class CiDyGraph : MonoBehaviour
{
    // Enum For the Different Zoning Types
    public enum BuildingType { Downtown, Industrial, Residential };

    // Our Layer Masks for Raycasting
    public LayerMask roadMask;
    public LayerMask roadMask2;
    public LayerMask cellMask;
    public bool drawCycles;
    public bool drawEdges;
    public bool drawFilaments;

    // Our Graph is made up of Edges
    [HideInInspector]
    public List<CiDyEdge> graphEdges = new List<CiDyEdge>(0);

    // Our Graph is also made up of roads (GameObjects containing a CiDyRoad Script).
    public List<GameObject> roads = new List<GameObject>(0);

    // Our Master Graph Nodes
    [HideInInspector]
    [SerializeField]
    public List<CiDyNode> masterGraph = new List<CiDyNode>(0);

    // Our Cycles of the Master Graph
    List<List<CiDyNode>> cycles = new List<List<CiDyNode>>(0);

    // Our Graph Holders to help organize our Objects
    public GameObject cellsHolder;
    public GameObject boundaryHolder;
    public GameObject secondaryRdHolder;
    public GameObject nodeHolder;

    // Our Node Prefab for creating new Nodes
    public GameObject nodePrefab;

    // Our Cell List for all of our Cells
    public List<CiDyCell> cells = new List<CiDyCell>(0);

    // Our CiDyDesigner Script that generates our CiDyGraph
    CiDyDesigner designer;

    public GameObject pathLightPrefab;
    public GameObject stopSignPrefab;

    // Our GameObject & RayCast for Mouse Click
    GameObject curGameObject;
    RaycastHit hit;

    // Count of Nodes
    public int nodeCount = 0;
    public int nodeCount2 = 0;

    // Our Node Placement Variables
    public float nodeSpacing = 50.0f;
    public float intersectionAngleLimit = 20.0f;

    public GameObject[] downtownPrefabs = new GameObject[0];
    public GameObject[] industrialPrefabs = new GameObject[0];
    public GameObject[] residentialPrefabs = new GameObject[0];
    public GameObject[] clutterObjectsPrefabs = new GameObject[0];
    public bool useStopSigns = true;

    //For blending terrain
    [SerializeField]
    [HideInInspector]
    public float[] originalHeights;
    public BuildingType buildingType;
    public Terrain terrain;

    // Width and Height of Heightmap
    public int hmWidth;
    public int hmHeight;
    public int radius = 11;
    public float zBuffer = 0.08f;
    public float edgeOffset = 4;
    public float smoothBorder = 6;
    public float blendProgress = 0.0f;
    public int totalProblems = 0;
    private int curProblems = 0;

    //For generating terrain
    int dSample = 20;
    public float fovRange = 2.5f;
    public int nSample = 20;
    public float devAngle = 45.0f;
    float dSnap = 5.0f;
    public float slopeHeight = 1000;
    public HeightSample sampleType;
    public enum HeightSample { EvenElevation, MinElevationDiff, MinElevation };
    RaycastHit sampleHit;

    // Get a Reference to our Mask for RayCasting Purposes
    public string terrainTag = "Terrain";
    public string cellTag = "Cell";
    public string roadTag = "Road";
    public string nodeTag = "Node";

    List<List<CiDyNode>> filaments = new List<List<CiDyNode>>(0);
    List<List<CiDyNode>> cycleFilaments = new List<List<CiDyNode>>(0);

    List<List<CiDyNode>> curCycleEdges = new List<List<CiDyNode>>(0);
    float lotDeviance = 0.5f;

    #region TestingStuff
    List<List<List<CiDyNode>>> regions = new List<List<List<CiDyNode>>>(0);
    #endregion

    [HideInInspector]
    public List<List<CiDyNode>> runtimeCycles = new List<List<CiDyNode>>();

    // Initilize our Graph and Make Sure we have the Appropriate Data and Variables
    void Awake()
    {
        InitilizeGraph();
    }

    /// <summary>
    /// Layer masks come from layers named after the tag strings. roadMask selects the terrain layer
    /// and is the mask used by every downward terrain raycast.
    /// </summary>
    public void InitilizeGraph()
    {
        // If we don't have a masterGraph
        if (masterGraph == null)
            masterGraph = new List<CiDyNode>(0);

        // Layer Masks for Ray Casting Against Collisions on Each Respective Layer to Ignore Our Cells when Placing Nodes/Roads
        roadMask = 1 << LayerMask.NameToLayer(terrainTag);
        roadMask2 = 1 << LayerMask.NameToLayer(roadTag);
        cellMask = 1 << LayerMask.NameToLayer(cellTag);

        // If Our Graph Holders don't Exist - Create them - Holders for things help us organize our graph gameObjects nicely
        if (boundaryHolder == null)
            CreateGraphHolders();

        // Empty prefab arrays are filled from Resources. Arrays set in the inspector are kept.
        if (downtownPrefabs.Length == 0)
            downtownPrefabs = Resources.LoadAll("CiDyResources/DownTownPrefabs", typeof(GameObject)).Cast<GameObject>().ToArray();

        if (industrialPrefabs.Length == 0)
            industrialPrefabs = Resources.LoadAll("CiDyResources/IndustrialPrefabs", typeof(GameObject)).Cast<GameObject>().ToArray();

        if (residentialPrefabs.Length == 0)
            residentialPrefabs = Resources.LoadAll("CiDyResources/ResidentialPrefabs", typeof(GameObject)).Cast<GameObject>().ToArray();

        if (clutterObjectsPrefabs.Length == 0)
            clutterObjectsPrefabs = Resources.LoadAll("CiDyResources/ClutterPrefabs", typeof(GameObject)).Cast<GameObject>().ToArray();

        if (pathLightPrefab == null)
            pathLightPrefab = Resources.Load("CiDyResources/PathLight", typeof(GameObject)) as GameObject;

        if (stopSignPrefab == null)
            stopSignPrefab = Resources.Load("CiDyResources/StopSign", typeof(GameObject)) as GameObject;

        // Always takes the active terrain, replacing any terrain assigned in the inspector.
        terrain = Terrain.activeTerrain;

        if (originalHeights == null)
            originalHeights = new float[0];
    }

    // Create our Graph Holders
    public void CreateGraphHolders()
    {
        cellsHolder = new GameObject("CellsHolder");
        cellsHolder.transform.parent = transform;
        cellsHolder.transform.position = transform.position;

        boundaryHolder = new GameObject("RoadHolder");
        boundaryHolder.transform.parent = transform;
        boundaryHolder.transform.position = transform.position;

        secondaryRdHolder = new GameObject("SecondaryRoads");
        secondaryRdHolder.transform.parent = transform;
        secondaryRdHolder.transform.position = transform.position;

        nodeHolder = new GameObject("NodeHolder");
        nodeHolder.transform.parent = transform;
        nodeHolder.transform.position = transform.position;

        nodePrefab = Resources.Load("CiDyResources/NodePrefab", typeof(GameObject)) as GameObject;
    }

    /// <summary>
    /// Debug lines are drawn only in the Scene view. Region outlines follow succNode, so every
    /// region node needs a successor.
    /// </summary>
    void LateUpdate()
    {
        // Debug Some Gizmos to Visualize the Graph with Edges and Cycles
        if (drawEdges)
        {
            if (graphEdges.Count > 0)
            {
                for (int i = 0; i < graphEdges.Count; i++)
                {
                    CiDyEdge tmpEdge = graphEdges[i];
                    Debug.DrawLine(tmpEdge.v1.position, tmpEdge.v2.position, Color.green);
                }
            }

            if (drawFilaments)
            {

                if (filaments.Count > 0)
                {
                    for (int i = 0; i < filaments.Count; i++)
                    {
                        List<CiDyNode> filament = filaments[i];
                        for (int j = 0; j < filament.Count - 1; j++)
                        {
                            CiDyNode fil1 = filament[j];
                            CiDyNode fil2 = filament[j + 1];

                            Debug.DrawLine(fil1.position, fil2.position, Color.white);
                        }
                    }

                }

                if (cycleFilaments.Count > 0)
                {
                    for (int i = 0; i < cycleFilaments.Count; i++)
                    {
                        List<CiDyNode> cycleFil = cycleFilaments[i];
                        for (int j = 0; j < cycleFil.Count - 1; j++)
                        {
                            Debug.DrawLine(cycleFil[j].position, cycleFil[j + 1].position, Color.red);
                        }
                    }
                }
            }

            if (regions.Count > 0)
            {
                for (int i = 0; i < regions.Count; i++)
                {
                    List<List<CiDyNode>> region = regions[i];
                    for (int j = 0; j < region.Count; j++)
                    {
                        List<CiDyNode> regour = region[j];
                        for (int k = 0; k < regour.Count; k++)
                        {
                            CiDyNode n1 = regour[k];
                            CiDyNode n2 = n1.succNode;
                            Debug.DrawLine(n1.position, n2.position, Color.blue);
                        }
                    }
                }

            }
        }

        if (cycles.Count > 0 && drawCycles)
        {
            for (int i = 0; i < cycles.Count; i++)
            {
                List<CiDyNode> cycle = cycles[i];

                for (int j = 0; j < cycle.Count; j++)
                {
                    Debug.DrawLine(cycle[j].position, cycle[(j + 1) % cycle.Count].position, Color.blue);
                }
            }
        }
    }

    // Grab the CiDyDesigner After it's Created
    public void GrabDesigner(CiDyDesigner newDesigner)
    {
        designer = newDesigner;
    }

    // Finds Cycles in the Graph
    // Calls the CiDyMCB class to Find Cycles
    public List<List<CiDyNode>> FindCycles()
    {
        filaments = new List<List<CiDyNode>>();
        cycles = CiDyMCB.ExtractCells(masterGraph, ref filaments);
        return cycles;
    }

    // Finds Master Nodes via a Compare Name and a set of Clone Nodes
    public CiDyNode FindMasterNode(CiDyNode cloneNode)
    {
        for (int i = 0; i < masterGraph.Count; i++)
        {
            if (masterGraph[i].name == cloneNode.name)
                return masterGraph[i];
        }
        return null;
    }

    /// <summary>
    /// Looks for three consecutive names matching the start of origCycle and replaces that cycle
    /// with a copy of newCycle.
    /// </summary>
    void FindCycleIndex(ref List<CiDyNode> origCycle, ref List<CiDyNode> newCycle, ref List<List<CiDyNode>> oldCycles)
    {
        bool hasFound = false;
        for (int i = 0; i < oldCycles.Count; i++)
        {
            List<CiDyNode> tmpCycle = oldCycles[i];
            for (int j = 0; j < tmpCycle.Count; j++)
            {
                CiDyNode n1 = tmpCycle[j];
                if (n1.name == origCycle[0].name)
                {
                    j += 1;
                    if (tmpCycle[j].name == origCycle[1].name)
                    {
                        j += 1;
                        if (tmpCycle[j].name == origCycle[2].name)
                        {
                            oldCycles[i] = new List<CiDyNode>(newCycle);
                            hasFound = true;
                            break;
                        }
                    }
                }
            }

            if (hasFound)
                break;
        }
    }

    // Compares Sets of Edges to new Filament Edges to see if we already have a Cell with that same set of Edges
    bool IsCycleEdge(CiDyEdge testEdge, List<List<CiDyNode>> cycleEdges)
    {
        // Edges are closed, so the last node of each set pairs with the first. Matches are found
        // by comparing edge names.
        for (int i = 0; i < cycleEdges.Count; i++)
        {
            List<CiDyNode> edgeSet = cycleEdges[i];
            for (int j = 0; j < edgeSet.Count; j++)
            {
                CiDyNode edge1 = edgeSet[j];
                CiDyNode edge2 = null;
                if (j == edgeSet.Count - 1)
                    edge2 = edgeSet[0];
                else
                    edge2 = edgeSet[j + 1];

                CiDyEdge tmpEdge = new CiDyEdge(edge1, edge2);
                if (testEdge.name == tmpEdge.name)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // Depreciated
    // This is used to test if we already have an existing cell with the set edges in our Cycles Edge List
    // and therefore combine the two lists (retraverse it in the oldCycle direction)
    bool SameCycle(ref int dir, CiDyNode lastNode, CiDyNode clockWise, CiDyNode counterWise, List<List<CiDyNode>> cycleEdges, List<CiDyNode> filament, ref List<CiDyNode> finalCycle, ref List<CiDyNode> origCycle)
    {
        for (int i = 0; i < cycleEdges.Count; i++)
        {
            List<CiDyNode> curCycle = cycleEdges[i];

            bool foundlast = false;
            bool foundCW = false;
            bool foundCCW = false;
            for (int j = 0; j < curCycle.Count; j++)
            {
                CiDyNode curNode = curCycle[j];

                if (curNode.name == lastNode.name && !foundlast)
                {
                    foundlast = true;
                    CiDyNode nxtNode = null;
                    if (j == curCycle.Count - 1)
                        nxtNode = curCycle[0];
                    else
                        nxtNode = curCycle[j + 1];

                    if (nxtNode.name == counterWise.name)
                        dir = 1;
                    else if (nxtNode.name == clockWise.name)
                        dir = 2;
                }

                if (curNode.name == counterWise.name)
                    foundCCW = true;

                if (curNode.name == clockWise.name)
                    foundCW = true;
            }

            if (foundCW && foundCCW && dir == 2)
            {
                origCycle = new List<CiDyNode>(curCycle);

                finalCycle = new List<CiDyNode>(curCycle);

                return true;
            }
        }
        return false;
    }

    void ShowCycle(List<CiDyNode> cycle)
    {
        for (int i = 0; i < cycle.Count; i++)
        {
        }
    }

    // Add Filament to our Cycle if we Encounter it
    void AddFilamentToCycle(List<CiDyNode> cycle, List<CiDyNode> filament)
    {
        filament.Reverse();

        CiDyNode curNode = FindMasterNode(filament[0]);
        CiDyNode nxtNode = null;
        for (int i = 0; i < cycle.Count; i++)
        {
            if (cycle[i].name == curNode.name)
            {
                int j = i + 1;
                // A single-edge filament ending at a dead end is inserted as an out-and-back:
                // cycle node, tip, cycle node.
                if (filament.Count == 2 && filament[1].adjacentNodes.Count <= 1)
                {
                    cycle.Insert(j, filament[1]);
                    j++;
                    cycle.Insert(j, curNode);
                    j++;
                    break;
                }
                else
                    nxtNode = FindMasterNode(filament[1]);

                cycle.Insert(j, nxtNode);
                j++;

                CiDyNode nextLeft = GetLeftMost(curNode, nxtNode);

                bool run = true;

                while (run)
                {
                    if (nextLeft != null)
                    {
                        if (nextLeft.name != curNode.name)
                        {
                            if (nextLeft.adjacentNodes.Count <= 1)
                            {
                                cycle.Insert(j, nextLeft);
                                j++;
                                cycle.Insert(j, nxtNode);
                                j++;
                                nextLeft = GetLeftMost(nextLeft, nxtNode);
                            }
                            else
                            {
                                CiDyNode tmpNode = nxtNode;
                                nxtNode = nextLeft;
                                cycle.Insert(j, nxtNode);
                                j++;
                                nextLeft = GetLeftMost(tmpNode, nxtNode);
                            }
                        }
                        else
                        {
                            // We've made a cycle
                            run = false;
                            cycle.Insert(j, curNode);
                            j++;
                            return;
                        }
                    }
                    else
                    {
                        if (nxtNode.adjacentNodes.Count <= 1)
                        {
                            // nxtNode is a dead end: turn back to its only neighbour.
                            nextLeft = nxtNode.adjacentNodes[0];
                        }
                        else
                        {
                            Debug.LogError("Cur Node Adj Count > 1 But we still have no nxtNode???");
                            run = false;
                            break;
                        }

                    }
                }

            }
        }
    }

    // Get LeftMost Node to help with Extracting Cycles from our Graph
    CiDyNode GetLeftMost(CiDyNode srcNode, CiDyNode fwdNode)
    {
        CiDyNode finalNode = null;
        float dotNess = Mathf.Infinity;
        int finalIndex = -1;

        Vector3 fWrd = fwdNode.position - srcNode.position;
        // Cross(up, forward) gives the horizontal vector to the right of the direction of travel.
        Vector3 crs = Vector3.Cross(Vector3.up, fWrd);

        if (fwdNode.adjacentNodes.Count != 1)
        {
            for (int j = 0; j < fwdNode.adjacentNodes.Count; j++)
            {
                CiDyNode tmpFNode = fwdNode.adjacentNodes[j];
                if (tmpFNode.name != srcNode.name)
                {
                    Vector3 bSide = tmpFNode.position - fwdNode.position;

                    float diff = Vector3.Angle(bSide, fWrd);
                    float dot = Mathf.Sign(Vector3.Dot(bSide, crs));

                    float dotNess2 = diff;
                    if (dot < 0f)
                        dotNess2 = 360f - dotNess2;

                    if (dotNess > dotNess2)
                    {
                        finalIndex = j;
                        dotNess = dotNess2;
                    }
                }
            }
            if (finalIndex != -1)
            {
                finalNode = fwdNode.adjacentNodes[finalIndex];
                return finalNode;
            }
        }

        Debug.Log("No Counter ClockWise Found for " + fwdNode.name);

        return null;
    }

    /// <summary>
    /// Finds the neighbours of srcNode whose edges belong to the current cycle edges. counterWise
    /// is the highest-angle match and clockWise is the lowest-angle match that differs from it.
    /// Returns false unless both are found.
    /// </summary>
    bool GetCycleEdges(CiDyNode srcNode, CiDyNode fwdNode, ref CiDyNode clockWise, ref CiDyNode counterWise)
    {
        // First Find our ClockWise Most Node.
        Vector3 fWrd = fwdNode.position - srcNode.position;
        Vector3 crs = Vector3.Cross(Vector3.up, fWrd);

        List<CiDyNode> curAngleList = new List<CiDyNode>();

        for (int i = 0; i < srcNode.adjacentNodes.Count; i++)
        {
            CiDyNode tmpNode = srcNode.adjacentNodes[i];
            if (tmpNode.name == fwdNode.name)
            {
                continue;
            }
            // Convert our candidate to a Vector and Normalize.  This gives the direction the node is from our CurrentNode  
            Vector3 candidateDir = (tmpNode.position - srcNode.position).normalized;

            float diff = Vector3.Angle(candidateDir, fWrd);
            float dot = Mathf.Sign(Vector3.Dot(candidateDir, crs));
            float dotNess = diff;
            if (dot < 0f)
            {
                dotNess = 360f - dotNess;
            }

            tmpNode.Angle = dotNess;

            curAngleList.Add(tmpNode);
        }

        // Angles are written onto the nodes themselves, so this ordering is valid only until
        // another call overwrites Angle.
        curAngleList = curAngleList.OrderBy(x => x.Angle).ToList();

        for (int i = curAngleList.Count - 1; i >= 0; i--)
        {
            CiDyEdge tmpEdge = new CiDyEdge(srcNode, curAngleList[i]);
            if (IsCycleEdge(tmpEdge, curCycleEdges))
            {
                counterWise = curAngleList[i];
                break;
            }
        }

        for (int i = 0; i < curAngleList.Count; i++)
        {
            CiDyEdge tmpEdge = new CiDyEdge(srcNode, curAngleList[i]);
            if (IsCycleEdge(tmpEdge, curCycleEdges))
            {
                if (curAngleList[i].name != counterWise.name)
                {
                    clockWise = curAngleList[i];
                    break;
                }
            }
        }

        if (clockWise != null && counterWise != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Among srcNode's other neighbours whose edge is in curCycleEdges, returns the one with the
    /// smallest 0..360 turn score, or null.
    /// </summary>
    public CiDyNode GetClockWiseMost(CiDyNode srcNode, CiDyNode fwdNode)
    {
        CiDyNode finalNode = null;
        float dotNess = Mathf.Infinity;
        int finalIndex = -1;

        Vector3 fWrd = fwdNode.position - srcNode.position;
        Vector3 crs = Vector3.Cross(Vector3.up, fWrd);

        for (int j = 0; j < srcNode.adjacentNodes.Count; j++)
        {
            CiDyNode tmpFNode = srcNode.adjacentNodes[j];
            if (tmpFNode.name == fwdNode.name)
            {
                continue;
            }

            // Convert our candidate to a Vector and Normalize.  This gives the direction the node is from our CurrentNode  
            Vector3 candidateDir = (tmpFNode.position - srcNode.position).normalized;

            float diff = Vector3.Angle(candidateDir, fWrd);
            float dot = Mathf.Sign(Vector3.Dot(candidateDir, crs));
            float dotNess2 = diff;
            if (dot < 0f)
                dotNess2 = 360f - dotNess2;

            if (dotNess > dotNess2)
            {
                CiDyEdge tmpEdge = new CiDyEdge(srcNode, tmpFNode);
                if (IsCycleEdge(tmpEdge, curCycleEdges))
                {
                    finalIndex = j;
                    dotNess = dotNess2;
                }
            }
        }

        if (finalIndex != -1)
        {
            finalNode = srcNode.adjacentNodes[finalIndex];
            return finalNode;
        }

        return null;
    }

    /// <summary>
    /// Returns the neighbour with the largest turn score whose edge is in curCycleEdges, or null.
    /// </summary>
    CiDyNode GetCounterClockWiseMost(CiDyNode srcNode, CiDyNode fwdNode)
    {
        CiDyNode finalNode = null;
        float dotNess = 0;
        int finalIndex = -1;

        Vector3 fWrd = fwdNode.position - srcNode.position;
        Vector3 crs = Vector3.Cross(Vector3.up, fWrd);

        if (srcNode.adjacentNodes.Count != 1)
        {
            for (int j = 0; j < srcNode.adjacentNodes.Count; j++)
            {
                CiDyNode tmpFNode = srcNode.adjacentNodes[j];
                if (tmpFNode.name != fwdNode.name)
                {
                    //Convert our candidate to Vector.  This gives the direction the node is from our CurrentNode
                    Vector3 curBSide = tmpFNode.position - srcNode.position;

                    float diff = Vector3.Angle(curBSide, fWrd);
                    float dot = Mathf.Sign(Vector3.Dot(curBSide, crs));

                    float dotNess2 = diff;
                    if (dot < 0f)
                        dotNess2 = 360f - dotNess2;

                    Debug.Log("CounterClockWise " + tmpFNode.name + " Angle = " + dotNess2);
                    if (dotNess < dotNess2)
                    {
                        CiDyEdge tmpEdge = new CiDyEdge(srcNode, tmpFNode);
                        if (IsCycleEdge(tmpEdge, curCycleEdges))
                        {
                            finalIndex = j;
                            dotNess = dotNess2;
                        }
                    }
                }
            }

            if (finalIndex != -1)
            {
                finalNode = srcNode.adjacentNodes[finalIndex];
                return finalNode;
            }
        }

        Debug.Log("No Counter ClockWise Found for " + srcNode.name);

        return null;
    }
    // Return a Cycle of Nodes from a specified cell index which equals the index of our Cycle List
    // Which is a list of all the graphs minimum cycle basis.
    public List<CiDyNode> ReturnCell (int CellInt, ref List<List<CiDyNode>> filaments)
    {
        return runtimeCycles [CellInt]; 
    }

    // Add a new Edge to our List of Graph Edges
    public void AddEdge(CiDyEdge newEdge)
    {
        CiDyEdge foundEdge = graphEdges.Find(x => x.name == newEdge.name);
        if (foundEdge == null)
        {
            newEdge.ConnectNodes();
            graphEdges.Add(newEdge);
        }
    }

    // Remove an Old Edge
    public void RemoveEdge(CiDyEdge oldEdge)
    {
        for (int i = 0; i < graphEdges.Count; i++)
        {
            if (graphEdges[i].name == oldEdge.name)
            {
                graphEdges.RemoveAt(i);
                break;
            }
        }
    }

    // Add a New Road to our List of roadgameObjects
    public void AddRoad(GameObject newRoad)
    {
        roads.Add(newRoad);
        newRoad.transform.parent = boundaryHolder.transform;
    }

    // Remove an Old Road
    public void RemoveRoad(string oldRoad)
    {
        for (int i = 0; i < roads.Count; i++)
        {
            if (roads[i].name == oldRoad)
            {
                DestroyImmediate(roads[i]);
                roads.RemoveAt(i);
                break;
            }
        }
    }

    // Destroy the road gameObject and remove it's Edge from GraphEdges
    public void DestroyRoad(string oldRoad)
    {
        RemoveRoad(oldRoad);

        for (int i = 0; i < graphEdges.Count; i++)
        {
            CiDyEdge curEdge = graphEdges[i];
            if (curEdge.name == oldRoad)
            {
                curEdge.SeperateEdge();
                graphEdges.RemoveAt(i);
                break;
            }
        }
    }

    // Check if Vector3 is the Same Vector3
    public bool SameVector3s(Vector3 v1, Vector3 v2)
    {
        if (Mathf.Approximately(v1.x, v2.x))
        {
            if (Mathf.Approximately(v1.y, v2.y))
            {
                if (Mathf.Approximately(v1.z, v2.z))
                {
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }
        else
            return false;
    }

    // Test a New Node Placement based on the rules of our Graph
    // Used when the Terrain has been clicked to see if we have a valid position to create a new node
    public bool NodePlacement(Vector3 hitPoint)
    {
        for (int i = 0; i < masterGraph.Count; i++)
        {
            CiDyNode tmpNode = masterGraph[i];

            // If the Node isn't within NodeSpacing of any other node we have a valid node placement
            float tmpDist = Vector3.Distance(tmpNode.position, hitPoint);

            if (tmpDist <= nodeSpacing)
            {
                Debug.LogWarning("Node " + tmpNode.name + " " + tmpNode.position + " Is too Close " + hitPoint);

                return false;
            }
        }

        return true;
    }

    // Test Moving a CiDyNode upon an (Editor/Runtime) Update of the Node's Position in the Inspector
    public bool NodePlacement(ref CiDyNode moveNode, Vector3 hitPoint)
    {
        // Seperate our Node Placement from our Angle Check
        if (moveNode.adjacentNodes.Count >= 2)
        {
            if (NodeAngleTest(ref moveNode, hitPoint))
            {
                Debug.LogWarning("Node move Exceeds Intersection Angle limit");
                return false;
            }
        }

        for (int i = 0; i < masterGraph.Count; i++)
        {
            CiDyNode tmpNode = masterGraph[i];

            // We don't Care about the Node we're testing as it's going to move
            if (tmpNode.name == moveNode.name)
                continue;

            // Otherwise, check all other graph nodes to make sure we don't move to close to them
            float tmpDist = Vector3.Distance(tmpNode.position, hitPoint);

            if (tmpDist <= nodeSpacing)
            {
                Debug.LogWarning("Node Is too Close to " + tmpNode.name + " Dist: " + tmpDist);

                return false;
            }
        }

        return true;
    }

    // Test Angles Across an Edge based on new Node Placement - Use Intersection Angle Limit to Determine our Cutoff Angle
    public bool NodeAngleTest(ref CiDyNode testNode, CiDyNode newNode)
    {
        // Loop Through the AdjacentNodes of our Node and Angle Test against our Potential New Node
        for (int i = 0; i < testNode.adjacentNodes.Count; i++)
        {
            CiDyNode testNode2 = testNode.adjacentNodes[i];

            // Node AdjNode Candidate Direction
            Vector3 curNodeDir = (testNode2.position - testNode.position).normalized;

            // Graph Node-to-Node Candidate Direction
            Vector3 tListDir = (newNode.position - testNode.position).normalized;

            // Calculate the Angles between the Normals of our Edge Nodes and Candidates
            float tmpAngle = Vector3.Angle(curNodeDir, tListDir);

            // If tmpAngle is less than our Angle Limit
            if (tmpAngle < intersectionAngleLimit)
            {
                return true;
            }
        }

        // We still have to Check if the New Node already has adjacent Nodes, otherwise they can 
        // exceed AngleLimits by the creation of a new Node
        if (newNode.adjacentNodes.Count >= 1)
        {
            for (int i = 0; i < newNode.adjacentNodes.Count; i++)
            {
                CiDyNode newNode2 = newNode.adjacentNodes[i];

                // Node AdjNode Candidate Direction
                Vector3 curNodeDir = (newNode2.position - newNode.position).normalized;

                // Graph Node-to-Node Candidate Direction
                Vector3 tListDir = (testNode.position - newNode.position).normalized;

                // Calculate the Angles between the Normals of our Edge Nodes and Candidates
                float tmpAngle = Vector3.Angle(curNodeDir, tListDir);
                // If tmpAngle is less than our Angle Limit
                if (tmpAngle < intersectionAngleLimit)
                {
                    return true;
                }
            }
        }

        return false;
    }

    // Node Angle Test - Moving Node
    public bool NodeAngleTest(ref CiDyNode testNode, Vector3 newPos)
    {
        int index = testNode.adjacentNodes.Count - 1;

        if (index > 0)
        {
            for (int i = 0; i < testNode.adjacentNodes.Count; i++)
            {
                CiDyNode adjNode = testNode.adjacentNodes[i];
                // We only want to Test Nodes who's Respective Nodes have > 2 AdjNodes
                // I.E. Are we going to create intersection on our adjacent node
                if (adjNode.adjacentNodes.Count > 1)
                {
                    if (AngleTest(adjNode, testNode, newPos))
                        return true;
                }

                CiDyNode nextAdjNode = null;
                // Index our Node Cycle at the Appropriate Spot so we cycle from Last to First
                if (i == index)
                    nextAdjNode = testNode.adjacentNodes[0];
                else
                    nextAdjNode = testNode.adjacentNodes[i + 1];

                // AdjNode Candidate Direction
                Vector3 curNodeDir = (adjNode.position - newPos).normalized;

                // Graph Node-to-Node Candidate Direction
                Vector3 tListDir = (nextAdjNode.position - newPos).normalized;

                // Calculate the Angles between the Normals of our Edge Nodes and Candidates
                float tmpAngle = Vector3.Angle(curNodeDir, tListDir);

                // If tmpAngle is less than our Angle Limit
                if (tmpAngle < intersectionAngleLimit)
                {
                    return true;
                }
            }
        }
        if (index == 0)
        {
            if (testNode.adjacentNodes[0].adjacentNodes.Count > 1)
            {
                if (AngleTest(testNode.adjacentNodes[0], testNode, newPos))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when the direction from testNode to newPos comes within intersectionAngleLimit of any
    /// of testNode's other roads. The road back to oldNode is skipped because that road is the one
    /// being moved.
    /// </summary>
    bool AngleTest(CiDyNode testNode, CiDyNode oldNode, Vector3 newPos)
    {
        for (int i = 0; i < testNode.adjacentNodes.Count; i++)
        {
            CiDyNode tmpNode = testNode.adjacentNodes[i];

            if (tmpNode.name != oldNode.name)
            {
                // AdjNode Candidate Direction
                Vector3 curNodeDir = (tmpNode.position - testNode.position).normalized;

                // Graph Node-to-Node Candidate Direction
                Vector3 tListDir = (newPos - testNode.position).normalized;

                // Calculate the Angles between the Normals of our Edge Nodes and Candidates
                float tmpAngle = Vector3.Angle(curNodeDir, tListDir);

                // If tmpAngle is less than our Angle Limit
                if (tmpAngle < intersectionAngleLimit)
                {
                    return true;
                }
            }
        }

        return false;
    }

    // Test a new Edge against all Graph Edges for Intersections
    public bool EdgeIntersection(CiDyEdge newEdge)
    {
        Vector3 intersectionPoint = new Vector3(0, 0, 0);


        Vector3 testV1 = newEdge.v1.position;
        Vector3 testV2 = newEdge.v2.position;


        for (int i = 0; i < graphEdges.Count; i++)
        {
            CiDyEdge testEdge = graphEdges[i];


            Vector3 testV3 = testEdge.v1.position;
            Vector3 testV4 = testEdge.v2.position;

            // Edges that share an endpoint with the new edge are skipped. They meet at that node,
            // and a line test would report that meeting as a crossing.
            if (SameVector3s(testV3, testV1) || SameVector3s(testV3, testV2) || SameVector3s(testV4, testV1) || SameVector3s(testV4, testV2))
                continue;

            // Check if the Edge Vectors of the new Node intersect any edge vectors of the preexisting nodes
            if (CiDyUtils.LineIntersection(testEdge.v1.position, testEdge.v2.position, newEdge.v1.position, newEdge.v2.position, ref intersectionPoint))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same test as above, but against a caller-supplied edge list. CanMove uses it to exclude the
    /// moving node's own roads.
    /// </summary>
    public bool EdgeIntersection(CiDyEdge newEdge, List<CiDyEdge> tmpEdges)
    {
        Vector3 intersectionPoint = new Vector3(0, 0, 0);

        for (int i = 0; i < tmpEdges.Count; i++)
        {
            CiDyEdge testEdge = tmpEdges[i];
            if (SameVector3s(testEdge.v1.position, newEdge.v1.position) || SameVector3s(testEdge.v1.position, newEdge.v2.position) || SameVector3s(testEdge.v2.position, newEdge.v1.position) || SameVector3s(testEdge.v2.position, newEdge.v2.position))
                continue;

            if (CiDyUtils.LineIntersection(testEdge.v1.position, testEdge.v2.position, newEdge.v1.position, newEdge.v2.position, ref intersectionPoint))
            {
                return true;
            }
        }
        return false;
    }

    // Test for Duplicate Edges (Similar Edges)
    public bool DuplicateEdge(CiDyEdge testEdge)
    {
        for (int i = 0; i < graphEdges.Count; i++)
        {
            CiDyEdge compEdge = graphEdges[i];
            if (compEdge.name == testEdge.name)
            {
                return true;
            }
        }
        return false;
    }

    // Change Graph Node Scale for All Nodes
    public void ChangeNodeScale(float newScale)
    {
        for (int i = 0; i < masterGraph.Count; i++)
        {
            if (masterGraph[i] != null)
            {
                masterGraph[i].UpdateGraphicScale(newScale);
            }
        }
    }

    // Disable Graph Node Graphics - Hide our Nodes when we Don't Need them
    public void DisableNodeGraphics()
    {
        for (int i = 0; i < masterGraph.Count; i++)
        {
            masterGraph[i].DisableGraphic();
        }
    }

    // Enable Graph Node Graphics
    public void EnableNodeGraphics()
    {
        for (int i = 0; i < masterGraph.Count; i++)
        {
            masterGraph[i].EnableGraphic();
        }
    }

    // Hide Cell Graphics when we Don't Need them
    public void DisableCellGraphics()
    {
        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].DisableGraphic();
        }
    }

    // Enable Cell Graphics
    public void EnableCellGraphics()
    {
        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].EnableGraphic();
        }
    }

    // Create a new Master Node in the Graph with a World Representation
    public CiDyNode NewMasterNode(Vector3 position, float scale)
    {
        // Names come from nodeCount, so "V" + count identifies the node. Many lookups in this
        // class compare names instead of references.
        GameObject nodeObject = Instantiate(nodePrefab, position, Quaternion.identity);
        nodeObject.name = "V" + nodeCount;
        // Nodes are ScriptableObjects, so they are created with CreateInstance instead of new.
        CiDyNode newNode = ScriptableObject.CreateInstance<CiDyNode>();
        newNode.Init(nodeObject.name, position, this, nodeCount, nodeObject);
        masterGraph.Add(newNode);
        newNode.nodeObject.transform.parent = nodeHolder.transform;
        newNode.UpdateGraphicScale(scale);
        newNode.graphicTransform.gameObject.tag = nodeTag;
        newNode.graphicTransform.gameObject.layer = LayerMask.NameToLayer(nodeTag);
        nodeCount++;
        return newNode;
    }

    // Create a new Node with an existing World Representation
    public CiDyNode NewNode(string newName, Vector3 position, int nodeCount2, GameObject worldRep)
    {
        Debug.Log("New Node " + newName + " pos: " + position + " nodeCount: " + nodeCount2 + " WorldRep: " + worldRep.name);
        CiDyNode newNode = ScriptableObject.CreateInstance<CiDyNode>();
        newNode.Init(newName, position, this, nodeCount2, worldRep);
        return newNode;
    }

    // Create a new Node without a World Representation
    public CiDyNode NewNode(string newName, Vector3 position, int newCount)
    {
        CiDyNode newNode = ScriptableObject.CreateInstance<CiDyNode>();
        newNode.Init(newName, position, this, newCount);
        return newNode;
    }

    // Connect two Nodes with a new Road if the Graph Rules allow it
    public bool ConnectNodes(CiDyNode nodeA, CiDyNode nodeB, float roadWidth, int roadSegmentLength, int flattenAmount)
    {
        CiDyEdge newEdge = new CiDyEdge(nodeA, nodeB);
        if (DuplicateEdge(newEdge))
        {
            Debug.Log("Duplicate Edge!");
            return false;
        }

        float nodeDist = Vector3.Distance(nodeA.position, nodeB.position);
        // Endpoints must be more than two road widths apart. Example: roadWidth 10 needs a
        // distance above 20.
        if (nodeDist <= roadWidth * 2)
        {
            Debug.Log("Nodes are closer than roadWidth will Allow.");
            return false;
        }

        if (NodeAngleTest(ref nodeA, nodeB))
        {
            Debug.Log("Angle Test Failed");
            return false;
        }

        if (EdgeIntersection(newEdge))
            return false;

        // The edge is added only after every rejection test has passed, so a refused connection
        // leaves graphEdges unchanged.
        AddEdge(newEdge);

        // Create the Road Points between both Nodes
        List<Vector3> roadPoints = new List<Vector3>();
        // Four control points at 0, 0.25, 0.75 and 1 of the way from A to B. Example: A at x 0 and
        // B at x 100 give x 0, 25, 75, 100.
        Vector3 midPoint = (nodeA.position + nodeB.position) / 2;
        roadPoints.Add(nodeA.position);
        roadPoints.Add((nodeA.position + midPoint) / 2);
        roadPoints.Add((midPoint + nodeB.position) / 2);
        roadPoints.Add(nodeB.position);

        GameObject roadObject = new GameObject(newEdge.name);
        roadObject.transform.parent = boundaryHolder.transform;
        roadObject.tag = roadTag;
        roadObject.layer = LayerMask.NameToLayer(roadTag);
        CiDyRoad newRoad = roadObject.AddComponent<CiDyRoad>();
        newRoad.InitilizeRoad(roadPoints, roadWidth, roadSegmentLength, flattenAmount, nodeA, nodeB, roadObject, this);
        AddRoad(roadObject);
        return true;
    }

    // Create a Road from an existing Node along the Knots, ending in a new Node
    public void CreateRoadFromKnots(CiDyNode nodeA, List<Vector3> knots, float roadWidth, float nodeScale, int roadSegmentLength, int flattenAmount)
    {
        Debug.Log("Creating Knots");
        // Only a new end node is created.
        CiDyNode endNode = NewMasterNode(knots[knots.Count - 1], nodeScale);
        CiDyEdge newEdge = new CiDyEdge(nodeA, endNode);
        AddEdge(newEdge);
        GameObject roadObject = new GameObject(newEdge.name);
        roadObject.transform.parent = boundaryHolder.transform;
        roadObject.tag = roadTag;
        roadObject.layer = LayerMask.NameToLayer(roadTag);
        CiDyRoad newRoad = roadObject.AddComponent<CiDyRoad>();
        newRoad.InitilizeRoad(knots, roadWidth, roadSegmentLength, flattenAmount, nodeA, endNode, roadObject, this);
        AddRoad(roadObject);
    }

    // Create a Road between two existing Nodes along the Knots
    public bool CreateRoadFromKnots(CiDyNode nodeA, CiDyNode nodeB, List<Vector3> knots, float roadWidth, float nodeScale, int roadSegmentLength, int flattenAmount)
    {
        Debug.Log("Creating Knots");
        CiDyEdge newEdge = new CiDyEdge(nodeA, nodeB);
        if (DuplicateEdge(newEdge))
        {
            Debug.Log("Duplicate Edge!");
            return false;
        }
        AddEdge(newEdge);
        GameObject roadObject = new GameObject(newEdge.name);
        roadObject.transform.parent = boundaryHolder.transform;
        roadObject.tag = roadTag;
        roadObject.layer = LayerMask.NameToLayer(roadTag);
        CiDyRoad newRoad = roadObject.AddComponent<CiDyRoad>();
        newRoad.InitilizeRoad(knots, roadWidth, roadSegmentLength, flattenAmount, nodeA, nodeB, roadObject, this);
        AddRoad(roadObject);
        return true;
    }

    // Create a Road along the Knots with new Nodes at both ends
    public void CreateRoadFromKnots(List<Vector3> knots, float roadWidth, float nodeScale, int roadSegmentLength, int flattenAmount)
    {
        Debug.Log("Creating Knots");
        CiDyNode startNode = NewMasterNode(knots[0], nodeScale);
        CiDyNode endNode = NewMasterNode(knots[knots.Count - 1], nodeScale);
        CiDyEdge newEdge = new CiDyEdge(startNode, endNode);
        AddEdge(newEdge);
        GameObject roadObject = new GameObject(newEdge.name);
        roadObject.transform.parent = boundaryHolder.transform;
        roadObject.tag = roadTag;
        roadObject.layer = LayerMask.NameToLayer(roadTag);
        CiDyRoad newRoad = roadObject.AddComponent<CiDyRoad>();
        newRoad.InitilizeRoad(knots, roadWidth, roadSegmentLength, flattenAmount, startNode, endNode, roadObject, this);
        AddRoad(roadObject);
    }

    // Project each Path Point onto the Terrain Surface
    public void ContourPathToTerrain(ref List<Vector3> path)
    {
        for (int i = 0; i < path.Count; i++)
        {
            Vector3 rayStart = path[i] + Vector3.up * 1000;
            if (Physics.Raycast(rayStart, Vector3.down, out hit, Mathf.Infinity, roadMask))
            {
                path[i] = new Vector3(path[i].x, hit.point.y, path[i].z);
            }
        }
    }

    // Mechanism to update our Terrain with the Blended Mesh of our Graph Nodes, Edges, and Cells. Uses Raycasting
    // In our Graph to create Object Hight Fields and Blends them to our Terrain Height Fields
    public IEnumerator BlendTerrain()
    {	
		if (terrain != null) {

			// Check to See if we have our Heights of our Original Terrain Stored
			if (originalHeights.Length == 0) {
				Debug.Log ("Graph doesn't have any stored Heights. Storing Heights Before Blend");
				GrabOriginalHeights ();
			}

			blendProgress = 0;

			// Reset Our Terrain Back to it's Original Heights
			RestoreOriginalTerrainHeights ();

			// This local hides the field of the same name. Progress here does not reset the field
			// used by CalculateBlendTime.
			int totalProblems = (masterGraph.Count + roads.Count + cells.Count);
			int curProblems = totalProblems;

			if (cells.Count > 0) {
				for (int i = 0; i < cells.Count; i++) {
					for (int j = 0; j < cells [i].cidyLots.Count; j++) {
						if (!cells [i].cidyLots [j].empty) {
							List<Vector3> lot = cells [i].cidyLots [j].lotPrint;
							BlendPoly (lot, radius, zBuffer, edgeOffset, smoothBorder);
						}
					}

					GameObject[] sideWalks = cells [i].sideWalkHolders;
					for (int j = 0; j < sideWalks.Length; j++) {
						Mesh sideWalkMesh = sideWalks [j].GetComponent<MeshFilter> ().sharedMesh;
						if (sideWalkMesh != null) {
							BlendSideWalk (cells [i].transform.position, sideWalkMesh, cells [i].sideWalkWidth, radius, zBuffer, edgeOffset, smoothBorder);
						}
						// Each sidewalk holder must have a child named CornerWalk followed by its
						// own index, or Find returns null here.
						sideWalkMesh = sideWalks [j].transform.Find ("CornerWalk" + j).GetComponent<MeshFilter> ().sharedMesh;
						if (sideWalkMesh != null) {
							BlendMesh (sideWalkMesh, cells [i].transform.position, radius, zBuffer, edgeOffset, smoothBorder, true);
						}
					}
					curProblems--;

					// InverseLerp from the total down to 0 gives the fraction done. Example: 10
					// items with 7 left gives 0.3, shown as 30.
					blendProgress = Mathf.InverseLerp (totalProblems, 0f, curProblems);
					designer.blendProgress = Mathf.Round (blendProgress * 100);
					// Yields one frame per item so the editor stays responsive and can show
					// progress.
					yield return new WaitForSeconds (0);
				}
			}

			for (int i = 0; i < roads.Count; i++) {
				Mesh roadMesh = roads [i].GetComponent<MeshFilter> ().sharedMesh;

				BlendRoad (roadMesh, roads [i].GetComponent<CiDyRoad> ().width, radius, zBuffer, edgeOffset, smoothBorder);
				curProblems--;
				blendProgress = Mathf.InverseLerp (totalProblems, 0, curProblems);
				designer.blendProgress = Mathf.Round (blendProgress * 100);
				yield return new WaitForSeconds (0);
			}

			// Node meshes are blended only when the graph has at least two nodes.
			if (masterGraph.Count > 1) {
				for (int i = 0; i < masterGraph.Count; i++) {
					Mesh nodeMesh = masterGraph [i].mFilter.sharedMesh;
					if (nodeMesh.vertices.Length > 0)
						BlendMesh (nodeMesh, masterGraph [i].position, radius, zBuffer, edgeOffset, smoothBorder, true);
					curProblems--;
					blendProgress = Mathf.InverseLerp (totalProblems, 0, curProblems);
					designer.blendProgress = Mathf.Round (blendProgress * 100);
					yield return new WaitForSeconds (0);
				}
			}

			// Flush pushes the height edits made above to the terrain's rendered and collision
			// state.
			terrain.Flush ();
		}
    }

    /// <summary>
    /// Step-wise form of the cell pass of BlendTerrain. It counts down the curProblems field that
    /// CalculateBlendTime set.
    /// </summary>
    public int BlendCells()
    {
        if (cells.Count > 0)
        {
            for (int i = 0; i < cells.Count; i++)
            {
                for (int j = 0; j < cells[i].cidyLots.Count; j++)
                {
                    if (!cells[i].cidyLots[j].empty)
                    {
                        List<Vector3> lot = cells[i].cidyLots[j].lotPrint;
                        BlendPoly(lot, radius, zBuffer, edgeOffset, smoothBorder);
                    }
                }

                GameObject[] sideWalks = cells[i].sideWalkHolders;
                for (int j = 0; j < sideWalks.Length; j++)
                {
                    Mesh sideWalkMesh = sideWalks[j].GetComponent<MeshFilter>().sharedMesh;
                    if (sideWalkMesh != null)
                    {
                        BlendSideWalk(cells[i].transform.position, sideWalkMesh, cells[i].sideWalkWidth, radius, zBuffer, edgeOffset, smoothBorder);
                    }

                    sideWalkMesh = sideWalks[j].transform.Find("CornerWalk" + j).GetComponent<MeshFilter>().sharedMesh;
                    if (sideWalkMesh != null)
                    {
                        BlendMesh(sideWalkMesh, cells[i].transform.position, radius, zBuffer, edgeOffset, smoothBorder, true);
                    }
                }
                curProblems--;
            }
        }
        return curProblems;
    }

    public int BlendRoads()
    {
        for (int i = 0; i < roads.Count; i++)
        {
            Mesh roadMesh = roads[i].GetComponent<MeshFilter>().sharedMesh;

            BlendRoad(roadMesh, roads[i].GetComponent<CiDyRoad>().width, radius, zBuffer, edgeOffset, smoothBorder);
            curProblems--;
        }

        return curProblems;
    }

    public int BlendNodes()
    {
        if (masterGraph.Count > 1)
        {
            for (int i = 0; i < masterGraph.Count; i++)
            {
                Mesh nodeMesh = masterGraph[i].mFilter.sharedMesh;
                // Nodes with empty meshes are skipped, but they still count towards progress.
                if (nodeMesh.vertices.Length > 0)
                {
                    BlendMesh(nodeMesh, masterGraph[i].position, radius, zBuffer, edgeOffset, smoothBorder, true);
                }
                curProblems--;
            }
        }

        return curProblems;
    }

    public void FlushTerrain()
    {
        terrain.Flush();
    }

    // Grab the Total Problems so we Know How Long to Update our Time Slider
    public int CalculateBlendTime()
    {
        totalProblems = 0;
        if (terrain != null)
        {
			totalProblems = masterGraph.Count + roads.Count + cells.Count;
            curProblems = totalProblems;
        }

        return totalProblems;
    }

    // Grab Original Heights so we can Restore to Original Terrain Heights
    public void GrabOriginalHeights()
    {
        if (terrain == null)
            terrain = Terrain.activeTerrain;

        // Record the TerrainData Size, Heightmap Heights, HeightMapWidth and Height
        hmWidth = terrain.terrainData.heightmapWidth;
        hmHeight = terrain.terrainData.heightmapHeight;
        Debug.Log("HeightMapWidth " + hmWidth + " HeightMapHeight " + hmHeight + " TerrainDataSize XYZ: " + terrain.terrainData.size + " TerrainWorldPos " + terrain.transform.position);

        float[,] oldHeights = terrain.terrainData.GetHeights(0, 0, hmWidth, hmHeight);
        originalHeights = new float[hmWidth * hmHeight];
        for (int x = 0; x < hmWidth; x++)
        {
            for (int z = 0; z < hmHeight; z++)
            {
                // The flat array is indexed z * hmWidth + x while the 2D source is read as [x, z].
                // RestoreOriginalTerrainHeights depends on exactly this mapping.
                originalHeights[z * hmWidth + x] = oldHeights[x, z];
            }
        }
    }

    /// <summary>
    /// Reads originalHeights with the same z * hmWidth + x layout that GrabOriginalHeights writes.
    /// The two methods must change together, or the restored terrain comes back transposed or
    /// scrambled.
    /// </summary>
    public void RestoreOriginalTerrainHeights()
    {
        float[,] resetHeights = new float[hmWidth, hmHeight];
        for (int x = 0; x < hmWidth; x++)
        {
            for (int z = 0; z < hmHeight; z++)
            {
                resetHeights[x, z] = originalHeights[z * hmWidth + x];
            }
        }

        terrain.terrainData.SetHeights(0, 0, resetHeights);
    }

    /// <summary>
    /// Flattens heightmap samples inside the mesh outline to the center height minus zBuffer, then
    /// fades nearby samples back to the terrain. The radius argument is doubled to get the window
    /// size in samples.
    /// </summary>
    void BlendMesh(Mesh blendMesh, Vector3 center, int radius, float zBuffer, float edgeOffset, float smoothBorder, bool useCentroid)
    {
        List<Vector3> vertices = blendMesh.vertices.ToList();

        for (int i = 0; i < vertices.Count; i++)
        {
            vertices[i] = vertices[i] + center;
        }

        if (useCentroid)
        {
            center = CiDyUtils.FindCentroid(vertices);
            // With useCentroid, the target height comes from the first vertex while the horizontal
            // center comes from the centroid.
            center.y = vertices[0].y;
        }

        // Example: radius 11 gives a 22 by 22 sample window starting 11 samples before the center
        // on each axis.
        radius *= 2;

        int w = terrain.terrainData.heightmapWidth;
        int h = terrain.terrainData.heightmapHeight;
        Vector3 tPos = terrain.GetPosition();
        Vector3 tSize = terrain.terrainData.size;
        int hmRes = terrain.terrainData.heightmapResolution;
        Vector3 tScale = terrain.terrainData.heightmapScale;

        Vector3 newPos = GetNormalizedPositionRelativeToTerrain(center, terrain);

        int xBase = (int)(newPos.x * w);
        int zBase = (int)(newPos.z * h);
        int offset = radius / 2;

        float[,] blendedHeights = terrain.terrainData.GetHeights(xBase - offset, zBase - offset, radius, radius);

        //Mesh Probe will Store our Probing Vertices which are Points along the terrainData Grid.  Each VI class Stores it's World Position and Height Info
        CiDyVector3[,] meshProbe = new CiDyVector3[radius, radius];
        //Populate a Height Map of the Blend Radius and Populate a CiDyVector3 array based on the Terrain GridSize Points around the Blend Radius
        for (int x = 0; x < radius; x++)
        {
            for (int z = 0; z < radius; z++)
            {
                // The window's first index walks world z and its second walks world x, matching
                // the [row, column] order of the GetHeights array.
                float worldX = (((float)w / tSize.x) / hmRes) + tPos.x + tScale.x * ((xBase - offset) + z);
                float worldZ = (((float)h / tSize.z) / hmRes) + tPos.z + tScale.z * ((zBase - offset) + x);

                //Store World Position Vector3 in VI Class
                Vector3 worldVector = new Vector3(worldX, 0, worldZ);

                if (CiDyUtils.PointInsidePolygon(vertices, worldVector))
                {
                    //Get the Height Value of our WorldPos and Store
                    float heightValue = center.y - zBuffer;

                    //Offset the Blended Height by targetHeight and store in our original HeightMaps
                    blendedHeights[x, z] = Mathf.InverseLerp(0, tSize.y, heightValue);

                    CiDyVector3 vi = new CiDyVector3(worldVector);
                    vi.insidePoly = true;
                    meshProbe[x, z] = vi;
                }
                else
                {
                    CiDyVector3 vi = new CiDyVector3(worldVector);
                    meshProbe[x, z] = vi;
                }
            }
        }

        //Track Our MeshProbe for any VI Class that has insidePoly set to False
        for (int i = 0; i < radius; i++)
        {
            for (int j = 0; j < radius; j++)
            {
                CiDyVector3 mp = meshProbe[i, j];

                // If a VI Class meshProbe[i,j] doesn't have insidePoly set
                if (!mp.insidePoly)
                {
                    //Find the Distance from the Source VI Class to the nearest Face Point on the Poly mesh
                    float dstToBorder = float.PositiveInfinity;
                    Vector3 intersection = Vector3.zero;
                    if (i < radius - 1)
                    {
                        if (meshProbe[i + 1, j].insidePoly)
                        {
                            Vector3 stPos = mp.pos;
                            Vector3 enPos = meshProbe[i + 1, j].pos;
                            if (CiDyUtils.IntersectsList(stPos, enPos, vertices, ref intersection))
                            {
                                float dst = Vector3.Distance(intersection, stPos);
                                if (dst < dstToBorder)
                                {
                                    dstToBorder = dst;
                                }
                            }
                        }

                        if (j > 0)
                        {
                            //Check whether the neighbor Points of the Start VI are within the Polygon
                            if (meshProbe[i + 1, j - 1].insidePoly)
                            {
                                Vector3 stPos = mp.pos;
                                Vector3 enPos = meshProbe[i + 1, j - 1].pos;
                                if (CiDyUtils.IntersectsList(stPos, enPos, vertices, ref intersection))
                                {
                                    float dst = Vector3.Distance(intersection, stPos);
                                    if (dst < dstToBorder)
                                    {
                                        dstToBorder = dst;
                                    }
                                }
                            }

                            if (meshProbe[i, j - 1].insidePoly)
                            {
                                Vector3 stPos = mp.pos;
                                Vector3 enPos = meshProbe[i, j - 1].pos;
                                if (CiDyUtils.IntersectsList(stPos, enPos, vertices, ref intersection))
                                {
                                    float dst = Vector3.Distance(intersection, stPos);
                                    if (dst < dstToBorder)
                                    {
                                        dstToBorder = dst;
                                    }
                                }
                            }
                        }

                        if (j < radius - 1)
                        {
                            if (meshProbe[i + 1, j + 1].insidePoly)
                            {
                                Vector3 stPos = mp.pos;
                                Vector3 enPos = meshProbe[i + 1, j + 1].pos;
                                if (CiDyUtils.IntersectsList(stPos, enPos, vertices, ref intersection))
                                {
                                    float dst = Vector3.Distance(intersection, stPos);
                                    if (dst < dstToBorder)
                                    {
                                        dstToBorder = dst;
                                    }
                                }
                            }

                            if (meshProbe[i, j + 1].insidePoly)
                            {
                                Vector3 stPos = mp.pos;
                                Vector3 enPos = meshProbe[i, j + 1].pos;
                                if (CiDyUtils.IntersectsList(stPos, enPos, vertices, ref intersection))
                                {
                                    float dst = Vector3.Distance(intersection, stPos);
                                    if (dst < dstToBorder)
                                    {
                                        dstToBorder = dst;
                                    }
                                }
                            }
                        }
                    }

                    if (i > 0)
                    {
                        //Check whether the neighbor Points of the Start VI are within the Polygon
                        if (meshProbe[i - 1, j].insidePoly)
                        {
                            Vector3 stPos = mp.pos;
                            Vector3 enPos = meshProbe[i - 1, j].pos;
                            if (CiDyUtils.IntersectsList(stPos, enPos, vertices, ref intersection))
                            {
                                float dst = Vector3.Distance(intersection, stPos);
                                if (dst < dstToBorder)
                                {
                                    dstToBorder = dst;
                                }
                            }
                        }
                        if (j > 0)
                        {
                            if (meshProbe[i - 1, j - 1].insidePoly)
                            {
                                Vector3 stPos = mp.pos;
                                Vector3 enPos = meshProbe[i - 1, j - 1].pos;
                                if (CiDyUtils.IntersectsList(stPos, enPos, vertices, ref intersection))
                                {
                                    float dst = Vector3.Distance(intersection, stPos);
                                    if (dst < dstToBorder)
                                    {
                                        dstToBorder = dst;
                                    }
                                }
                            }
                        }

                        if (j < radius - 1)
                        {
                            if (meshProbe[i - 1, j + 1].insidePoly)
                            {
                                Vector3 stPos = mp.pos;
                                Vector3 enPos = meshProbe[i - 1, j + 1].pos;
                                if (CiDyUtils.IntersectsList(stPos, enPos, vertices, ref intersection))
                                {
                                    float dst = Vector3.Distance(intersection, stPos);
                                    if (dst < dstToBorder)
                                    {
                                        dstToBorder = dst;
                                    }
                                }
                            }
                        }
                    }

                    // Example: smoothBorder 6, edgeOffset 4 and a border distance of 7 give 3.
                    // InverseLerp(6, 0, 3) is 0.5, so the result is half mesh height and half
                    // terrain. Distances up to edgeOffset blend fully and anything beyond
                    // edgeOffset + smoothBorder is untouched.
                    dstToBorder -= edgeOffset;

                    float blendVal = Mathf.InverseLerp(smoothBorder, 0, dstToBorder);
                    float startHeight = blendedHeights[i, j];
                    float meshHeight = center.y - zBuffer;
                    float meshHeight2 = Mathf.InverseLerp(0, tSize.y, meshHeight);
                    blendedHeights[i, j] = blendVal * meshHeight2 + (1 - blendVal) * startHeight;
                }
            }
        }

        terrain.terrainData.SetHeights(xBase - offset, zBase - offset, blendedHeights);
    }

    /// <summary>
    /// Same flatten-and-fade as BlendMesh, using a lot outline that is already in world space and
    /// its centroid as the target.
    /// </summary>
    void BlendPoly(List<Vector3> poly, int radius, float zBuffer, float edgeOffset, float smoothBorder)
    {
        Vector3 center = CiDyUtils.FindCentroid(poly, true);
        radius *= 2;

        //Our Terrain HeigthMap Width and Height Values
        int w = terrain.terrainData.heightmapWidth;
        int h = terrain.terrainData.heightmapHeight;

        Vector3 tPos = terrain.GetPosition();
        Vector3 tSize = terrain.terrainData.size;
        int hmRes = terrain.terrainData.heightmapResolution; //Height Map Resolution Size of the GridSize
        Vector3 tScale = terrain.terrainData.heightmapScale; //Our GridSize

        //Calcuate Normalized Terrain Position Relative to the Incoming Center Position of our Poly Mesh
        Vector3 newPos = GetNormalizedPositionRelativeToTerrain(center, terrain);

        int xBase = (int)(newPos.x * w);
        int zBase = (int)(newPos.z * h);
        int offset = radius / 2;

        //Blend Heights will store our Terrains Original HeightMaps in the xBase - offset of our Mesh and the Radius of our Mesh
        float[,] blendedHeights = terrain.terrainData.GetHeights(xBase - offset, zBase - offset, radius, radius);

        //Mesh Probe will Store our Probing Vertices which are Points along the terrainData Grid.  Each VI class Stores it's World Position and Height Info
        CiDyVector3[,] meshProbe = new CiDyVector3[radius, radius];
        //Populate a Height Map of the Blend Radius and Populate a CiDyVector3 array based on the Terrain GridSize Points around the Blend Radius
        for (int x = 0; x < radius; x++)
        {
            for (int z = 0; z < radius; z++)
            {
                float worldX = (((float)w / tSize.x) / hmRes) + tPos.x + tScale.x * ((xBase - offset) + z);
                float worldZ = (((float)h / tSize.z) / hmRes) + tPos.z + tScale.z * ((zBase - offset) + x);

                //Store World Position Vector3 in VI Class
                Vector3 worldVector = new Vector3(worldX, 0, worldZ);

                if (CiDyUtils.PointInsidePolygon(poly, worldVector))
                {
                    //Get the Height Value of our WorldPos and Store
                    float heightValue = center.y - zBuffer;

                    //Offset the Blended Height by targetHeight and store in our original HeightMaps
                    blendedHeights[x, z] = Mathf.InverseLerp(0, tSize.y, heightValue);

                    CiDyVector3 vi = new CiDyVector3(worldVector);
                    vi.insidePoly = true;
                    meshProbe[x, z] = vi;
                }
                else
                {
                    CiDyVector3 vi = new CiDyVector3(worldVector);
                    meshProbe[x, z] = vi;
                }
            }
        }

        //Track Our MeshProbe for any VI Class that has insidePoly set to False
        for (int i = 0; i < radius; i++)
        {
            for (int j = 0; j < radius; j++)
            {
                CiDyVector3 mp = meshProbe[i, j];

                // If a VI Class meshProbe[i,j] doesn't have insidePoly set
                if (!mp.insidePoly)
                {
                    //Find the Distance from the Source VI Class to the nearest Face Point on the Poly mesh
                    float dstToBorder = float.PositiveInfinity;
                    Vector3 intersection = Vector3.zero;
                    if (i < radius - 1)
                    {
                        if (meshProbe[i + 1, j].insidePoly)
                        {
                            Vector3 stPos = mp.pos;
                            Vector3 enPos = meshProbe[i + 1, j].pos;
                            if (CiDyUtils.IntersectsList(stPos, enPos, poly, ref intersection))
                            {
                                float dst = Vector3.Distance(intersection, stPos);
                                if (dst < dstToBorder)
                                {
                                    dstToBorder = dst;
                                }
                            }
                        }

                        if (j > 0)
                        {
                            //Check whether the neighbor Points of the Start VI are within the Polygon
                            if (meshProbe[i + 1, j - 1].insidePoly)
                            {
                                Vector3 stPos = mp.pos;
                                Vector3 enPos = meshProbe[i + 1, j - 1].pos;
                                if (CiDyUtils.IntersectsList(stPos, enPos, poly, ref intersection))
                                {
                                    float dst = Vector3.Distance(intersection, stPos);
                                    if (dst < dstToBorder)
                                    {
                                        dstToBorder = dst;
                                    }
                                }
                            }

                            if (meshProbe[i, j - 1].insidePoly)
                            {
                                Vector3 stPos = mp.pos;
                                Vector3 enPos = meshProbe[i, j - 1].pos;
                                if (CiDyUtils.IntersectsList(stPos, enPos, poly, ref intersection))
                                {
                                    float dst = Vector3.Distance(intersection, stPos);
                                    if (dst < dstToBorder)
                                    {
                                        dstToBorder = dst;
                                    }
                                }
                            }
                        }

                        if (j < radius - 1)
                        {
                            if (meshProbe[i + 1, j + 1].insidePoly)
                            {
                                Vector3 stPos = mp.pos;
                                Vector3 enPos = meshProbe[i + 1, j + 1].pos;
                                if (CiDyUtils.IntersectsList(stPos, enPos, poly, ref intersection))
                                {
                                    float dst = Vector3.Distance(intersection, stPos);
                                    if (dst < dstToBorder)
                                    {
                                        dstToBorder = dst;
                                    }
                                }
                            }

                            if (meshProbe[i, j + 1].insidePoly)
                            {
                                Vector3 stPos = mp.pos;
                                Vector3 enPos = meshProbe[i, j + 1].pos;
                                if (CiDyUtils.IntersectsList(stPos, enPos, poly, ref intersection))
                                {
                                    float dst = Vector3.Distance(intersection, stPos);
                                    if (dst < dstToBorder)
                                    {
                                        dstToBorder = dst;
                                    }
                                }
                            }
                        }
                    }

                    if (i > 0)
                    {
                        //Check whether the neighbor Points of the Start VI are within the Polygon
                        if (meshProbe[i - 1, j].insidePoly)
                        {
                            Vector3 stPos = mp.pos;
                            Vector3 enPos = meshProbe[i - 1, j].pos;
                            if (CiDyUtils.IntersectsList(stPos, enPos, poly, ref intersection))
                            {
                                float dst = Vector3.Distance(intersection, stPos);
                                if (dst < dstToBorder)
                                {
                                    dstToBorder = dst;
                                }
                            }
                        }
                        if (j > 0)
                        {
                            if (meshProbe[i - 1, j - 1].insidePoly)
                            {
                                Vector3 stPos = mp.pos;
                                Vector3 enPos = meshProbe[i - 1, j - 1].pos;
                                if (CiDyUtils.IntersectsList(stPos, enPos, poly, ref intersection))
                                {
                                    float dst = Vector3.Distance(intersection, stPos);
                                    if (dst < dstToBorder)
                                    {
                                        dstToBorder = dst;
                                    }
                                }
                            }
                        }

                        if (j < radius - 1)
                        {
                            if (meshProbe[i - 1, j + 1].insidePoly)
                            {
                                Vector3 stPos = mp.pos;
                                Vector3 enPos = meshProbe[i - 1, j + 1].pos;
                                if (CiDyUtils.IntersectsList(stPos, enPos, poly, ref intersection))
                                {
                                    float dst = Vector3.Distance(intersection, stPos);
                                    if (dst < dstToBorder)
                                    {
                                        dstToBorder = dst;
                                    }
                                }
                            }
                        }
                    }

                    dstToBorder -= edgeOffset;

                    float blendVal = Mathf.InverseLerp(smoothBorder, 0, dstToBorder);
                    float startHeight = blendedHeights[i, j];
                    float meshHeight = center.y - zBuffer;
                    float meshHeight2 = Mathf.InverseLerp(0, tSize.y, meshHeight);
                    blendedHeights[i, j] = blendVal * meshHeight2 + (1 - blendVal) * startHeight;
                }
            }
        }

        terrain.terrainData.SetHeights(xBase - offset, zBase - offset, blendedHeights);
    }

    /// <summary>
    /// Same quad-by-quad blend as BlendRoad. The mesh vertices are offset by the cell's position
    /// first, and the distance test runs on the XZ plane only.
    /// </summary>
    void BlendSideWalk(Vector3 transformPos, Mesh blendMesh, float roadWidth, int radius, float zBuffer, float edgeOffset, float smoothBorder)
    {
        int w = terrain.terrainData.heightmapWidth;
        int h = terrain.terrainData.heightmapHeight;

        Vector3 tPos = terrain.GetPosition();
        Vector3 tSize = terrain.terrainData.size;
        int hmRes = terrain.terrainData.heightmapResolution;
        Vector3 tScale = terrain.terrainData.heightmapScale;

        Vector3[] verticesOrig = blendMesh.vertices;
        for (int i = 0; i < verticesOrig.Length; i++)
        {
            // Copies the mesh vertices into world space by adding the cell position.
            verticesOrig[i] = verticesOrig[i] + transformPos;
        }

        for (int k = 0; k < verticesOrig.Length - 2; k += 2)
        {
            Vector3 centroid = verticesOrig[k];
            // Average the Individual Quad of 4 Vertices in the SideWalk Mesh
            centroid += verticesOrig[k + 1] + verticesOrig[k + 2] + verticesOrig[k + 3];
            centroid /= 4;

            Plane quadPlane = new Plane(verticesOrig[k + 1], verticesOrig[k + 2], verticesOrig[k + 3]);

            Vector3 lineMid1 = (verticesOrig[k] + verticesOrig[k + 1]) / 2;
            Vector3 lineMid2 = (verticesOrig[k + 2] + verticesOrig[k + 3]) / 2;

            //Know where our EdgeLine Mid Points are in Space and Calculate the Direction Vector
            Vector3 Normal = (lineMid2 - lineMid1).normalized;

            //Know our Normal and a Vector up so we can calc the Cross
            Vector3 cross = Vector3.Cross(Normal, Vector3.up).normalized;

            Vector3 intersection = Vector3.zero;
            float distanceToLine = 0;
            float dot1 = 0;
            float blendVal = 1;
            float targetHeight = 0;
            float zBufferWorld = 0;

            Vector3 newPos = GetNormalizedPositionRelativeToTerrain(centroid, terrain);
            int xBase = (int)(newPos.x * w);
            int zBase = (int)(newPos.z * h);
            int offset = radius / 2;

            float[,] blendedHeights = terrain.terrainData.GetHeights(xBase - offset, zBase - offset, radius, radius);

            int index = 0;
            Vector3[] meshProbe = new Vector3[blendedHeights.Length];

            for (int i = 0; i < radius; i++)
            {
                for (int j = 0; j < radius; j++)
                {
                    float worldX = (((float)w / tSize.x) / hmRes) + tPos.x + tScale.x * ((xBase - offset) + j);
                    float heightValue = blendedHeights[i, j] * tSize.y + tPos.y;
                    float worldZ = (((float)h / tSize.z) / hmRes) + tPos.z + tScale.z * ((zBase - offset) + i);

                    meshProbe[index] = new Vector3(worldX, heightValue, worldZ);

                    Vector3 v3 = new Vector3(worldX, 0, worldZ);
                    Vector3 flatMid1 = new Vector3(lineMid1.x, 0, lineMid1.z);
                    Vector3 flatMid2 = new Vector3(lineMid2.x, 0, lineMid2.z);

                    float dst = CiDyUtils.DistanceToLine(v3, flatMid1, flatMid2, ref dot1, ref distanceToLine);

                    //If our Sample Point is not b/w the range of our Line or of Greater Distance than RoadWidth + EdgeOffset + SmoothBorder we Skip the Height Calculation
                    if (dot1 < -0.2 || dot1 > 1.2 || dst > roadWidth / 2 + edgeOffset + smoothBorder)
                    {
                        index++;
                        continue;
                    }

                    //Get Initial Worldspace Position Vectors of Raycast and Set to origin
                    Vector3 zero = meshProbe[index] + Vector3.up * 1000;
                    Ray r = new Ray(zero, Vector3.down);

                    float enter;
                    //If our plane raycast against the vectors we create from our terrian origin + meshIndex get an enter
                    if (quadPlane.Raycast(r, out enter))
                    {

                        //GetPoint gets a 3D point along our Ray
                        Vector3 hitPoint = r.GetPoint(enter);
                        zBufferWorld = hitPoint.y - zBuffer;
                    }

                    if (dst <= roadWidth / 2 + edgeOffset)
                    {
                        blendVal = 1;
                        targetHeight = 0;
                    }
                    else
                    {
                        // Calculate Two Points along our Cross Line through the Sample Point
                        Vector3 a = meshProbe[index] + cross * 1000f;
                        Vector3 b = meshProbe[index] + -cross * 1000f;

                        // Calculate a Line along the Normal of the Edge Mid Points
                        Vector3 c = lineMid1 + Normal * 1000f;
                        Vector3 d = lineMid1 + -Normal * 1000f;

                        // Calc the LineLine Intersection against the two Lines(a,b,c,d) and store our intersection Vector
                        CiDyUtils.LineIntersection(c, d, a, b, ref intersection);

                        intersection.y = centroid.y;

                        // From the intersection Get a Value for the Intersect Height Value and Blend
                        if (distanceToLine > 0)
                        {
                            Vector3 newEnd = intersection + -cross * (roadWidth / 2 + edgeOffset + smoothBorder) + Vector3.up * 1000;
                            if (Physics.Raycast(newEnd, Vector3.down, out hit, Mathf.Infinity, roadMask))
                            {
                                targetHeight = hit.point.y;
                            }
                        }
                        else if (distanceToLine < 0)
                        {
                            Vector3 newEnd = intersection + cross * (roadWidth / 2 + edgeOffset + smoothBorder) + Vector3.up * 1000;
                            if (Physics.Raycast(newEnd, Vector3.down, out hit, Mathf.Infinity, roadMask))
                            {
                                targetHeight = hit.point.y;
                            }
                        }

                        float tmpDist = dst - (edgeOffset + roadWidth / 2);

                        blendVal = Mathf.InverseLerp(roadWidth / 2 + smoothBorder, 0, tmpDist);
                    }

                    //Blend the Original Mesh Values with our New Target Heights
                    //Normalize Our Height Values
                    targetHeight /= tSize.y;
                    zBufferWorld /= tSize.y;

                    index++;

                    blendedHeights[i, j] = blendVal * zBufferWorld + (1 - blendVal) * targetHeight;
                }
            }
            terrain.terrainData.SetHeights(xBase - offset, zBase - offset, blendedHeights);
        }
    }

    // Blend a Single CiDyRoad to Fit the Terrain
    public void BlendRoad(Mesh blendMesh, float roadWidth, int radius, float zBuffer, float edgeOffset, float smoothBorder)
    {
        int w = terrain.terrainData.heightmapWidth;
        int h = terrain.terrainData.heightmapHeight;

        Vector3 tPos = terrain.GetPosition();
        Vector3 tSize = terrain.terrainData.size;
        int hmRes = terrain.terrainData.heightmapResolution;
        Vector3 tScale = terrain.terrainData.heightmapScale;

        Vector3[] vertices = blendMesh.vertices;

        for (int k = 0; k < vertices.Length - 2; k += 2)
        {
            Vector3 centroid = vertices[k];
            // Average the Individual Quad of 4 Vertices in the Road Mesh
            centroid += vertices[k + 1] + vertices[k + 2] + vertices[k + 3];
            centroid /= 4;

            // Each sample's road height comes from a vertical ray dropped onto this quad's plane.
            Plane quadPlane = new Plane(vertices[k + 1], vertices[k + 2], vertices[k + 3]);

            Vector3 lineMid1 = (vertices[k] + vertices[k + 1]) / 2;
            Vector3 lineMid2 = (vertices[k + 2] + vertices[k + 3]) / 2;

            //Know where our EdgeLine Mid Points are in Space and Calculate the Direction Vector
            Vector3 Normal = (lineMid2 - lineMid1).normalized;

            //Know our Normal and a Vector up so we can calc the Cross
            Vector3 cross = Vector3.Cross(Normal, Vector3.up).normalized;

            Vector3 intersection = Vector3.zero;
            float distanceToLine = 0;
            float dot1 = 0;
            // blendVal, targetHeight and zBufferWorld are declared per quad, not per sample. A
            // sample whose plane ray misses keeps the previous sample's zBufferWorld.
            float blendVal = 1;
            float targetHeight = 0;
            float zBufferWorld = 0;

            Vector3 newPos = GetNormalizedPositionRelativeToTerrain(centroid, terrain);
            int xBase = (int)(newPos.x * w);
            int zBase = (int)(newPos.z * h);
            int offset = radius / 2;

            float[,] blendedHeights = terrain.terrainData.GetHeights(xBase - offset, zBase - offset, radius, radius);

            int index = 0;
            Vector3[] meshProbe = new Vector3[blendedHeights.Length];

            for (int i = 0; i < radius; i++)
            {
                for (int j = 0; j < radius; j++)
                {
                    float worldX = (((float)w / tSize.x) / hmRes) + tPos.x + tScale.x * ((xBase - offset) + j);
                    float heightValue = blendedHeights[i, j] * tSize.y + tPos.y;
                    float worldZ = (((float)h / tSize.z) / hmRes) + tPos.z + tScale.z * ((zBase - offset) + i);

                    meshProbe[index] = new Vector3(worldX, heightValue, worldZ);

                    Vector3 v3 = new Vector3(worldX, 0, worldZ);

                    float dst = CiDyUtils.DistanceToLine(v3, lineMid1, lineMid2, ref dot1, ref distanceToLine);

                    //If our Sample Point is not b/w the range of our Line or of Greater Distance than RoadWidth + EdgeOffset + SmoothBorder we Skip the Height Calculation
                    if (dot1 < -0.2 || dot1 > 1.2 || dst > roadWidth / 2 + edgeOffset + smoothBorder)
                    {
                        index++;
                        continue;
                    }

                    //Get Initial Worldspace Position Vectors of Raycast and Set to origin
                    Vector3 zero = meshProbe[index] + Vector3.up * 1000;
                    Ray r = new Ray(zero, Vector3.down);

                    float enter;
                    //If our plane raycast against the vectors we create from our terrian origin + meshIndex get an enter
                    if (quadPlane.Raycast(r, out enter))
                    {

                        //GetPoint gets a 3D point along our Ray
                        Vector3 hitPoint = r.GetPoint(enter);
                        zBufferWorld = hitPoint.y - zBuffer;
                    }

                    // Within half width plus edgeOffset, the sample takes the road height minus
                    // zBuffer outright.
                    if (dst <= roadWidth / 2 + edgeOffset)
                    {
                        blendVal = 1;
                        targetHeight = 0;
                    }
                    else
                    {
                        // Calculate Two Points along our Cross Line through the Sample Point
                        Vector3 a = meshProbe[index] + cross * 1000f;
                        Vector3 b = meshProbe[index] + -cross * 1000f;

                        // Calculate a Line along the Normal of the Edge Mid Points
                        Vector3 c = lineMid1 + Normal * 1000f;
                        Vector3 d = lineMid1 + -Normal * 1000f;

                        // Calc the LineLine Intersection against the two Lines(a,b,c,d) and store our intersection Vector
                        CiDyUtils.LineIntersection(c, d, a, b, ref intersection);

                        intersection.y = centroid.y;

                        // From the intersection Get a Value for the Intersect Height Value and Blend
                        if (distanceToLine > 0)
                        {
                            Vector3 newEnd = intersection + -cross * (roadWidth / 2 + edgeOffset + smoothBorder) + Vector3.up * 1000;
                            if (Physics.Raycast(newEnd, Vector3.down, out hit, Mathf.Infinity, roadMask))
                            {
                                targetHeight = hit.point.y;
                            }
                        }
                        else if (distanceToLine < 0)
                        {
                            Vector3 newEnd = intersection + cross * (roadWidth / 2 + edgeOffset + smoothBorder) + Vector3.up * 1000;
                            if (Physics.Raycast(newEnd, Vector3.down, out hit, Mathf.Infinity, roadMask))
                            {
                                targetHeight = hit.point.y;
                            }
                        }

                        // Example: roadWidth 8, edgeOffset 4, smoothBorder 6 and dst 11 give
                        // tmpDist 3 and InverseLerp(10, 0, 3) = 0.7, so the result is 70% road
                        // height.
                        float tmpDist = dst - (edgeOffset + roadWidth / 2);

                        blendVal = Mathf.InverseLerp(roadWidth / 2 + smoothBorder, 0, tmpDist);
                    }

                    //Blend the Original Mesh Values with our New Target Heights
                    //Normalize Our Height Values
                    targetHeight /= tSize.y;
                    zBufferWorld /= tSize.y;

                    index++;

                    blendedHeights[i, j] = blendVal * zBufferWorld + (1 - blendVal) * targetHeight;
                }
            }
            terrain.terrainData.SetHeights(xBase - offset, zBase - offset, blendedHeights);
        }
    }

    // Convert from World Space to Normalized Position Relative to Terrain
    // Used for Calculating heights x and y normalized position for GetHeights while
    // raycasting against our terrain.
    protected Vector3 GetNormalizedPositionRelativeToTerrain(Vector3 pos, Terrain terrain)
    {
        Vector3 tempCoord = (pos - terrain.transform.position);
        Vector3 coord;
        coord.x = tempCoord.x / terrain.terrainData.size.x;
        coord.y = tempCoord.y / terrain.terrainData.size.y;
        coord.z = tempCoord.z / terrain.terrainData.size.z;
        return coord;
    }

    // After Sampling and Doing Ray Cast from our startNode towards our endNode along the fov with number of nSamples
    // this function returns a Vector3 at the point at which the elevation change best matches an even slope to the destination
    private Vector3 SampleEvenDiffHeight(Vector3 srt, Vector3 dst)
    {
        // Calculate Distance of start and end points
        float p1p2 = Vector3.Distance(srt, dst);

        // How many Steps along our Path && Get the Total Elevation
        float dSample = p1p2 / fovRange;

        float dElev = Mathf.Abs(srt.y - dst.y);

        // Get Incremental Change in Elevation per Sample
        float elevInc = dElev / dSample;

        // Calc the Direction betwixt our StartNode and EndNode on the X and Z Plane and point this within bounds
        Vector3 direction = (new Vector3(dst.x, srt.y, dst.z) - srt).normalized;

        // Get the LeftVector from our direction 
        Vector3 left = Vector3.Cross(direction, Vector3.up);

        // Get the Right and Left vectors relative to our Point Position on the Xz plane
        Vector3 rightEndPoint = srt + direction * fovRange + left * fovRange;
        Vector3 leftEndPoint = srt + direction * fovRange + -left * fovRange;

        // Get our Reference Vector of fovRange away from our Point
        Vector3 refV = rightEndPoint - srt;
        Vector3 refV2 = leftEndPoint - srt;

        // Calculate the angle between our left and right vectors from the global refV pos and negative side
        float ang = Vector3.Angle(refV, refV2);

        // Split it by the number of samples we'd like to calc height caluclations along
        float diff = ang / (nSample - 1);

        // Calculate out our new Cross Product along our Reference Vectors
        Vector3 cross = Vector3.Cross(refV, refV2);

        // Store our Rotation along our cross product by our diff
        Quaternion q = Quaternion.AngleAxis(diff, cross);

        // Find Minimum Optimal Height and Heading
        float minOptH = Mathf.Infinity;
        float minOptHA = 360f;
        Vector3 optHV = new Vector3(-999, 999, -999);

        // Loop through our samples and rotate our vectors, Store Candidate Minimum Values
        // Discern Whether our Elevation change is less than the Current Minimum elevation Change
        // or if it's equal to our minimum Optimal Value and test whether the heading is also less
        // Than the MinHeading Angle Value
        for (int i = 0; i < nSample; i++)
        {
            Vector3 posGround = srt + refV;
            // Rays start slopeHeight above the probe and cast down onto roadMask, which
            // InitilizeGraph sets to the terrain layer.
            posGround.y = posGround.y + slopeHeight;
            if (Physics.Raycast(posGround, Vector3.down, out sampleHit, Mathf.Infinity, roadMask))
            {
                // Calculate Heading our vector against the orige and heading to the destination and see if 
                // it changed up to our incremental rotation
                Vector3 curDirection = new Vector3(sampleHit.point.x, 0, sampleHit.point.z) - new Vector3(srt.x, 0, srt.z);
                Vector3 dstDirection = new Vector3(dst.x, srt.y, dst.z) - srt;

                // Calculate our Angle of Our CurDirection and Destination Direction Vectors
                float curAngle = Vector3.Angle(curDirection, dstDirection);

                // Calculate the Elevation Difference and Floor & Compare it to our Basdline elevChange
                float elevDiff = Mathf.Abs(Mathf.Floor((sampleHit.point.y - srt.y)) - elevInc);

                // Check if Our Elevation changed and Reassign it's Value
                if (elevDiff < minOptH)
                {
                    minOptH = elevDiff;
                    minOptHA = curAngle;
                    optHV = sampleHit.point;
                }
                else if (elevDiff == minOptH)
                {
                    if (curAngle < minOptHA)
                    {
                        minOptH = elevDiff;
                        minOptHA = curAngle;
                        optHV = sampleHit.point;
                    }
                }
            }

            // Rotate to our next position along our cone
            refV = q * refV;
        }

        // (-999, 999, -999) marks that no probe hit; PlotPath stops sampling there.
        if (optHV != new Vector3(-999, 999, -999))
        {
            return optHV;
        }

        Debug.LogWarning("No position found in sampling");
        return optHV;
    }

    private Vector3 SampleMinDiffHeight(Vector3 srt, Vector3 dst)
    {
        // Calc the Direction betwixt our StartNode and EndNode on the X and Z Plane and point this within bounds
        Vector3 direction = (new Vector3(dst.x, srt.y, dst.z) - srt).normalized;

        // Get the LeftVector from our direction 
        Vector3 left = Vector3.Cross(direction, Vector3.up);

        // Get the Right and Left vectors relative to our Point Position on the Xz plane
        Vector3 rightEndPoint = srt + direction * fovRange + left * fovRange;
        Vector3 leftEndPoint = srt + direction * fovRange + -left * fovRange;

        // Get our Reference Vector of fovRange away from our Point
        Vector3 refV = rightEndPoint - srt;
        Vector3 refV2 = leftEndPoint - srt;

        // Calculate the angle between our left and right vectors from the global refV pos and negative side
        float ang = Vector3.Angle(refV, refV2);

        // Split it by the number of samples we'd like to calc height caluclations along
        float diff = ang / (nSample - 1);

        // Calculate out our new Cross Product along our Reference Vectors
        Vector3 cross = Vector3.Cross(refV, refV2);

        // Store our Rotation along our cross product by our diff
        Quaternion q = Quaternion.AngleAxis(diff, cross);

        // Find Minimum Optimal Height and Heading
        float minOptH = Mathf.Infinity;
        float minOptHA = 360f;
        Vector3 optHV = new Vector3(-999, 999, -999);

        // Loop through our samples and rotate our vectors, Store Candidate Minimum Values
        // Keep the sample whose Elevation change and heading are both not greater than the current minimum
        for (int i = 0; i < nSample; i++)
        {
            Vector3 newStart = srt + refV;
            newStart.y = newStart.y + slopeHeight;

            if (Physics.Raycast(newStart, Vector3.down, out sampleHit, Mathf.Infinity, roadMask))
            {
                // Calculate Heading our vector against the orige and heading to the destination and see if 
                // it changed up to our incremental rotation
                Vector3 curDirection = new Vector3(sampleHit.point.x, 0, sampleHit.point.z) - new Vector3(srt.x, 0, srt.z);
                Vector3 dstDirection = new Vector3(dst.x, srt.y, dst.z) - srt;

                // Calculate our Angle of Our CurDirection and Destination Direction Vectors
                float curAngle = Vector3.Angle(curDirection, dstDirection);

                // Calculate the Elevation Difference and Floor
                float elevDiff = Mathf.Abs(Mathf.Floor((sampleHit.point.y - srt.y)));

                // Check if Our Elevation changed and Reassign it's Value

                if (elevDiff <= minOptH && curAngle <= minOptHA)
                {
                    minOptH = elevDiff;
                    minOptHA = curAngle;
                    optHV = sampleHit.point;
                }
            }

            // Rotate to our next position along our cone
            refV = q * refV;
        }

        if (optHV != new Vector3(-999, 999, -999))
        {
            return optHV;
        }

        Debug.LogWarning("No position found in sampling");
        return optHV;
    }

    private Vector3 SampleMinHeight(Vector3 srt, Vector3 dst)
    {
        // Calc the Direction betwixt our StartNode and EndNode on the X and Z Plane and point this within bounds
        Vector3 direction = (new Vector3(dst.x, srt.y, dst.z) - srt).normalized;

        // Get the LeftVector from our direction 
        Vector3 left = Vector3.Cross(direction, Vector3.up);

        // Get the Right and Left vectors relative to our Point Position on the Xz plane
        Vector3 rightEndPoint = srt + direction * fovRange + left * fovRange;
        Vector3 leftEndPoint = srt + direction * fovRange + -left * fovRange;

        // Get our Reference Vector of fovRange away from our Point
        Vector3 refV = rightEndPoint - srt;
        Vector3 refV2 = leftEndPoint - srt;

        // Calculate the angle between our left and right vectors from the global refV pos and negative side
        float ang = Vector3.Angle(refV, refV2);

        // Split it by the number of samples we'd like to calc height caluclations along
        float diff = ang / (nSample - 1);

        // Calculate out our new Cross Product along our Reference Vectors
        Vector3 cross = Vector3.Cross(refV, refV2);

        // Store our Rotation along our cross product by our diff
        Quaternion q = Quaternion.AngleAxis(diff, cross);

        // Find Minimum Optimal Height and Heading
        float minOptH = Mathf.Infinity;
        float minOptHA = 360f;
        Vector3 optHV = new Vector3(-999, 999, -999);

        // Loop through our samples and rotate our vectors, Store Candidate Minimum Values
        // Keep the sample whose Elevation and heading are both not greater than the current minimum
        for (int i = 0; i < nSample; i++)
        {
            Vector3 newStart = srt + refV;
            newStart.y = newStart.y + slopeHeight;
            if (Physics.Raycast(newStart, Vector3.down, out sampleHit, Mathf.Infinity, roadMask))
            {
                // Calculate Heading our vector against the orige and heading to the destination and see if 
                // it changed up to our incremental rotation
                Vector3 curDirection = new Vector3(sampleHit.point.x, 0, sampleHit.point.z) - new Vector3(srt.x, 0, srt.z);
                Vector3 dstDirection = new Vector3(dst.x, srt.y, dst.z) - srt;

                // Calculate our Angle of Our CurDirection and Destination Direction Vectors
                float curAngle = Vector3.Angle(curDirection, dstDirection);

                // Calculate the Elevation and Floor
                float elevDiff = Mathf.Abs(Mathf.Floor(sampleHit.point.y));

                // Check if Our Elevation changed and Reassign it's Value
                if (elevDiff <= minOptH && curAngle <= minOptHA)
                {
                    minOptH = elevDiff;
                    minOptHA = curAngle;
                    optHV = sampleHit.point;
                }
            }

            // Rotate to our next position along our cone
            refV = q * refV;
        }

        if (optHV != new Vector3(-999, 999, -999))
        {
            return optHV;
        }

        Debug.LogWarning("No position found in sampling");
        return optHV;
    }

    //Find a Path on Our Terrain from a Selected Source to Destination Node
    public List<Vector3> PlotPath(CiDyNode srtNode, CiDyNode dstNode)
    {
        Vector3 Src = srtNode.position;
        Vector3 Dst = dstNode.position;

        List<Vector3> newPath = new List<Vector3>();
        List<Vector3> newPath2 = new List<Vector3>();

        // Calculate Distance of start and end points
        float p1p2 = Vector3.Distance(Src, Dst);

        // How many Heading Changes per SliceRange
        dSample = Mathf.FloorToInt(p1p2 / (fovRange));

        dSnap = fovRange * 2;

        bool changeSample = false;

        newPath.Add(Src);
        newPath2.Add(Dst);

        for (int i = 0; i < dSample; i++)
        {
            float dist = Vector3.Distance(Dst, Src);

            if (dist <= dSnap)
            {
                // We've Found a Path
                break;
            }

            if (sampleType == HeightSample.MinElevation)
            {
                if (!changeSample)
                {
                    Src = SampleMinHeight(Src, Dst);
                    newPath.Add(Src);
                    changeSample = true;
                }
                else
                {
                    Dst = SampleMinHeight(Dst, Src);
                    newPath2.Add(Dst);
                    changeSample = false;
                }
            }
            else if (sampleType == HeightSample.MinElevationDiff)
            {
                if (!changeSample)
                {
                    Src = SampleMinDiffHeight(Src, Dst);
                    newPath.Add(Src);
                    changeSample = true;
                }
                else
                {
                    Dst = SampleMinDiffHeight(Dst, Src);
                    newPath2.Add(Dst);
                    changeSample = false;
                }
            }
            else if (sampleType == HeightSample.EvenElevation)
            {
                if (!changeSample)
                {
                    Src = SampleEvenDiffHeight(Src, Dst);
                    newPath.Add(Src);
                    changeSample = true;
                }
                else
                {
                    Dst = SampleEvenDiffHeight(Dst, Src);
                    newPath2.Add(Dst);
                    changeSample = false;
                }
            }

            // A sample that hit no terrain is no path point: the path joins its two ends from here.
            Vector3 noHit = new Vector3(-999, 999, -999);
            if (Src == noHit || Dst == noHit)
            {
                newPath.Remove(noHit);
                newPath2.Remove(noHit);
                break;
            }
        }

        // The end-side points were collected from the destination backwards, so they are appended
        // in reverse to form one path running source to destination.
        for (int i = newPath2.Count - 1; i >= 0; i--)
        {
            newPath.Add(newPath2[i]);
        }

        return newPath;
    }

    // Test against the movement of a Single Node in Regards to Road Crossings
    public bool CanMove(ref CiDyNode moveData, Vector3 newPos)
    {
        // Create a Scapegoat Node at the new CiDyNode Position so we can Test for new Edge Creation
        // and see if moving to this Node would create any potential interruptions
        CiDyNode newPosData = NewNode("V" + nodeCount2, newPos, nodeCount2);

        // Check EdgeIntersection of Road Scenario between the New Test Node and the Node we want to move
        CiDyEdge tmpEdge = new CiDyEdge(moveData, newPosData);
        if (EdgeIntersection(tmpEdge))
        {
            Debug.LogWarning("Cannot Move Node to new position as this will cause road intersections");
            newPosData.DestroyNode();
            return false;
        }

        // Works on a copy, so removing the moving node's own roads from the test set leaves
        // graphEdges untouched.
        List<CiDyEdge> copyEdges = new List<CiDyEdge>(graphEdges);
        // Remove the Edges of the Moving Node from our Test Edges
        for (int i = 0; i < moveData.adjacentNodes.Count; i++)
        {
            CiDyNode moveAdjNode = moveData.adjacentNodes[i];
            tmpEdge = new CiDyEdge(moveData, moveAdjNode);
            for (int j = 0; j < copyEdges.Count; j++)
            {
                if (tmpEdge.name == copyEdges[j].name)
                {
                    copyEdges.RemoveAt(j);
                    break;
                }
            }
        }

        // Check EdgeIntersection of Road Scenario between the New Test Node and the rest of the graph
        for (int i = 0; i < moveData.adjacentNodes.Count; i++)
        {
            CiDyNode moveAdjNode = moveData.adjacentNodes[i];
            tmpEdge = new CiDyEdge(newPosData, moveAdjNode);
            if (EdgeIntersection(tmpEdge, copyEdges))
            {
                Debug.LogWarning("Cannot Move Node to new position as this will cause road intersections 2 =" + tmpEdge.name);
                newPosData.DestroyNode();
                return false;
            }
        }
        newPosData.DestroyNode();

        return true;
    }

    // Move a Single CiDyNode and Replot it's Adjacent Roads
    public bool MovedNode(ref CiDyNode nodeData, Vector3 newPos)
    {
        // If We have Existing CiDyRoads Connecting this CiDyNode
        if (nodeData.adjacentNodes.Count > 0)
        {
            // Test the New Nodes Adjacent Angle Fo Potential Intersections
            if (NodeAngleTest(ref nodeData, newPos))
            {
                Debug.LogWarning("Cannot Move Node as this exceeds Angle Limits");
                return false;
            }

            // Test the New Nodes Placement against the other Graph Nodes
            if (!NodePlacement(ref nodeData, newPos))
            {
                Debug.LogWarning("Cannot Move Node New Position Too Close with other Graph Nodes");
                return false;
            }

            if (!CanMove(ref nodeData, newPos))
            {
                Debug.LogWarning("Cannot Move Node New Roads Will Cause Intersection");
                return false;
            }
        }

        nodeData.MoveNode(newPos);

        if (nodeData.adjacentNodes.Count > 0)
        {
            // Create an Array to Hold our Old Roads so they can be Re Adjusted after movement
            CiDyRoad[] oldRoads = new CiDyRoad[nodeData.adjacentNodes.Count];

            for (int i = 0; i < nodeData.adjacentNodes.Count; i++)
            {
                CiDyNode adjNode = nodeData.adjacentNodes[i];

                CiDyEdge tmpEdge = new CiDyEdge(nodeData, adjNode);
                // Finds the road by the edge name. This relies on roads being named after their
                // CiDyEdge, as ConnectNodes does.
                GameObject road = roads.Find(x => x.name == tmpEdge.name);

                // Create List to Hold our ReplottedRoad Nodes
                List<Vector3> newRoad = new List<Vector3>();

                // The road is replotted as a straight line with the same 0, 0.25, 0.75, 1 control
                // points as ConnectNodes.
                Vector3 mNodePos = ((nodeData.position + adjNode.position) / 2);

                newRoad.Add(nodeData.position);
                newRoad.Add(((nodeData.position + mNodePos) / 2));
                newRoad.Add(((mNodePos + adjNode.position) / 2));
                newRoad.Add(adjNode.position);

                CiDyRoad tmpRoad = road.GetComponent<CiDyRoad>();

                // Replot Our Roads with new NodePos
                tmpRoad.ReplotRoad(newRoad);
                oldRoads[i] = tmpRoad;
            }

            // After we've Replotted our Roads
            for (int i = 0; i < oldRoads.Length; i++)
            {
                // Update Our Adjacent CiDyRoad Nodes
                oldRoads[i].UpdateRoadNodes();
            }

            // Cells containing this node rebuild their lots only after the roads have settled.
            UpdateNodesCell(nodeData);
        }

        return true;
    }

    // Destroy a CiDyNode based on Removing it from the Graph and
    // Removing all potential connected edges to CiDyNode and Destroying
    // their respective CiDyRoad Instances as well.
    public void DestroyMasterNode(CiDyNode oldNode)
    {
        // Remove All Connected Nodes Of the Orig Nodes and Destroy the Nodes in the Graph
        if (oldNode.adjacentNodes.Count > 0)
        {
            for (int i = 0; i < oldNode.adjacentNodes.Count; i++)
            {
                CiDyNode node1 = oldNode.adjacentNodes[i];
                if (node1 != null)
                {
                    node1.RemoveNode(oldNode);
                    CiDyEdge cedge = new CiDyEdge(oldNode, node1);
                    RemoveRoad(cedge.name);
                    RemoveEdge(cedge);
                }
            }
        }
        oldNode.DestroyNode();
        masterGraph.Remove(oldNode);
    }

    // Find Angle that Bisects two Vectors
    Vector3 AngleBisector(Vector3 predPos, Vector3 curPos, Vector3 succPos)
    {
        Vector3 a = (predPos - curPos).normalized;
        Vector3 b = (succPos - curPos).normalized;
        Vector3 c = a + b;
        return c;
    }

    // Calculate the Angle between two Vectors and Sign it for whether it's a clockwise or Counter Rotation
    float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
    {
        Vector3 perp = Vector3.Cross(fwd, targetDir);
        float dir = Vector3.Dot(perp, up);

        if (dir > 0.0)
        {
            return 1.0f;
        }
        else if (dir < 0.0)
        {
            return -1.0f;
        }
        else
        {
            return 0.0f;
        }
    }

    // Alternative Means for Calculating the CiDyNode Bisect
    Vector3 AngleBisector2(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
    {
        Vector3 f1 = (a - b).normalized;
        Vector3 f2 = (d - c).normalized;
        Vector3 b1 = f1 + f2;
        return b1;
    }

    // Calculate the Distance from a Point to a Line
    public float DistanceToLine(Vector3 p, Vector3 endA, Vector3 endB)
    {
        float APx = p.x - endA.x;
        float APz = p.z - endA.z;
        float ABx = endB.x - endA.x;
        float ABz = endB.z - endA.z;
        float magAB2 = ABx * ABx + ABz * ABz;
        float ABDotAP = ABx * APx + ABz * APz;
        float t = ABDotAP / magAB2;
        t = Mathf.Round(t * 100.0f) / 100.0f;

        float dotDist = (Mathf.Abs((endB.x - endA.x) * (endA.z - p.z) - (endA.x - p.x) * (endB.z - endA.z)) / (Mathf.Sqrt(Mathf.Pow(endB.x - endA.x, 2) + Mathf.Pow(endB.z - endA.z, 2))));

        return Mathf.Round(dotDist * 100.0f) / 100.0f;
    }

    // Get Divisible Lots of our Selected Zoning Regions via placeSize and place approximate
    // at the center of the Region Segment and slightly offset if possible via deviance variable
    // depreciated
    public List<List<CiDyNode>> SubdivideLots(List<CiDyNode> blockRegion, float lotWidth, float lotDepth, ref List<List<CiDyNode>> greenSpace)
    {
        // Same setup as SubdivideLots2, but the edge runs are measured between corner nodes.
        for (int i = 0; i < blockRegion.Count; i++)
        {
            CiDyNode curNode = blockRegion[i];

            // Set the Successors For Our Regions
            if (i == blockRegion.Count - 1)
            {
                curNode.succNode = blockRegion[0];
            }
            else
            {
                curNode.succNode = blockRegion[i + 1];
            }

            curNode.roadAccess = true;
        }

        lotDeviance = Mathf.Clamp(lotDeviance, 0.1f, 0.9f);

        // Create a Candidate Region Holder and Temporary Held Region Holders
        // Cycles - Phase 1 and Phase 2
        List<List<CiDyNode>> biPartCycles = new List<List<CiDyNode>>();

        biPartCycles.Add(blockRegion);

        List<CiDyNode> curRegion = new List<CiDyNode>();

        float tmpPlaceSize;

        // Create a List To Hold our CiDyLot Regions and a List of Acceptable Cycles WithinZoningRegions
        List<List<CiDyNode>> cyclesList = new List<List<CiDyNode>>();

        greenSpace = new List<List<CiDyNode>>(0);

        while (biPartCycles.Count > 0)
        {
            // Grab our Candidate Region & Pop it from the List
            curRegion = biPartCycles[0];

            // Calculate Longest Road and Longest Non Road Edge
            List<CiDyNode> longestRoad = GetLongestRoad(curRegion);
            if (longestRoad.Count > 0)
            {
                if (longestRoad[0].edgeLength <= lotWidth)
                {
                    longestRoad = GetLongestNonRoad(curRegion);

                    if (longestRoad[0].edgeLength <= lotDepth)
                    {
                        cyclesList.Add(curRegion);
                        biPartCycles.RemoveAt(0);
                        continue;
                    }
                    else
                    {
                        tmpPlaceSize = lotDepth;
                    }
                }
                else
                {
                    tmpPlaceSize = lotWidth;
                }
            }
            // If we don't have a Road Edge it's likely a greenSpace / lot so just check to see
            // if our current Region next planes have exceeded our Lot depth and if so cycles.Add
            else
            {
                longestRoad = GetLongestNonRoad(curRegion);
                if (longestRoad[0].edgeLength <= lotDepth)
                {
                    cyclesList.Add(curRegion);
                    biPartCycles.RemoveAt(0);
                    continue;
                }
                else
                {
                    tmpPlaceSize = lotDepth;
                }
            }

            // Decide on a Place on the LongestEdge to Place our Perpindicular Plane
            Vector3 tmpAvgP = CalcSplitPoint(longestRoad, tmpPlaceSize, lotDeviance);

            Vector3 point2 = tmpAvgP + longestRoad[0].perpendicular;

            // Split our Base into Two Regions via our Normal Plane
            List<List<CiDyNode>> splitFaces = SplitRegion(curRegion, tmpAvgP, point2);

            // Pop our Base Region off our List of candidate Regions
            biPartCycles.RemoveAt(0);

            // Now Loop Through Face BiPart List and Determine Whether the New Regions
            // will be added to our List of Candidate Regions based on the existance of Road Access
            for (int i = 0; i < splitFaces.Count; i++)
            {
                List<CiDyNode> tmpBiReg = splitFaces[i];

                if (HasRoadAccess(tmpBiReg))
                    biPartCycles.Add(tmpBiReg);
                else
                {
                    greenSpace.Add(tmpBiReg);
                }
            }
        }

        return cyclesList;
    }
    // depreciated
    public List<List<CiDyNode>> SubdivideLots(List<CiDyNode> blockRegion, float lotWidth, float lotDepth)
    {
        for (int i = 0; i < blockRegion.Count; i++)
        {
            CiDyNode curNode = blockRegion[i];

            // Set the Successors For Our Regions
            if (i == blockRegion.Count - 1)
            {
                curNode.succNode = blockRegion[0];
            }
            else
            {
                curNode.succNode = blockRegion[i + 1];
            }

            curNode.roadAccess = true;
        }

        lotDeviance = Mathf.Clamp(lotDeviance, 0.1f, 0.9f);

        // Create a Candidate Region Holder and Temporary Held Region Holders
        // Cycles - Phase 1 and Phase 2
        List<List<CiDyNode>> biPartCycles = new List<List<CiDyNode>>();

        biPartCycles.Add(blockRegion);

        List<CiDyNode> curRegion = new List<CiDyNode>();

        float tmpPlaceSize;

        // Create a List To Hold our CiDyLot Regions and a List of Acceptable Cycles WithinZoningRegions
        List<List<CiDyNode>> cyclesList = new List<List<CiDyNode>>();

        while (biPartCycles.Count > 0)
        {
            // Grab our Candidate Region & Pop it from the List
            curRegion = biPartCycles[0];

            // Calculate Longest Road and Longest Non Road Edge
            List<CiDyNode> longestRoad = GetLongestRoad(curRegion);
            if (longestRoad.Count > 0)
            {
                if (longestRoad[0].edgeLength <= lotWidth)
                {
                    longestRoad = GetLongestNonRoad(curRegion);

                    if (longestRoad[0].edgeLength <= lotDepth)
                    {
                        cyclesList.Add(curRegion);
                        biPartCycles.RemoveAt(0);
                        continue;
                    }
                    else
                    {
                        tmpPlaceSize = lotDepth;
                    }
                }
                else
                {
                    tmpPlaceSize = lotWidth;
                }
            }
            // If we don't have a Road Edge it's likely a greenSpace / lot so just check to see
            // if our current Region next planes have exceeded our Lot depth and if so cycles.Add
            else
            {
                longestRoad = GetLongestNonRoad(curRegion);
                if (longestRoad[0].edgeLength <= lotDepth)
                {
                    cyclesList.Add(curRegion);
                    biPartCycles.RemoveAt(0);
                    continue;
                }
                else
                {
                    tmpPlaceSize = lotDepth;
                }
            }

            // Decide on a Place on the LongestEdge to Place our Perpindicular Plane
            Vector3 tmpAvgP = CalcSplitPoint(longestRoad, tmpPlaceSize, lotDeviance);

            Vector3 point2 = tmpAvgP + longestRoad[0].perpendicular;

            // Split our Base into Two Regions via our Normal Plane
            List<List<CiDyNode>> splitFaces = SplitRegion(curRegion, tmpAvgP, point2);

            // Pop our Base Region off our List of candidate Regions
            biPartCycles.RemoveAt(0);

            // Now Loop Through Face BiPart List and Determine Whether the New Regions
            // will be added to our List of Candidate Regions based on the existance of Road Access
            for (int i = 0; i < splitFaces.Count; i++)
            {
                List<CiDyNode> tmpBiReg = splitFaces[i];

                if (HasRoadAccess(tmpBiReg))
                    biPartCycles.Add(tmpBiReg);
                else
                {
                    DeleteRegion(tmpBiReg);
                }
            }
        }
        return cyclesList;
    }

    // Get Initial Longest Road Segment from our Base Region
    List<CiDyNode> GetLongestRoad(List<CiDyNode> region)
    {
        List<CiDyNode> longestEdge = new List<CiDyNode>(0);
        float longestDist = 0;
        float tmpDist = 0;
        List<CiDyNode> tmpRoad = new List<CiDyNode>(0);

        for (int i = 0; i < region.Count; i++)
        {
            CiDyNode k1 = region[i];
            if (k1.isCorner)
            {
                if (k1.succNode.roadAccess)
                {
                    if (tmpRoad.Count == 0)
                    {
                        tmpRoad.Add(k1);
                        tmpDist += Vector3.Distance(k1.position, k1.succNode.position);
                    }
                    else
                    {
                        tmpRoad.Add(k1);
                        if (tmpDist > longestDist)
                        {
                            longestDist = tmpDist;
                            longestEdge = new List<CiDyNode>(tmpRoad);
                            longestEdge[0].edgeLength = Mathf.Round(tmpDist * 100.0f) / 100.0f;
                            tmpDist = 0;
                        }
                        tmpRoad.Clear();
                        if (i != region.Count - 1)
                        {
                            tmpRoad.Add(k1);
                            tmpDist += Vector3.Distance(k1.position, k1.succNode.position);
                        }
                    }
                }
                else
                {
                    if (tmpRoad.Count > 0)
                    {
                        tmpRoad.Add(k1);
                        if (tmpDist > longestDist)
                        {
                            longestDist = tmpDist;
                            longestEdge = new List<CiDyNode>(tmpRoad);
                            longestEdge[0].edgeLength = Mathf.Round(tmpDist * 100.0f) / 100.0f;
                            tmpDist = 0;
                        }
                        tmpRoad.Clear();
                    }
                }
            }
            else
            {
                if (tmpRoad.Count > 0)
                {
                    tmpRoad.Add(k1);
                    tmpDist += Vector3.Distance(k1.position, k1.succNode.position);
                }
            }
        }

        return longestEdge;
    }

    // Get Initial Longest Segment from our Base Region that's NonRoad Access for Splitting our Base Region
    List<CiDyNode> GetLongestNonRoad(List<CiDyNode> region)
    {
        List<CiDyNode> longestEdge = new List<CiDyNode>(0);
        float longestDist = 0;
        float tmpDist = 0;
        List<CiDyNode> tmpRoad = new List<CiDyNode>(0);

        for (int i = 0; i < region.Count; i++)
        {
            CiDyNode k1 = region[i];
            if (k1.isCorner)
            {
                if (!k1.succNode.roadAccess)
                {
                    if (tmpRoad.Count == 0)
                    {
                        tmpRoad.Add(k1);
                        tmpDist += Vector3.Distance(k1.position, k1.succNode.position);
                    }
                    else
                    {
                        tmpRoad.Add(k1);
                        if (tmpDist > longestDist)
                        {
                            longestDist = tmpDist;
                            longestEdge = new List<CiDyNode>(tmpRoad);
                            longestEdge[0].edgeLength = Mathf.Round(tmpDist * 100.0f) / 100.0f;
                            tmpDist = 0;
                        }
                        tmpRoad.Clear();
                        if (i != region.Count - 1)
                        {
                            tmpRoad.Add(k1);
                            tmpDist += Vector3.Distance(k1.position, k1.succNode.position);
                        }
                    }
                }
                else
                {
                    if (tmpRoad.Count > 0)
                    {
                        tmpRoad.Add(k1);
                        if (tmpDist > longestDist)
                        {
                            longestDist = tmpDist;
                            longestEdge = new List<CiDyNode>(tmpRoad);
                            longestEdge[0].edgeLength = Mathf.Round(tmpDist * 100.0f) / 100.0f;
                            tmpDist = 0;
                        }
                        tmpRoad.Clear();
                    }
                }
            }
            else
            {
                if (tmpRoad.Count > 0)
                {
                    tmpRoad.Add(k1);
                    tmpDist += Vector3.Distance(k1.position, k1.succNode.position);
                }
            }
        }

        // If We don't find a longestNonRoad return the same value as the longest road
        if (longestEdge.Count == 0)
        {
            longestEdge = GetLongestRoad(region);
        }
        return longestEdge;
    }

    // Calculate Split Point of the LongestEdge segment of our Base region to Fit as Many lots as possible in given segment
    // Gets the Steps by rounding length/splitSize, finds the midpoint by matching steps to the halfway point
    // and offsets it along the segment by the deviance
    Vector3 CalcSplitPoint(List<CiDyNode> longestEdge, float splitSize, float lotDeviance)
    {
        float tmpSteps = (Mathf.Round((longestEdge[0].edgeLength / splitSize)));
        float stepSize = 1 / tmpSteps;

        float tmpMask = (Mathf.Round(tmpSteps / 2)) * stepSize;

        Vector3 tmpLength = longestEdge[longestEdge.Count - 1].position - longestEdge[0].position;
        longestEdge[0].perpendicular = Vector3.Cross(Vector3.up, tmpLength);
        return longestEdge[0].position + tmpLength * (tmpMask + (lotDeviance * stepSize));
    }

    // Split our Region into Two Regions that can later be tested for RoadAccess
    // Sign Distance of Road and Testing for Offsets
    // Score movements around our lines for sign change
    // If we're on different sides of our line we test at the movement & create a new point
    // and be sure we can't move to that movement anymore
    List<List<CiDyNode>> SplitRegion(List<CiDyNode> region, Vector3 a, Vector3 b)
    {
        List<CiDyNode> newTestNodes = new List<CiDyNode>();

        // Calculate our Direction
        Vector3 direction = b - a;

        // Get the MagSqrt of our Direction
        float directionDist = direction.sqrMagnitude;

        // Create Scoring Mechanism to Split our Base Region
        for (int k = 0; k < region.Count; k += 2)
        {
            CiDyNode cNode = region[k];
            CiDyNode prevNode = cNode.succNode;

            //Round Floats to 2 Decimal Places to keep from getting crazy Xyz Rounding errors that failed in scoring comparisons which messed up bipartitation
            float tmpScoreV = ((a.x - b.x) * (cNode.position.z - a.z) - (a.z - b.z) * (cNode.position.x - a.x)) / (directionDist);
            tmpScoreV = Mathf.Round(tmpScoreV * 100.0f) / 100.0f;

            // Set our Current Node's Score to these values to use for Distance from Current Face
            cNode.s = (tmpScoreV);

            tmpScoreV = ((a.x - b.x) * (prevNode.position.z - a.z) - (a.z - b.z) * (prevNode.position.x - a.x)) / (directionDist);
            tmpScoreV = Mathf.Round(tmpScoreV * 100.0f) / 100.0f;

            //Set our Successor Node's Score to these values to use for Distance from Current Face
            prevNode.s = (tmpScoreV);
        }

        // Create New Scrore Point Nodes based on Sign Changes and Store in a List
        for (int j = 0; j < region.Count; j++)
        {
            CiDyNode curPoint = region[j];
            CiDyNode prevNode = curPoint.succNode;
            // A sign change between a node and its successor means that edge crosses the cut. A
            // score of 0 is counted with the non-positive side, so a node lying on the line
            // produces one crossing, not two.
            if ((curPoint.s > 0 && prevNode.s <= 0) || (curPoint.s <= 0 && prevNode.s > 0))
            {
                Vector3 lineSeg2 = prevNode.position - curPoint.position;

                float vTest = direction.x * lineSeg2.z - direction.z * lineSeg2.x;

                Vector3 lineSeg = a - curPoint.position;

                // r is the crossing's parameter along the cutting line and s is its parameter
                // along the region edge. Example: s 0.5 puts the new node halfway between curPoint
                // and its successor.
                float r = (lineSeg.z * lineSeg2.x - lineSeg.x * lineSeg2.z) / vTest;
                float s = (lineSeg.z * direction.x - lineSeg.x * direction.z) / vTest;

                // If one of the scores is zero that node lies on the line and is used directly
                Vector3 tmpPos = curPoint.position + s * lineSeg2;
                CiDyNode newPointNode;

                // A node that lies exactly on the line is reused as the crossing instead of
                // creating a duplicate point at the same spot.
                if (curPoint.s == 0)
                {
                    newPointNode = curPoint;
                }
                else if (prevNode.s == 0)
                {
                    newPointNode = prevNode;
                }
                else
                {
                    newPointNode = NewNode("V" + nodeCount2, tmpPos, nodeCount2);
                    newPointNode.name = "V" + nodeCount2;
                    curPoint.succNode = newPointNode;
                    newPointNode.succNode = prevNode;
                    // The new node is spliced in after curPoint, and j is advanced past it so the
                    // new edge is not tested again.
                    region.Insert(j, newPointNode);
                    j += 1;
                }

                newPointNode.r = r;
                newPointNode.roadAccess = curPoint.roadAccess;
                newPointNode.isCorner = true;
                newTestNodes.Add(newPointNode);
            }
        }

        // Sorting by position along the cutting line makes consecutive pairs, 0-1 and 2-3, the
        // entry and exit points of each chord through the region. The pairing loop below reads
        // newTestNodes[i + 1], so it expects an even count.
        newTestNodes = newTestNodes.OrderBy(x => x.r).ToList();

        // Clear Scores so we Start all Over Again
        for (int i = 0; i < region.Count; i++)
        {
            CiDyNode curPoint = region[i];
            CiDyNode prevNode = curPoint.succNode;
            curPoint.s = 0;
            prevNode.s = 0;
        }

        // Pick-Off AddPoints
        for (int i = 0; i < newTestNodes.Count; i += 2)
        {
            CiDyNode newP = newTestNodes[i];

            CiDyNode newP2 = newTestNodes[i + 1];

            CiDyNode newPointNode = NewNode("V" + nodeCount2, newP.position, nodeCount2);
            newPointNode.name = "V" + nodeCount2;

            CiDyNode prevNode = NewNode("V" + nodeCount2, newP2.position, nodeCount2);
            prevNode.name = "V" + nodeCount2;

            newPointNode.succNode = newP.succNode;
            newPointNode.roadAccess = newP.roadAccess;
            prevNode.succNode = newP2.succNode;
            prevNode.roadAccess = newP2.roadAccess;

            // Each crossing is duplicated. The original now jumps across the chord to the
            // partner's copy, and the copy keeps the old successor. This turns one loop into two.
            // The chord edges are marked without road access.
            newP.succNode = prevNode;
            newP.roadAccess = false;

            // Essentially Switching direction of nodes wrt to the Splits.
            newP2.succNode = newPointNode;
            newP2.roadAccess = false;

            if (newP.isCorner)
            {
                newPointNode.isCorner = true;
            }

            if (newP2.isCorner)
            {
                prevNode.isCorner = true;
            }
        }

        List<List<CiDyNode>> subRegions = new List<List<CiDyNode>>();

        // Traverse each Split Node to collect the Regions
        foreach (CiDyNode tmpNode in newTestNodes)
        {
            List<CiDyNode> xTraversal = new List<CiDyNode>();

            CiDyNode Loop = tmpNode;
            bool found = false;
            // Walks succNode from each crossing until it returns to the start. s = 1 marks nodes
            // already visited, so a piece reached from a second crossing is collected only once.
            do
            {
                if (Loop.s > 0)
                {
                    found = true;
                    break;
                }
                Loop.s = 1;

                Loop = Loop.succNode;
                xTraversal.Add(Loop);
            }
            while (Loop != tmpNode);

            // If we ran into an already visited node don't add it to our subRegions
            if (!found)
                subRegions.Add(xTraversal);
        }

        return subRegions;
    }
    // Similar Process to Split Region to Evaluate Each Longest Face of our Blocked Regions
    // for Splitting into Lots
    public List<List<CiDyNode>> SubdivideLots2(List<CiDyNode> blockRegion, float lotWidth, float lotDepth)
    {
        for (int i = 0; i < blockRegion.Count; i++)
        {
            CiDyNode curNode = blockRegion[i];

            // Set the Successors For Our Regions
            if (i == blockRegion.Count - 1)
            {
                curNode.succNode = blockRegion[0];
            }
            else
            {
                curNode.succNode = blockRegion[i + 1];
            }

            curNode.roadAccess = true;
        }

        bool initLotSizeCheck = true;
        // Clamping keeps the offset strictly inside one step, so the cut never lands exactly on a
        // lot boundary.
        lotDeviance = Mathf.Clamp(lotDeviance, 0.1f, 0.9f);

        // Create a Candidate Region Holder and Temporary Held Region Holders
        // Cycles - Phase 1 and Phase 2
        List<List<CiDyNode>> biPartCycles = new List<List<CiDyNode>>();

        biPartCycles.Add(blockRegion);

        List<CiDyNode> curRegion = new List<CiDyNode>();

        float tmpPlaceSize;

        // Create a List To Hold our CiDyLot Regions and a List of Acceptable Cycles WithinZoningRegions
        List<List<CiDyNode>> cyclesList = new List<List<CiDyNode>>();

        while (biPartCycles.Count > 0)
        {
            // Grab our Candidate Region & Pop it from the List
            curRegion = biPartCycles[0];

            // Calculate Longest Road and Longest Non Road Edge
            CiDyNode longestRoad = GetLongestRoad2(curRegion);

            // Check and see if our lot width is greater than our longest road
            // center it on our longest road minus 0.1f
            if (longestRoad.edgeLength <= lotWidth && initLotSizeCheck)
            {
                lotWidth = longestRoad.edgeLength - 0.1f;
            }

            if (initLotSizeCheck)
                initLotSizeCheck = false;

            // When the road side already fits, the piece is cut across its depth along the longest
            // non-road edge. It is accepted as a lot only once that edge fits lotDepth as well.
            if (longestRoad.edgeLength <= lotWidth)
            {
                longestRoad = GetLongestNonRoad2(curRegion);

                if (longestRoad.edgeLength <= lotDepth)
                {
                    cyclesList.Add(curRegion);
                    biPartCycles.RemoveAt(0);
                    continue;
                }
                else
                {
                    tmpPlaceSize = lotDepth;
                }
            }
            else
            {
                tmpPlaceSize = lotWidth;
            }

            // Decide on a Place on the LongestEdge to Place our Perpindicular Plane
            Vector3 tmpAvgP = CalcSplitPoint2(longestRoad, tmpPlaceSize, lotDeviance);

            Vector3 point2 = tmpAvgP + longestRoad.perpendicular;

            // Split our Base into Two Regions via our Normal Plane
            List<List<CiDyNode>> splitFaces = SplitRegion2(curRegion, tmpAvgP, point2);

            // Pop our Base Region off our List of candidate Regions
            biPartCycles.RemoveAt(0);

            // Now Loop Through Face BiPart List and Determine Whether the New Regions
            // will be added to our List of Candidate Regions based on the existance of Road Access
            for (int i = 0; i < splitFaces.Count; i++)
            {
                List<CiDyNode> tmpBiReg = splitFaces[i];

                if (HasRoadAccess(tmpBiReg))
                    biPartCycles.Add(tmpBiReg);
                else
                {
                    DeleteRegion(tmpBiReg);
                }
            }
        }
        return cyclesList;
    }

    /// <summary>
    /// Same as the overload above, except that pieces without road access are returned through
    /// greenSpace instead of being discarded.
    /// </summary>
    public List<List<CiDyNode>> SubdivideLots2(List<CiDyNode> blockRegion, float lotWidth, float lotDepth, ref List<List<CiDyNode>> greenSpace)
    {
        for (int i = 0; i < blockRegion.Count; i++)
        {
            CiDyNode curNode = blockRegion[i];

            // Set the Successors For Our Regions
            if (i == blockRegion.Count - 1)
            {
                curNode.succNode = blockRegion[0];
            }
            else
            {
                curNode.succNode = blockRegion[i + 1];
            }

            curNode.roadAccess = true;
        }

        bool initLotSizeCheck = true;
        lotDeviance = Mathf.Clamp(lotDeviance, 0.1f, 0.9f);

        // Create a Candidate Region Holder and Temporary Held Region Holders
        // Cycles - Phase 1 and Phase 2
        List<List<CiDyNode>> biPartCycles = new List<List<CiDyNode>>();

        biPartCycles.Add(blockRegion);

        List<CiDyNode> curRegion = new List<CiDyNode>();

        float tmpPlaceSize;

        // Create a List To Hold our CiDyLot Regions and a List of Acceptable Cycles WithinZoningRegions
        List<List<CiDyNode>> cyclesList = new List<List<CiDyNode>>();

        greenSpace = new List<List<CiDyNode>>(0);

        while (biPartCycles.Count > 0)
        {
            // Grab our Candidate Region & Pop it from the List
            curRegion = biPartCycles[0];

            // Calculate Longest Road and Longest Non Road Edge
            CiDyNode longestRoad = GetLongestRoad2(curRegion);

            // Check and see if our lot width is greater than our longest road
            // center it on our longest road minus 0.1f
            if (longestRoad.edgeLength <= lotWidth && initLotSizeCheck)
            {
                lotWidth = longestRoad.edgeLength - 0.1f;
            }

            if (initLotSizeCheck)
                initLotSizeCheck = false;

            if (longestRoad.edgeLength <= lotWidth)
            {
                longestRoad = GetLongestNonRoad2(curRegion);

                if (longestRoad.edgeLength <= lotDepth)
                {
                    cyclesList.Add(curRegion);
                    biPartCycles.RemoveAt(0);
                    continue;
                }
                else
                {
                    tmpPlaceSize = lotDepth;
                }
            }
            else
            {
                tmpPlaceSize = lotWidth;
            }

            // Decide on a Place on the LongestEdge to Place our Perpindicular Plane
            Vector3 tmpAvgP = CalcSplitPoint2(longestRoad, tmpPlaceSize, lotDeviance);

            Vector3 point2 = tmpAvgP + longestRoad.perpendicular;

            // Split our Base into Two Regions via our Normal Plane
            List<List<CiDyNode>> splitFaces = SplitRegion2(curRegion, tmpAvgP, point2);

            // Pop our Base Region off our List of candidate Regions
            biPartCycles.RemoveAt(0);

            // Now Loop Through Face BiPart List and Determine Whether the New Regions
            // will be added to our List of Candidate Regions based on the existance of Road Access
            for (int i = 0; i < splitFaces.Count; i++)
            {
                List<CiDyNode> tmpBiReg = splitFaces[i];

                if (HasRoadAccess(tmpBiReg))
                    biPartCycles.Add(tmpBiReg);
                else
                {
                    greenSpace.Add(tmpBiReg);
                }
            }
        }
        return cyclesList;
    }

    // Refactored Longest Road/NonRoad Functions working on single Edge Segments
    CiDyNode GetLongestRoad2(List<CiDyNode> region)
    {
        CiDyNode longestEdge = null;
        float longestDist = 0;
        float tmpDist = 0;

        for (int i = 0; i < region.Count; i++)
        {
            // Get the Node
            CiDyNode k1 = region[i];
            if (k1.roadAccess)
            {
                tmpDist = Vector3.Distance(k1.position, k1.succNode.position);
                if (tmpDist > longestDist)
                {
                    longestEdge = k1;
                    longestDist = tmpDist;
                    k1.edgeLength = Mathf.Round(tmpDist * 100.0f) / 100.0f;
                }
            }
        }
        return longestEdge;
    }

    CiDyNode GetLongestNonRoad2(List<CiDyNode> region)
    {
        CiDyNode longestEdge = null;
        float longestDist = 0;
        float tmpDist = 0;

        for (int i = 0; i < region.Count; i++)
        {
            if (region[i].roadAccess == false)
            {
                CiDyNode k1 = region[i];

                tmpDist = Vector3.Distance(k1.position, k1.succNode.position);

                if (tmpDist > longestDist)
                {
                    longestEdge = k1;
                    longestDist = tmpDist;
                    k1.edgeLength = Mathf.Round(tmpDist * 100.0f) / 100.0f;
                }
            }
        }
        // A region with no non-road edge falls back to its longest road edge, so callers never
        // receive null as long as some edge has road access.
        if (longestEdge == null)
        {
            longestEdge = GetLongestRoad2(region);
        }
        return longestEdge;
    }

    // Refactored CalcSplitPoint for Easier Calc around Selected Longest Edge Segment
    Vector3 CalcSplitPoint2(CiDyNode longestEdge, float splitSize, float lotDeviance)
    {
        float tmpSteps = (Mathf.Round((longestEdge.edgeLength / splitSize)));
        float stepSize = 1 / tmpSteps;

        float tmpMask = (Mathf.Round(tmpSteps / 2)) * stepSize;

        Vector3 tmpLength = longestEdge.succNode.position - longestEdge.position;
        // perpendicular is stored on the edge node because the caller adds it to the split point
        // to get the second point of the cutting line.
        longestEdge.perpendicular = Vector3.Cross(Vector3.up, tmpLength);

        return longestEdge.position + tmpLength * (tmpMask + (lotDeviance * stepSize));
    }

    // Refactored SplitRegion that doesn't mark the new Split Nodes as Corners
    List<List<CiDyNode>> SplitRegion2(List<CiDyNode> region, Vector3 a, Vector3 b)
    {
        List<CiDyNode> newTestNodes = new List<CiDyNode>();

        // Calculate our Direction Here -
        Vector3 direction = b - a;

        // Get the MagSqrt of our Direction
        float directionDist = direction.sqrMagnitude;

        // Create Scoring Mechanism to Split our Base Region
        for (int k = 0; k < region.Count; k += 2)
        {
            CiDyNode cNode = region[k];
            CiDyNode prevNode = cNode.succNode;

            //Round Floats to 2 Decimal Places to keep from getting crazy Xyz Rounding errors that failed in scoring comparisons which messed up bipartitation
            float tmpScoreV = ((a.x - b.x) * (cNode.position.z - a.z) - (a.z - b.z) * (cNode.position.x - a.x)) / (directionDist);
            tmpScoreV = Mathf.Round(tmpScoreV * 100.0f) / 100.0f;

            // Set our Current Node's Score to these values to use for Distance from Current Face
            cNode.s = (tmpScoreV);

            tmpScoreV = ((a.x - b.x) * (prevNode.position.z - a.z) - (a.z - b.z) * (prevNode.position.x - a.x)) / (directionDist);
            tmpScoreV = Mathf.Round(tmpScoreV * 100.0f) / 100.0f;


            //Set our Successor Node's Score to these values to use for Distance from Current Face
            prevNode.s = (tmpScoreV);
        }

        // Create New Scrore Point Nodes based on Sign Changes and Store in a List
        for (int j = 0; j < region.Count; j++)
        {
            CiDyNode curPoint = region[j];
            CiDyNode prevNode = curPoint.succNode;
            if ((curPoint.s > 0 && prevNode.s <= 0) || (curPoint.s <= 0 && prevNode.s > 0))
            {
                Vector3 lineSeg2 = prevNode.position - curPoint.position;

                float vTest = direction.x * lineSeg2.z - direction.z * lineSeg2.x;

                Vector3 lineSeg = a - curPoint.position;

                float r = (lineSeg.z * lineSeg2.x - lineSeg.x * lineSeg2.z) / vTest;
                float s = (lineSeg.z * direction.x - lineSeg.x * direction.z) / vTest;

                // If one of the scores is zero that node lies on the line and is used directly
                Vector3 tmpPos = curPoint.position + s * lineSeg2;
                CiDyNode newPointNode;

                if (curPoint.s == 0)
                {
                    newPointNode = curPoint;
                }
                else if (prevNode.s == 0)
                {
                    newPointNode = prevNode;
                }
                else
                {
                    newPointNode = NewNode("V" + nodeCount2, tmpPos, nodeCount2);
                    newPointNode.name = "V" + nodeCount2;
                    curPoint.succNode = newPointNode;
                    newPointNode.succNode = prevNode;
                    region.Insert(j, newPointNode);
                    j += 1;
                }

                newPointNode.r = r;
                newPointNode.roadAccess = curPoint.roadAccess;
                newTestNodes.Add(newPointNode);
            }
        }

        newTestNodes = newTestNodes.OrderBy(x => x.r).ToList();

        // Clear Scores so we Start all Over Again
        for (int i = 0; i < region.Count; i++)
        {
            CiDyNode curPoint = region[i];
            CiDyNode prevNode = curPoint.succNode;
            curPoint.s = 0;
            prevNode.s = 0;
        }

        // Pick-Off AddPoints
        for (int i = 0; i < newTestNodes.Count; i += 2)
        {

            CiDyNode newP = newTestNodes[i];

            CiDyNode newP2 = newTestNodes[i + 1];

            CiDyNode newPointNode = NewNode("V" + nodeCount2, newP.position, nodeCount2);
            newPointNode.name = "V" + nodeCount2;

            CiDyNode prevNode = NewNode("V" + nodeCount2, newP2.position, nodeCount2);
            prevNode.name = "V" + nodeCount2;

            newPointNode.succNode = newP.succNode;
            newPointNode.roadAccess = newP.roadAccess;

            prevNode.succNode = newP2.succNode;
            prevNode.roadAccess = newP2.roadAccess;

            newP.succNode = prevNode;
            newP.roadAccess = false;

            // Essentially Switching direction of nodes wrt to the Splits.
            newP2.succNode = newPointNode;
            newP2.roadAccess = false;
        }

        List<List<CiDyNode>> subRegions = new List<List<CiDyNode>>();

        // Traverse each Split Node to collect the Regions
        foreach (CiDyNode tmpNode in newTestNodes)
        {
            List<CiDyNode> xTraversal = new List<CiDyNode>();

            CiDyNode Loop = tmpNode;
            bool found = false;
            do
            {
                if (Loop.s > 0)
                {
                    found = true;
                    break;
                }
                Loop.s = 1;

                Loop = Loop.succNode;
                xTraversal.Add(Loop);
            }
            while (Loop != tmpNode);

            // If we ran into an already visited node don't add it to our subRegions
            if (!found)
                subRegions.Add(xTraversal);
        }

        return subRegions;
    }

    // Conducts a check to see if our Bipartition region Faces have RoadAccess
    bool HasRoadAccess(List<CiDyNode> region)
    {
        for (int i = 0; i < region.Count; i++)
        {
            CiDyNode node = region[i];
            if (node.roadAccess)
            {
                return true;
            }
        }

        return false;
    }

    // Deletes a Region that has NoRoadAccess
    void DeleteRegion(List<CiDyNode> badRegion)
    {
        badRegion.Clear();
    }

    // Public Interface Functions
    // Clear the Graph.
    public void ClearGraph()
    {
        if (masterGraph.Count > 0)
        {
            // The increment and decrement cancel, so i stays 0 for every pass. This only ends
            // because DestroyMasterNode removes masterGraph[0] from the list each time, so the
            // count shrinks by one per pass. If that removal stops happening, the loop never
            // terminates.
            for (int i = 0; i < masterGraph.Count; i--, i++)
            {
                DestroyMasterNode(masterGraph[i]);
            }
            masterGraph.Clear();
            nodeCount = 0;
            nodeCount2 = 0;
        }
        if (cells.Count > 0)
        {
            ClearCells();
        }
        if (roads.Count > 0)
        {
            for (int i = 0; i < roads.Count; i++)
            {
                DestroyImmediate(roads[i]);
            }
            roads.Clear();
        }

        if (graphEdges.Count > 0)
        {
            graphEdges.Clear();
        }
    }

    // Clear the Cells Selectively
    public void ClearCells()
    {
        for (int i = 0; i < cells.Count; i++)
        {
            DestroyImmediate(cells[i].holder);
        }
        cells.Clear();
        runtimeCycles.Clear();
        cycles.Clear();
    }

    // If a Node has been moved then we need to Selectively Update and Regenerate our lot for the Cells Associated
    // with our Node.

    #region CellManagement
    public void UpdateNodesCell(CiDyNode movedNode)
    {
        string tName = movedNode.name;

        if (cells.Count > 0)
        {
            for (int i = 0; i < cells.Count; i++)
            {
                List<CiDyNode> cell = cells[i].cycleNodes;
                for (int j = 0; j < cell.Count; j++)
                {
                    if (tName == cell[j].name)
                    {
                        cells[i].UpdateCell();
                        break;
                    }
                }
            }
        }
    }

    // If a CiDyRoad Node has Moved then we need to selectively Update and Regenerate our lot for the Cells
    // Associated with both of it's CiDyNodes
    public void UpdateRoadCell(CiDyRoad movedRoad)
    {
        string node1 = movedRoad.nodeA.name;
        string node2 = movedRoad.nodeB.name;

        if (cells.Count > 0)
        {
            for (int i = 0; i < cells.Count; i++)
            {
                List<CiDyNode> cell = cells[i].cycleNodes;
                for (int j = 0; j < cell.Count; j++)
                {
                    if (cell[j].name == node1 || cell[j].name == node2)
                    {
                        cells[i].UpdateCell();
                        break;
                    }
                }
            }
        }
    }

    // Regenerate the lots for each cell in the Graph (Should not be called often)
    public void RegenerateCells()
    {
        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].UpdateCell();
        }
    }
    #endregion CellManagement

    // Update and Resync all Cells in our Graph, Add New Cells, Destroy Invalid Cells.
    public void UpdateCells(List<List<CiDyNode>> cyclesList)
    {
        // This copy must be taken before DuplicateCell removes matched cycles from cyclesList.
        // CreateCells looks each remaining cycle up in runtimeCycles by reference, so the copy has
        // to hold the full original set with the same list objects.
        runtimeCycles = new List<List<CiDyNode>>(cyclesList);

        if (cells.Count > 0)
        {
            for (int i = 0; i < cells.Count; ++i)
            {
                List<CiDyNode> curCell = cells[i].cycleNodes;
                // A match is also removed from cyclesList. Only unmatched cycles reach
                // CreateCells, so cells that still fit are kept instead of being rebuilt.
                if (!DuplicateCell(curCell, ref cyclesList))
                {
                    // This Cell no longer matches our CyclesList
                    DestroyImmediate(cells[i].holder);
                    cells.RemoveAt(i);
                    // Steps back after RemoveAt so the element that shifted into slot i is not
                    // skipped.
                    i--;
                }
            }
            if (cyclesList.Count > 0)
            {
                CreateCells(cyclesList);
            }
        }
        else
        {
            CreateCells(cyclesList);
        }
    }

    // Test if a CiDyNode is part of a Boundary Road
    // via comparing it to the Cycle Nodes of the Cell
    public bool IsBoundaryNode(CiDyCell curCell, CiDyNode curNode)
    {
        List<CiDyNode> boundaryNodes = curCell.cycleNodes;

        for (int i = 0; i < boundaryNodes.Count; i++)
        {
            if (curNode.name == boundaryNodes[i].name)
            {
                return true;
            }
        }

        return false;
    }

    // Create a CiDyCell for our Cycle of CiDyNodes and Place a Cell Gameobject there
    void CreateCells(List<List<CiDyNode>> cyclesList)
    {
        for (int i = 0; i < cyclesList.Count; i++)
        {
            GameObject newCell = new GameObject("Tmp");
            newCell.layer = LayerMask.NameToLayer(cellTag);
            newCell.tag = cellTag;
            newCell.transform.parent = cellsHolder.transform;
            CiDyCell cdyCell = newCell.AddComponent<CiDyCell>();

            cdyCell.buildingType = (CiDyCell.BuildingType)buildingType;
            cdyCell.holder = newCell;
            cdyCell.SetGraph(this);
            // IndexOf compares list references, not contents. It finds the cycle only because
            // runtimeCycles is a shallow copy holding the same list objects as cyclesList.
            int cyclesIndex = runtimeCycles.IndexOf(cyclesList[i]);
            cdyCell.UpdateCellCycle(cyclesIndex);
            cells.Add(cdyCell);
        }
    }

    /// <summary>
    /// Two cycles count as the same when they have equal length and newCycle's first two names
    /// appear as consecutive nodes in an existing cell.
    /// </summary>
    bool DuplicateCell(List<CiDyNode> newCycle)
    {
        if (cells.Count == 0)
        {
            return false;
        }
        for (int iCell = 0; iCell < cells.Count; iCell++)
        {
            List<CiDyNode> cycle = cells[iCell].cycleNodes;
            if (cycle.Count == newCycle.Count)
            {
                for (int iCycle = 0; iCycle < cycle.Count; iCycle++)
                {
                    CiDyNode curNode = cycle[iCycle];

                    if (curNode.name == newCycle[0].name)
                    {
                        CiDyNode nextNode;
                        if (iCycle < cycle.Count - 1)
                        {
                            nextNode = cycle[iCycle + 1];
                        }
                        else
                        {
                            nextNode = cycle[0];
                        }
                        if (nextNode != null && nextNode.name == newCycle[1].name)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                continue;
            }
        }
        return false;
    }

    // Test if the Cell matches a Cycle of the List and remove that Cycle from the List
    bool DuplicateCell(List<CiDyNode> newCell, ref List<List<CiDyNode>> curList)
    {
        for (int i = 0; i < curList.Count; i++)
        {
            List<CiDyNode> lot = curList[i];
            if (lot.Count == newCell.Count)
            {
                int idx = 0;
                for (int j = 0; j < lot.Count; j++)
                {
                    // foundStart is reset on every j, so each occurrence of newCell[0] in the lot
                    // is tried as a starting point.
                    bool foundStart = false;
                    if (!foundStart)
                    {
                        if (lot[j].name == newCell[0].name)
                        {
                            foundStart = true;
                            idx = j;
                            for (int k = 0; k < newCell.Count; k++)
                            {
                                if (newCell[k].name != lot[idx].name)
                                {
                                    break;
                                }
                                if (k == newCell.Count - 1)
                                {
                                    curList.RemoveAt(i);
                                    return true;
                                }
                                if (idx < lot.Count - 1)
                                    idx++;
                                else
                                    idx = 0;
                            }

                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Visits each road's lane type. Every case is currently empty.
    /// </summary>
    void BuildTrafficData()
    {
        for (int i = 0; i < roads.Count; i++)
        {
            CiDyRoad tmpRoad = roads[i].GetComponent<CiDyRoad>();
            switch (tmpRoad.laneType)
            {
                case CiDyRoad.LaneType.OneLane:
                    break;
                case CiDyRoad.LaneType.TwoLane:
                    break;
                case CiDyRoad.LaneType.FourLane:
                    break;
                case CiDyRoad.LaneType.SixLane:
                    break;
            }
        }
    }
}
