using System.Collections.Generic;
using UnityEngine;

// Geometry Helpers on the X-Z Plane (skeleton: filled by the city framework part 1 issue)
public static class CiDyUtils
{
    public static bool LineIntersection(Vector3 a, Vector3 b, Vector3 c, Vector3 d, ref Vector3 point)
    {
        return false;
    }

    public static bool IntersectsList(Vector3 a, Vector3 b, List<Vector3> polygon, ref Vector3 point)
    {
        return false;
    }

    public static Vector3 FindCentroid(List<Vector3> points)
    {
        return Vector3.zero;
    }

    public static Vector3 FindCentroid(List<Vector3> points, bool keepHeight)
    {
        return Vector3.zero;
    }

    public static bool PointInsidePolygon(List<Vector3> polygon, Vector3 point)
    {
        return false;
    }

    public static float DistanceToLine(Vector3 p, Vector3 a, Vector3 b, ref float t, ref float side)
    {
        return 0;
    }
}
