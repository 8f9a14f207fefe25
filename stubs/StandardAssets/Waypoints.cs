// Small working replacements for the engine maker's standard assets' waypoint utilities: a circuit
// (the route's behaviour) and the tracker on a bot that keeps the circuit it follows.
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class WaypointCircuit : MonoBehaviour
    {
    }

    public class WaypointProgressTracker : MonoBehaviour
    {
        public WaypointCircuit circuit;

        public void SetCircuit(WaypointCircuit newCircuit)
        {
            circuit = newCircuit;
        }
    }
}
