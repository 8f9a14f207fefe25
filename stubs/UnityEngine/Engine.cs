// The host engine's own part, which the stand-in does since the engine is not here: it keeps the
// scene's objects and runs frames. Engine.Frame runs one frame as the engine's player loop would:
// Start once before an object's first Update, then Update and LateUpdate on every active, enabled
// behaviour. Engine.Clear destroys every object of the scene, as loading a new scene does.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> scene = new List<GameObject>();

        internal static void Register(GameObject go)
        {
            if (!scene.Contains(go))
                scene.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            scene.Remove(go);
        }

        internal static GameObject[] SceneObjects()
        {
            return scene.ToArray();
        }

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime;
            var live = new List<Behaviour>();
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component comp in go.components)
                        if (comp is Behaviour b && b.IsLive)
                            live.Add(b);

            foreach (Behaviour b in live)
            {
                if (b.IsLive && !b.started)
                {
                    b.started = true;
                    b.Message("Start", null);
                }
            }
            foreach (Behaviour b in live)
                if (b.IsLive && b.started)
                    b.Message("Update", null);
            foreach (Behaviour b in live)
                if (b.IsLive && b.started)
                    b.Message("LateUpdate", null);
        }

        public static void Clear()
        {
            foreach (GameObject go in SceneObjects())
                if (go && go.transform.parent == null)
                    Object.Destroy(go);
            scene.Clear();
        }
    }
}
