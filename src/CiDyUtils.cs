using System.Collections.Generic;
using UnityEngine;

// Geometry Helpers of the CiDyFramework. They all work on the X-Z Plane seen from above (+z ahead,
// +x right); heights are carried along but never tested.
public static class CiDyUtils
{
    // Test the Segment a-b against the Segment c-d. When they cross (touching ends count)
    // point is set to the crossing, with its height taken along a-b. Parallel Segments never cross.
    public static bool LineIntersection(Vector3 a, Vector3 b, Vector3 c, Vector3 d, ref Vector3 point)
    {
        float rX = b.x - a.x;
        float rZ = b.z - a.z;
        float sX = d.x - c.x;
        float sZ = d.z - c.z;

        float denominator = rX * sZ - rZ * sX;
        if (Mathf.Abs(denominator) < 1e-9f)
            return false;

        float acX = c.x - a.x;
        float acZ = c.z - a.z;
        // t runs along a-b and u along c-d, both from 0 to 1 inside their Segments
        float t = (acX * sZ - acZ * sX) / denominator;
        float u = (acX * rZ - acZ * rX) / denominator;

        if (t < 0 || t > 1 || u < 0 || u > 1)
            return false;

        point = new Vector3(a.x + rX * t, a.y + (b.y - a.y) * t, a.z + rZ * t);
        return true;
    }

    // Test the Segment a-b against every side of the closed Polygon (the last point joins the first).
    // point is set to the crossing nearest to a.
    public static bool IntersectsList(Vector3 a, Vector3 b, List<Vector3> polygon, ref Vector3 point)
    {
        bool found = false;
        float nearest = Mathf.Infinity;
        Vector3 crossing = Vector3.zero;

        for (int i = 0; i < polygon.Count; i++)
        {
            Vector3 c = polygon[i];
            Vector3 d = polygon[(i + 1) % polygon.Count];
            if (LineIntersection(a, b, c, d, ref crossing))
            {
                float dx = crossing.x - a.x;
                float dz = crossing.z - a.z;
                float dist = dx * dx + dz * dz;
                if (dist < nearest)
                {
                    nearest = dist;
                    point = crossing;
                    found = true;
                }
            }
        }

        return found;
    }

    // The Mean of the Points on the X-Z Plane, at height 0
    public static Vector3 FindCentroid(List<Vector3> points)
    {
        return FindCentroid(points, false);
    }

    // The Mean of the Points, keeping their Mean height when keepHeight is set (else height 0)
    public static Vector3 FindCentroid(List<Vector3> points, bool keepHeight)
    {
        if (points.Count == 0)
            return Vector3.zero;

        Vector3 sum = Vector3.zero;
        for (int i = 0; i < points.Count; i++)
        {
            sum += points[i];
        }

        Vector3 centroid = sum / points.Count;
        if (!keepHeight)
            centroid.y = 0;

        return centroid;
    }

    // Is the Point inside the closed Polygon (even-odd rule, either winding)
    public static bool PointInsidePolygon(List<Vector3> polygon, Vector3 point)
    {
        bool inside = false;
        for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
        {
            Vector3 pi = polygon[i];
            Vector3 pj = polygon[j];
            // Count the sides that a ray from the Point towards +x crosses
            if ((pi.z > point.z) != (pj.z > point.z))
            {
                float crossX = pj.x + (point.z - pj.z) * (pi.x - pj.x) / (pi.z - pj.z);
                if (point.x < crossX)
                    inside = !inside;
            }
        }

        return inside;
    }

    // Distance from p to the Line through a and b. t is where p falls along it (0 at a, 1 at b) and
    // side is the signed distance: positive when p lies right of a->b, negative when left.
    public static float DistanceToLine(Vector3 p, Vector3 a, Vector3 b, ref float t, ref float side)
    {
        float abX = b.x - a.x;
        float abZ = b.z - a.z;
        float apX = p.x - a.x;
        float apZ = p.z - a.z;
        float lengthSqr = abX * abX + abZ * abZ;

        // A Line of no length is the Point a
        if (lengthSqr < 1e-12f)
        {
            t = 0;
            side = 0;
            return Mathf.Sqrt(apX * apX + apZ * apZ);
        }

        float length = Mathf.Sqrt(lengthSqr);
        t = (apX * abX + apZ * abZ) / lengthSqr;
        side = (abZ * apX - abX * apZ) / length;

        return Mathf.Abs(side);
    }
}
