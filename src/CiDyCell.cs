using System.Collections.Generic;
using UnityEngine;

// A City Block inside a Cycle of the Graph (skeleton: filled by the city framework part 2 issue)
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

    public void SetGraph(CiDyGraph newGraph)
    {
        graph = newGraph;
    }

    public void UpdateCellCycle(int index)
    {
    }

    public void UpdateCell()
    {
    }

    public void DisableGraphic()
    {
    }

    public void EnableGraphic()
    {
    }
}
