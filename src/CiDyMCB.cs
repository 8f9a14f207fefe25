using System.Collections.Generic;
using UnityEngine;

// Minimum Cycle Basis of the planar Road Graph seen from above (the X-Z Plane)
// Each bounded Face is returned once as a Cycle of its Nodes in Counter ClockWise order (seen from above,
// +x right and +z ahead) without repeating the first Node. Chains of Roads that lie on no Cycle
// (dead ends and bridges) are returned as Filaments. The Nodes' own links are never changed.
public static class CiDyMCB
{
    public static List<List<CiDyNode>> ExtractCells(List<CiDyNode> nodes, ref List<List<CiDyNode>> filaments)
    {
        List<List<CiDyNode>> cells = new List<List<CiDyNode>>();
        if (filaments == null)
            filaments = new List<List<CiDyNode>>();

        // Copy the Adjacency of the Graph so we can remove Edges freely
        Dictionary<CiDyNode, List<CiDyNode>> adj = CopyAdjacency(nodes);

        // Remove the Dead Ends first, chain by chain from their Tips
        ExtractChains(adj, adj, filaments);

        // What is left are Cycles joined by Bridges. Move the Bridges into their own Graph and chain them
        Dictionary<CiDyNode, List<CiDyNode>> bridges = FindBridges(adj);
        ExtractChains(bridges, adj, filaments);

        // Every Edge left lies on a Cycle, Walk the Faces on the left of each directed Edge
        HashSet<(CiDyNode, CiDyNode)> walked = new HashSet<(CiDyNode, CiDyNode)>();
        foreach (KeyValuePair<CiDyNode, List<CiDyNode>> pair in adj)
        {
            for (int i = 0; i < pair.Value.Count; i++)
            {
                if (walked.Contains((pair.Key, pair.Value[i])))
                    continue;

                List<CiDyNode> walk = WalkFace(adj, pair.Key, pair.Value[i], walked);
                // A Walk may touch a Node twice (Cycles sharing a Node), so split it into simple Cycles
                // Only Counter ClockWise Cycles bound a Face on their inside, the others are outer Boundaries
                List<List<CiDyNode>> loops = SplitWalk(walk);
                for (int j = 0; j < loops.Count; j++)
                {
                    if (loops[j].Count >= 3 && SignedArea(loops[j]) > 0)
                        cells.Add(loops[j]);
                }
            }
        }
        return cells;
    }

    // Copy the Links of the Nodes both ways. Links are matched to the Nodes by name, and Links to
    // Nodes that are not in the List are left out
    static Dictionary<CiDyNode, List<CiDyNode>> CopyAdjacency(List<CiDyNode> nodes)
    {
        Dictionary<CiDyNode, List<CiDyNode>> adj = new Dictionary<CiDyNode, List<CiDyNode>>();
        Dictionary<string, CiDyNode> byName = new Dictionary<string, CiDyNode>();
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i] != null && !byName.ContainsKey(nodes[i].name))
            {
                byName.Add(nodes[i].name, nodes[i]);
                adj.Add(nodes[i], new List<CiDyNode>());
            }
        }
        foreach (CiDyNode node in byName.Values)
        {
            for (int j = 0; j < node.adjacentNodes.Count; j++)
            {
                CiDyNode other;
                if (node.adjacentNodes[j] == null || !byName.TryGetValue(node.adjacentNodes[j].name, out other) || other == node)
                    continue;
                if (!adj[node].Contains(other))
                    adj[node].Add(other);
                if (!adj[other].Contains(node))
                    adj[other].Add(node);
            }
        }
        return adj;
    }

    // Take Chains out of the chain Graph starting at Nodes with a single Link. A Chain runs on through
    // Nodes left with one chain Link and no Link in the rest Graph, and stops at any other Node
    static void ExtractChains(Dictionary<CiDyNode, List<CiDyNode>> chainGraph, Dictionary<CiDyNode, List<CiDyNode>> restGraph, List<List<CiDyNode>> filaments)
    {
        bool found = true;
        while (found)
        {
            found = false;
            foreach (CiDyNode tip in new List<CiDyNode>(chainGraph.Keys))
            {
                if (chainGraph[tip].Count != 1)
                    continue;

                List<CiDyNode> chain = new List<CiDyNode>();
                chain.Add(tip);
                CiDyNode cur = tip;
                while (true)
                {
                    CiDyNode next = chainGraph[cur][0];
                    RemoveEdge(chainGraph, cur, next);
                    chain.Add(next);
                    bool restFree = chainGraph == restGraph || restGraph[next].Count == 0;
                    if (chainGraph[next].Count != 1 || !restFree)
                        break;
                    cur = next;
                }
                filaments.Add(chain);
                found = true;
            }
        }
    }

    static void RemoveEdge(Dictionary<CiDyNode, List<CiDyNode>> adj, CiDyNode a, CiDyNode b)
    {
        adj[a].Remove(b);
        adj[b].Remove(a);
    }

    // Find the Edges on no Cycle (Tarjan's Low Link), remove them from adj and return them as a Graph
    static Dictionary<CiDyNode, List<CiDyNode>> FindBridges(Dictionary<CiDyNode, List<CiDyNode>> adj)
    {
        Dictionary<CiDyNode, int> order = new Dictionary<CiDyNode, int>();
        Dictionary<CiDyNode, int> low = new Dictionary<CiDyNode, int>();
        List<CiDyNode[]> found = new List<CiDyNode[]>();
        foreach (CiDyNode node in adj.Keys)
        {
            if (!order.ContainsKey(node))
                LowLink(adj, node, null, order, low, found);
        }

        Dictionary<CiDyNode, List<CiDyNode>> bridges = new Dictionary<CiDyNode, List<CiDyNode>>();
        foreach (CiDyNode node in adj.Keys)
            bridges.Add(node, new List<CiDyNode>());
        for (int i = 0; i < found.Count; i++)
        {
            RemoveEdge(adj, found[i][0], found[i][1]);
            bridges[found[i][0]].Add(found[i][1]);
            bridges[found[i][1]].Add(found[i][0]);
        }
        return bridges;
    }

    static void LowLink(Dictionary<CiDyNode, List<CiDyNode>> adj, CiDyNode node, CiDyNode parent, Dictionary<CiDyNode, int> order, Dictionary<CiDyNode, int> low, List<CiDyNode[]> found)
    {
        order[node] = order.Count;
        low[node] = order[node];
        for (int i = 0; i < adj[node].Count; i++)
        {
            CiDyNode next = adj[node][i];
            if (next == parent)
                continue;
            if (!order.ContainsKey(next))
            {
                LowLink(adj, next, node, order, low, found);
                if (low[next] < low[node])
                    low[node] = low[next];
                // Nothing below next reaches back above it, so this Edge is on no Cycle
                if (low[next] > order[node])
                    found.Add(new CiDyNode[] { node, next });
            }
            else if (order[next] < low[node])
            {
                low[node] = order[next];
            }
        }
    }

    // Walk from a to b keeping the Face on our left: at each Node take the sharpest left turn, until
    // the Walk is back on its first Edge
    static List<CiDyNode> WalkFace(Dictionary<CiDyNode, List<CiDyNode>> adj, CiDyNode a, CiDyNode b, HashSet<(CiDyNode, CiDyNode)> walked)
    {
        List<CiDyNode> walk = new List<CiDyNode>();
        walk.Add(a);
        walked.Add((a, b));
        CiDyNode prev = a;
        CiDyNode cur = b;
        while (true)
        {
            CiDyNode next = LeftMost(adj, prev, cur);
            if (cur == a && next == b)
                break;
            walk.Add(cur);
            if (!walked.Add((cur, next)))
                break;
            prev = cur;
            cur = next;
        }
        return walk;
    }

    // The Link of cur making the sharpest left turn for a Walk coming from prev (the way back last)
    static CiDyNode LeftMost(Dictionary<CiDyNode, List<CiDyNode>> adj, CiDyNode prev, CiDyNode cur)
    {
        Vector3 fwd = cur.position - prev.position;
        CiDyNode best = prev;
        float bestTurn = float.NegativeInfinity;
        for (int i = 0; i < adj[cur].Count; i++)
        {
            CiDyNode cand = adj[cur][i];
            if (cand == prev)
                continue;
            Vector3 dir = cand.position - cur.position;
            // Signed turn on the X-Z plane, positive to the left (counter clockwise seen from above)
            float turn = (float)System.Math.Atan2(fwd.x * dir.z - fwd.z * dir.x, fwd.x * dir.x + fwd.z * dir.z);
            if (turn > bestTurn)
            {
                bestTurn = turn;
                best = cand;
            }
        }
        return best;
    }

    // Split a closed Walk into simple Cycles where it passes a Node again
    static List<List<CiDyNode>> SplitWalk(List<CiDyNode> walk)
    {
        List<List<CiDyNode>> loops = new List<List<CiDyNode>>();
        List<CiDyNode> stack = new List<CiDyNode>();
        for (int i = 0; i < walk.Count; i++)
        {
            int seen = stack.IndexOf(walk[i]);
            if (seen >= 0)
            {
                loops.Add(stack.GetRange(seen, stack.Count - seen));
                stack.RemoveRange(seen + 1, stack.Count - seen - 1);
            }
            else
            {
                stack.Add(walk[i]);
            }
        }
        loops.Add(stack);
        return loops;
    }

    // Twice the Area on the X-Z plane, positive for a Counter ClockWise Cycle seen from above
    static float SignedArea(List<CiDyNode> cycle)
    {
        float area = 0;
        for (int i = 0; i < cycle.Count; i++)
        {
            Vector3 a = cycle[i].position;
            Vector3 b = cycle[(i + 1) % cycle.Count].position;
            area += a.x * b.z - b.x * a.z;
        }
        return area;
    }
}
