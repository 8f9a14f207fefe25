/*
 * While Traffic is enabled, it spawns bots at random spawn points onto this object's
 * WaypointCircuit, keeping at most itemPerRoute in itemList. After each spawn, a timer blocks the
 * next one for itemSpawnDelay seconds. RemoveItem frees a slot.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.Utility;

public class WaypointRoute : MonoBehaviour
{
	public static WaypointRoute Instance;

	public int itemPerRoute = 3;
	public float itemSpawnDelay = 5f;

	public List<GameObject> itemList = new List<GameObject>();

	public Transform[] spawnPoints;

	bool startTimer;
	float currentTimer;
	WaypointCircuit currentCircuit;

	Traffic gs;

	void Awake() {
		Instance = this;
		currentCircuit = GetComponent<WaypointCircuit>();
	}

	void Start () {
		gs = Traffic.Instance;
	}

	void Update () {
		if(Traffic.Instance.isEnable) {
			UpdateDelayTimer();
			CheckForSpawn();
		}
	}

	void UpdateDelayTimer() {
		// With a delay of 5 and 3 bots per route, bots appear at about 0, 5 and 10 seconds. After
		// that, a new bot appears only when one is removed.
		if(startTimer) {
			currentTimer += Time.deltaTime;
			if(currentTimer >= itemSpawnDelay) { 
				currentTimer = 0;
				startTimer = false;
			}
		}
	}

	void CheckForSpawn() {
		if(!startTimer && itemList.Count < itemPerRoute)
			SpawnItem();
	}

	void SpawnItem() {
		Transform spawn = spawnPoints[Random.Range(0, spawnPoints.Length)];
		var item = Instantiate(gs.GetRandomBotPrefab(), spawn.position, spawn.rotation);

		// Without a WaypointCircuit on this object, bots still spawn but get no circuit.
		if(currentCircuit) {
			item.GetComponent<WaypointProgressTracker>().SetCircuit(currentCircuit);
		}

		itemList.Add(item);
		startTimer = true;
	}

	public void RemoveItem(GameObject item) {
		itemList.Remove(item);
		Destroy(item);
	}
}
