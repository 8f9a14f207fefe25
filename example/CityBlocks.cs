using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The city designer's calls on cycles, cells, lots and the terrain blend: a small grid of blocks on
// the flat part of the terrain, its cells with their lots and buildings, then the terrain blended
// to it.
public static class CityBlocks
{
    public static void Run(CityScene scene)
    {
        CiDyGraph graph = scene.graph;
        graph.ClearGraph();
        Console.WriteLine("City: graph cleared for the blocks");

        // A 3 x 3 grid of nodes 100 apart, its 12 roads and a dead end from the east middle node
        CiDyNode[,] grid = new CiDyNode[3, 3];
        for (int ix = 0; ix < 3; ix++)
        {
            for (int iz = 0; iz < 3; iz++)
            {
                grid[ix, iz] = graph.NewMasterNode(scene.Ground(120 + 100 * ix, 120 + 100 * iz), 5);
            }
        }
        for (int ix = 0; ix < 3; ix++)
        {
            for (int iz = 0; iz < 3; iz++)
            {
                if (ix < 2)
                    graph.ConnectNodes(grid[ix, iz], grid[ix + 1, iz], 10, 10, 2);
                if (iz < 2)
                    graph.ConnectNodes(grid[ix, iz], grid[ix, iz + 1], 10, 10, 2);
            }
        }
        CiDyNode tip = graph.NewMasterNode(scene.Ground(400, 220), 5);
        graph.ConnectNodes(grid[2, 1], tip, 10, 10, 2);
        Console.WriteLine("City: grid of " + graph.masterGraph.Count + " nodes and " + graph.roads.Count + " roads, dead end to " + tip.name);

        // Cycles to cells, each with its sidewalks, lots and buildings
        List<List<CiDyNode>> cycles = graph.FindCycles();
        Console.WriteLine("City: " + cycles.Count + " cycles found");
        graph.buildingType = CiDyGraph.BuildingType.Residential;
        graph.UpdateCells(cycles);
        foreach (CiDyCell cell in graph.cells)
            Describe(cell);

        // The same cycles again keep the cells
        CiDyCell first = graph.cells[0];
        graph.UpdateCells(graph.FindCycles());
        Console.WriteLine("City: cells updated again, " + graph.cells.Count + " cells, first kept: " + (first == graph.cells[0]));

        // Moving a corner node rebuilds its cell
        CiDyNode corner = grid[0, 0];
        Vector3 target = scene.Ground(105, 112);
        Console.WriteLine("City: move " + corner.name + " to " + target + (graph.MovedNode(ref corner, target) ? " done" : " refused"));
        foreach (CiDyCell cell in graph.cells)
        {
            if (cell.cycleNodes.Contains(corner))
                Describe(cell);
        }

        // Removing the road north of the centre joins two blocks into one
        string road = new CiDyEdge(grid[1, 1], grid[1, 2]).name;
        graph.DestroyRoad(road);
        graph.UpdateCells(graph.FindCycles());
        Console.WriteLine("City: road " + road + " removed, " + graph.cells.Count + " cells");
        foreach (CiDyCell cell in graph.cells)
        {
            if (cell.cycleNodes.Count > 4)
                Describe(cell);
        }

        graph.DisableCellGraphics();
        Console.WriteLine("City: sidewalks hidden: " + !graph.cells[0].sideWalkHolders[0].activeSelf);
        graph.EnableCellGraphics();
        Console.WriteLine("City: sidewalks shown: " + graph.cells[0].sideWalkHolders[0].activeSelf);

        // Blend the terrain to the city, one step per cell, road and node
        Vector3 lotCentre = CiDyUtils.FindCentroid(graph.cells[0].cidyLots[0].lotPrint, true);
        float before = scene.terrain.SampleHeight(lotCentre);
        IEnumerator blend = graph.BlendTerrain();
        int steps = 0;
        while (blend.MoveNext())
        {
            steps++;
            if (steps % 10 == 0)
                Console.WriteLine("City: blending, " + scene.designer.blendProgress + "%");
        }
        Console.WriteLine("City: terrain blended in " + steps + " steps, " + scene.designer.blendProgress + "%; ground under a lot at " + lotCentre + " from " + before.ToString("F2") + " to " + scene.terrain.SampleHeight(lotCentre).ToString("F2"));

        graph.RestoreOriginalTerrainHeights();
        Console.WriteLine("City: original heights restored, ground under the lot at " + scene.terrain.SampleHeight(lotCentre).ToString("F2"));

        graph.ClearCells();
        Console.WriteLine("City: cells cleared, " + graph.cells.Count + " cells, " + graph.cellsHolder.transform.childCount + " cell objects");
    }

    // What a cell holds
    static void Describe(CiDyCell cell)
    {
        int buildings = 0;
        int lights = 0;
        int signs = 0;
        foreach (Transform child in cell.holder.transform)
        {
            if (child.name.StartsWith("PathLight"))
                lights++;
            else if (child.name.StartsWith("StopSign"))
                signs++;
            else if (child.name.EndsWith("Building(Clone)"))
                buildings++;
        }
        Console.WriteLine("City: " + cell.name + " (" + cell.buildingType + ") at " + cell.transform.position + ": " + cell.sideWalkHolders.Length + " sidewalks, " + cell.cidyLots.Count + " lots, " + buildings + " buildings, " + lights + " path lights, " + signs + " stop signs");
    }
}
