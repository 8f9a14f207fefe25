/*
 * Holds a polygon outline as an array of points.
 */
using UnityEngine;

public class BlendPolygon : MonoBehaviour
{
	public Vector3[] polygonOutline;
}
