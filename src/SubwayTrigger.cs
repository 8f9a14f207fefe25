/*
 * When the player enters, it sets every subwayObjects entry to activeState and every
 * deactivateObjects entry to the opposite state.
 */
using UnityEngine;

public class SubwayTrigger : MonoBehaviour
{
	public bool activeState;
	public GameObject[] subwayObjects;
	public GameObject[] deactivateObjects;

	void OnTriggerEnter(Collider col){
		if(col.CompareTag("Player")) {
			Activate(activeState);
		}
	}

	void Activate(bool flag) {
		foreach(var obj in subwayObjects)
			obj.SetActive(flag);

		foreach(var obj in deactivateObjects)
			obj.SetActive(!flag);
	}
}
