using System;

// An Edge of the Graph between two CiDyNodes. Its name is the same whichever way round the nodes
// are given, and it is also the name of the road built along it.
[Serializable]
public class CiDyEdge
{
    public CiDyNode v1;
    public CiDyNode v2;
    public string name;

    public CiDyEdge(CiDyNode a, CiDyNode b)
    {
        v1 = a;
        v2 = b;
        if (string.CompareOrdinal(a.name, b.name) < 0)
            name = a.name + b.name;
        else
            name = b.name + a.name;
    }

    // Link both Nodes to each other
    public void ConnectNodes()
    {
        v1.AddNode(v2);
        v2.AddNode(v1);
    }

    // Unlink both Nodes from each other
    public void SeperateEdge()
    {
        v1.RemoveNode(v2);
        v2.RemoveNode(v1);
    }
}
