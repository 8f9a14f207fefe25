using System.Collections.Generic;
using UnityEngine;

// Minimum Cycle Basis of the Graph (skeleton: filled by the city framework part 2 issue)
public static class CiDyMCB
{
    public static List<List<CiDyNode>> ExtractCells(List<CiDyNode> nodes, ref List<List<CiDyNode>> filaments)
    {
        return new List<List<CiDyNode>>();
    }
}
