using System.Collections.Generic;
using UnityEngine;

// A Road between two CiDyNodes (skeleton: filled by the city framework part 1 issue)
public class CiDyRoad : MonoBehaviour
{
    public enum LaneType { OneLane, TwoLane, FourLane, SixLane };

    public LaneType laneType;
    public float width;
    public CiDyNode nodeA;
    public CiDyNode nodeB;

    public void InitilizeRoad(List<Vector3> knots, float newWidth, int segmentLength, int flattenAmount, CiDyNode newNodeA, CiDyNode newNodeB, GameObject roadObject, CiDyGraph newGraph)
    {
        width = newWidth;
        nodeA = newNodeA;
        nodeB = newNodeB;
    }

    public void ReplotRoad(List<Vector3> knots)
    {
    }

    public void UpdateRoadNodes()
    {
    }
}
