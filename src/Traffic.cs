/*
 * Bot settings behind a static Instance: a flag that shows waypoints for debugging, prefabs to
 * pick from at random, and routes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.Utility;

public class Traffic : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so other scripts can read it from their Start.
	/// </summary>
	public static Traffic Instance;

	public bool isEnable;

	/* BOTS VARIABES */
	[Header("Settings for Bots")]
	public bool debugModeWaypoint;
	public GameObject[] botsPrefabs;
	public List<WaypointCircuit> routes = new List<WaypointCircuit>();

	public GameObject GetRandomBotPrefab() {
		return botsPrefabs[Random.Range(0, botsPrefabs.Length)];
	}

	void Awake () {
		Instance = this;
	}
}
