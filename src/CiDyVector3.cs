using UnityEngine;

// A Probe Point of the Terrain Grid used when Blending, with whether it lies inside the Blended Polygon
public class CiDyVector3
{
    public Vector3 pos;
    public bool insidePoly;

    public CiDyVector3(Vector3 newPos)
    {
        pos = newPos;
    }
}
