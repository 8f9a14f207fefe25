/*
 * Makes a collectible that shows a random sprite, animates while the game runs, and offers itself
 * to GGGame when the player is near and slow. Trigger callbacks register or clear the item through
 * SetPickItem. PickItem applies the reward for the current game type, plays a sound and hides the
 * take button. It then asks its PickUpItemsSpawn to hide the item and restart the respawn timer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PickUpItem : MonoBehaviour
{
	private GGGame GS;

	public int NumberOfAnimals;
	
	public Sprite[] variants;
	public SpriteRenderer renderer;

	public PickUpItemsSpawn ItemSpawn;

	public bool isBillBoard;

	public bool isRotate;
	public float speedRotate;

	public bool isMoved;
	public float speedMove;
	Vector3 direction;

	public float minHeight;
	public float maxHeight;

	Camera mainCamera;

	void Start ()
	{
		GS = GGGame.Instance;
		mainCamera = Camera.main;

		renderer.sprite = variants[UnityEngine.Random.Range(0, variants.Length)];
	}

	void Update ()
	{
		if(GS.isStart)
			AnimationSprite2d();
	}

	void AnimationSprite2d()
	{
		if(isBillBoard)
			renderer.transform.LookAt(mainCamera.transform);
		else {
			if(isMoved) {
				// direction starts as zero, so an item placed between the limits stays still until
				// it reaches minHeight or maxHeight; after that it bounces between them.
				if(transform.localPosition.y <= minHeight)
					direction = Vector3.up;
				else if(transform.localPosition.y >= maxHeight)
					direction = Vector3.down;


				transform.Translate(direction * Time.deltaTime * speedMove);
			}

			if(isRotate)
				transform.Rotate(Vector3.up, speedRotate * Time.deltaTime);
		}
	}

	void OnTriggerEnter(Collider col){

		if(col.CompareTag("Player")) {
			GGGame.Instance.SetPickItem(this);
		}
	}

	void OnTriggerExit(Collider col){
		
		if(col.CompareTag("Player")) {
			GGGame.Instance.SetPickItem(null);
		}
	}

	/// <summary>
	/// This is checked on every physics step while the player is inside. The item is offered only
	/// while the car's absolute speed is at most 1: for example, -0.5 offers it and 1.2 clears it.
	/// </summary>
	void OnTriggerStay(Collider col) {
		if(col.CompareTag("Player"))
			if(Mathf.Abs(GS.carSpeed) <= 1f)
				GGGame.Instance.SetPickItem(this);
			else
				GGGame.Instance.SetPickItem(null);
	}

	public void PickItem() {
		// An animal model is placed only on the first pickup (count 0) and only if Models is
		// non-empty; NumberOfAnimals selects which model.
		if(GS.countPickUpItems == 0 && GGGame.Instance.Models.Length != 0)
			Instantiate(GGGame.Instance.Models[NumberOfAnimals], GGGame.Instance.PlaceForAnimal.transform.position, GGGame.Instance.PlaceForAnimal.transform.rotation, GGGame.Instance.PlaceForAnimal.transform);

		if(GS.gameType == GameType.LimitedFuel) {
			GS.IncraseFuelCount();
		} 
		else if(GS.gameType == GameType.CollectedItem)
			GS.IncraseCountPickUpItems();

		AudioPlayer.Instance.PlaySound(GS.pickUpItemSound);
		GameUIController.Instance.ButtonTakeSetActive(false);
		ItemSpawn.UnSpawnItem();
	}
}
