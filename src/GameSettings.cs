using UnityEngine;

public class GameSettings : MonoBehaviour
{
	public static GameSettings Instance;

	public ControlsType controlsType;

	void Awake ()
	{
		Instance = this;
	}
}
