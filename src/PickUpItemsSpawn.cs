/*
 * Shows and hides an item model. Unless spawning is manual, a hidden item reappears once
 * respawnTimer counts down to zero. Each UnSpawnItem resets the timer to timeToRespawn, and the
 * timer starts at zero, so the item first appears at once.
 */
using UnityEngine;

public class PickUpItemsSpawn : MonoBehaviour
{
	public GameObject itemModel;

	public bool manualSpawner;
	public bool isSpawn;

	float respawnTimer;
	public float timeToRespawn = 30f;

	void Start ()
	{
		
	}

	void Update ()
	{
		if(!manualSpawner && !isSpawn) {
			UpdateTimer();
		}
	}

	void UpdateTimer() {
		if(respawnTimer > 0f)
			respawnTimer -= Time.deltaTime;
		else
			SpawnItem();
	}

	public void SpawnItem() {
		isSpawn = true;
		itemModel.SetActive(true);
	}

	public void UnSpawnItem() {
		respawnTimer = timeToRespawn;
		isSpawn = false;
		itemModel.SetActive(false);
	}
}
