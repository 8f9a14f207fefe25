// Stand-in for the game engine's built-in components that the scripts use: AudioSource (plays no
// sound; it prints each clip it starts), AudioClip, Camera, the renderers, Sprite, Collider,
// Rigidbody (no physics is simulated: it holds the values the scripts set), Mesh and MeshFilter.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float pitch = 1f;
        public float volume = 1f;
        public float spatialBlend = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            if (isPlaying)
                Console.WriteLine("Sound: " + clip.name + (loop ? " (loop)" : ""));
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
                Console.WriteLine("Sound: " + clip.name);
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsOfType(typeof(Camera)))
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                        return camera;
                return null;
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Collider : Component
    {
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        public int[] triangles = new int[0];

        // As the engine does, vertices hands out and takes in copies of the array
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = (Vector3[])value.Clone(); }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }
}
