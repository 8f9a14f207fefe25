using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class CarController : MonoBehaviour
{
	/// <summary>
	/// Stops the car and sets it upright, keeping the way it faces.
	/// </summary>
	public void ResetVehicle() {
		Rigidbody body = GetComponent<Rigidbody>();
		body.velocity = Vector3.zero;
		body.angularVelocity = Vector3.zero;

		Vector3 heading = transform.forward;
		heading.y = 0f;
		if(heading != Vector3.zero)
			transform.rotation = Quaternion.LookRotation(heading);
	}
}
