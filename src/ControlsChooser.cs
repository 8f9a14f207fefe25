/*
 * Shows or hides the controls panel and writes the player's choice, accelerometer or simple
 * controls, into the shared GameSettings instance; it keeps no other state.
 */
using UnityEngine;

public class ControlsChooser : MonoBehaviour {

    public GameObject controlsContainer;

    public void OpenControlsChooser()
    {
        controlsContainer.SetActive(true);
    }

    public void CloseControlsChooser()
    {
        controlsContainer.SetActive(false);
    }

    public void SelectAcceleration()
    {
        GameSettings.Instance.controlsType = ControlsType.Accelerometer;
    }

    public void SelectSimpleControls()
    {
        GameSettings.Instance.controlsType = ControlsType.Simple;
    }
}
