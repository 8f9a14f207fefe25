/*
 * Hides this waypoint's mesh unless Traffic's waypoint debug mode is on.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
	void Start ()
	{
		if(!Traffic.Instance.debugModeWaypoint)
			GetComponent<MeshRenderer>().enabled = false;
	}
}
