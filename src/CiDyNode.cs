using System;
using System.Collections.Generic;
using UnityEngine;

// A Node of the Graph. Master Nodes have a World Representation (nodeObject) that carries their marker
// (graphicTransform) and their Intersection Mesh (mFilter); Nodes made only for calculations have none.
[Serializable]
public class CiDyNode : ScriptableObject
{
    public Vector3 position;
    public List<CiDyNode> adjacentNodes = new List<CiDyNode>(0);
    public CiDyNode succNode;
    public float Angle;
    public bool roadAccess;
    public bool isCorner;
    public float edgeLength;
    public Vector3 perpendicular;
    public float s;
    public float r;
    public GameObject nodeObject;
    public Transform graphicTransform;
    public MeshFilter mFilter;

    // The Graph we belong to, to find the Roads that end at this Node
    CiDyGraph graph;

    // Sides of the Intersection Outline
    const int outlineSides = 16;

    public void Init(string newName, Vector3 newPosition, CiDyGraph newGraph, int newCount)
    {
        name = newName;
        position = newPosition;
        graph = newGraph;
    }

    public void Init(string newName, Vector3 newPosition, CiDyGraph newGraph, int newCount, GameObject worldRep)
    {
        Init(newName, newPosition, newGraph, newCount);
        nodeObject = worldRep;
        nodeObject.transform.position = newPosition;
        // The Marker is the first Child of the Node Object when it has one, else the Node Object itself
        if (nodeObject.transform.childCount > 0)
            graphicTransform = nodeObject.transform.GetChild(0);
        else
            graphicTransform = nodeObject.transform;

        mFilter = nodeObject.GetComponent<MeshFilter>();
        if (mFilter == null)
            mFilter = nodeObject.AddComponent<MeshFilter>();
        if (nodeObject.GetComponent<MeshRenderer>() == null)
            nodeObject.AddComponent<MeshRenderer>();

        UpdateNodeMesh();
    }

    // Link a Node to this one (once)
    public void AddNode(CiDyNode node)
    {
        if (!adjacentNodes.Contains(node))
        {
            adjacentNodes.Add(node);
            UpdateNodeMesh();
        }
    }

    // Unlink a Node from this one
    public void RemoveNode(CiDyNode node)
    {
        if (adjacentNodes.Remove(node))
            UpdateNodeMesh();
    }

    // Move the Node and its World Representation. The Mesh is relative to the Node so it moves along.
    public void MoveNode(Vector3 newPos)
    {
        position = newPos;
        if (nodeObject)
            nodeObject.transform.position = newPos;
    }

    // Destroy our World Representation (if any) and this Node
    public void DestroyNode()
    {
        if (nodeObject)
            DestroyImmediate(nodeObject);
        DestroyImmediate(this);
    }

    // Scale the Node Marker
    public void UpdateGraphicScale(float scale)
    {
        if (graphicTransform)
            graphicTransform.localScale = new Vector3(scale, scale, scale);
    }

    // Hide the Node Marker
    public void DisableGraphic()
    {
        if (graphicTransform)
            graphicTransform.gameObject.SetActive(false);
    }

    // Show the Node Marker
    public void EnableGraphic()
    {
        if (graphicTransform)
            graphicTransform.gameObject.SetActive(true);
    }

    // Rebuild the Intersection Mesh from the Roads that end at this Node: a flat outline of outlineSides
    // vertices around the Node, counter clockwise seen from above, relative to the Node's position (y 0).
    // Its radius is the widest Road's width, so it covers each Road's end (half a width each side) and
    // the corners between them. A Node without Roads gets an empty Mesh.
    public void UpdateNodeMesh()
    {
        if (!nodeObject || mFilter == null)
            return;

        float widest = 0;
        for (int i = 0; i < adjacentNodes.Count; i++)
        {
            CiDyRoad road = FindRoad(adjacentNodes[i]);
            if (road != null && road.width > widest)
                widest = road.width;
        }

        Mesh nodeMesh = new Mesh();
        nodeMesh.name = name;
        if (widest > 0)
        {
            Vector3[] vertices = new Vector3[outlineSides];
            for (int i = 0; i < outlineSides; i++)
            {
                double angle = i * 2 * Math.PI / outlineSides;
                vertices[i] = new Vector3((float)Math.Cos(angle) * widest, 0, (float)Math.Sin(angle) * widest);
            }

            // A Fan from the first vertex, wound clockwise seen from above so it faces up
            int[] triangles = new int[(outlineSides - 2) * 3];
            for (int i = 1; i < outlineSides - 1; i++)
            {
                triangles[(i - 1) * 3] = 0;
                triangles[(i - 1) * 3 + 1] = i + 1;
                triangles[(i - 1) * 3 + 2] = i;
            }

            nodeMesh.vertices = vertices;
            nodeMesh.triangles = triangles;
        }

        mFilter.sharedMesh = nodeMesh;
    }

    // Find the Road between this Node and an adjacent one by its Edge name. A Road still being built
    // is not in graph.roads yet, but already sits under the Graph's RoadHolder.
    CiDyRoad FindRoad(CiDyNode adjNode)
    {
        if (graph == null || adjNode == null)
            return null;

        string edgeName = new CiDyEdge(this, adjNode).name;
        GameObject roadObject = graph.roads.Find(x => x != null && x.name == edgeName);
        if (roadObject == null && graph.boundaryHolder != null)
        {
            Transform child = graph.boundaryHolder.transform.Find(edgeName);
            if (child != null)
                roadObject = child.gameObject;
        }

        if (roadObject == null)
            return null;

        return roadObject.GetComponent<CiDyRoad>();
    }
}
