using UnityEngine;

// The Designer's side of the CiDyGraph, it shows the Progress of Blending the Terrain
public class CiDyDesigner : MonoBehaviour
{
    // Progress of the Terrain Blend from 0 to 100
    public float blendProgress = 0.0f;

    // Hand ourselves to the Graph beside us
    void Awake()
    {
        GetComponent<CiDyGraph>().GrabDesigner(this);
    }
}
