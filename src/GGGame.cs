using UnityEngine;

public class GGGame : MonoBehaviour
{
	public static GGGame Instance;

	public GameType gameType;
	public bool isStart;
	/// <summary>
	/// The car's speed along its forward direction, negative in reverse.
	/// </summary>
	public float carSpeed;

	public int countPickUpItems;
	public int fuelCount;

	public GameObject[] Models;
	public GameObject PlaceForAnimal;
	public AudioClip pickUpItemSound;

	public bool isOneCarController;
	public CarController carController;
	public GameObject carDummy;
	public GameObject car;

	PickUpItem pickItem;

	void Awake ()
	{
		Instance = this;
	}

	void Start ()
	{
		isStart = true;
	}

	void Update ()
	{
		carSpeed = Vector3.Dot(carController.GetComponent<Rigidbody>().velocity, carController.transform.forward);
	}

	/// <summary>
	/// Keeps the item on offer and shows the take button; null withdraws it.
	/// </summary>
	public void SetPickItem(PickUpItem item) {
		pickItem = item;
		GameUIController.Instance.ButtonTakeSetActive(item != null);
	}

	/// <summary>
	/// Called by the take button.
	/// </summary>
	public void TakeItem() {
		if(pickItem != null) {
			pickItem.PickItem();
			pickItem = null;
		}
	}

	public void IncraseFuelCount() {
		fuelCount++;
	}

	public void IncraseCountPickUpItems() {
		countPickUpItems++;
	}
}
