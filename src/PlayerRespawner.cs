/*
 * When the player enters this trigger, it pushes the car respDistanceFromBorder units along the
 * trigger's forward axis and resets the vehicle.
 */
using UnityEngine;

public class PlayerRespawner : MonoBehaviour
{
	private GGGame GS;

	public float respDistanceFromBorder = 50f;

	void Start ()
	{
		GS = GGGame.Instance;
	}

	void OnTriggerEnter(Collider col){
		if(col.CompareTag("Player")) {
			if(GS.isOneCarController) {
				// The body stays kinematic while the dummy moves and becomes dynamic again only
				// after ResetVehicle.
				GS.carController.GetComponent<Rigidbody>().isKinematic = true;
				GS.carDummy.transform.position = GS.carDummy.transform.position + transform.forward.normalized * respDistanceFromBorder;
			}
			else
				GS.car.transform.position = GS.car.transform.position + transform.forward.normalized * respDistanceFromBorder;

			GS.carController.ResetVehicle();
			GS.carController.GetComponent<Rigidbody>().isKinematic = false;
		}
	}
}
