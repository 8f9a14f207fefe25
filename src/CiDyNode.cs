using System;
using System.Collections.Generic;
using UnityEngine;

// A Node of the Graph (skeleton: filled by the city framework part 1 issue)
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

    public void Init(string newName, Vector3 newPosition, CiDyGraph newGraph, int newCount)
    {
        name = newName;
        position = newPosition;
    }

    public void Init(string newName, Vector3 newPosition, CiDyGraph newGraph, int newCount, GameObject worldRep)
    {
        Init(newName, newPosition, newGraph, newCount);
        nodeObject = worldRep;
        graphicTransform = worldRep.transform;
        mFilter = worldRep.AddComponent<MeshFilter>();
    }

    public void AddNode(CiDyNode node)
    {
        if (!adjacentNodes.Contains(node))
            adjacentNodes.Add(node);
    }

    public void RemoveNode(CiDyNode node)
    {
        adjacentNodes.Remove(node);
    }

    public void MoveNode(Vector3 newPos)
    {
        position = newPos;
    }

    public void DestroyNode()
    {
    }

    public void UpdateGraphicScale(float scale)
    {
    }

    public void DisableGraphic()
    {
    }

    public void EnableGraphic()
    {
    }
}
