// Stand-in for the game engine's runtime services: Time, Debug (printed, as no window shows the
// lines), Resources (from the Resources folder beside the binaries), PlayerPrefs (kept in a file),
// LayerMask (the project's layer list in ProjectSettings/TagManager.asset), WaitForSeconds and the
// inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// A settable field that stays 0 until something assigns it, unlike Unity's read-only
        /// Time.deltaTime, which the engine updates each frame.
        /// </summary>
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
            Console.WriteLine("Line " + start + " - " + end + " " + color);
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path, Type type)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir))
                return null;
            string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
            Object asset = file == null ? null : Asset(file);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir))
                return new Object[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(Asset).Where(a => type.IsInstanceOfType(a)).ToArray();
        }

        // Audio files load as clips, prefabs as blank objects that are not in the scene.
        static Object Asset(string file)
        {
            Object asset;
            if (loaded.TryGetValue(file, out asset))
                return asset;
            string name = Path.GetFileNameWithoutExtension(file);
            // Any other extension is cached and returned as null here, whereas Unity also loads
            // textures, materials and its other asset types.
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".wav":
                case ".ogg":
                case ".mp3":
                    asset = new AudioClip { name = name };
                    break;
                case ".prefab":
                    asset = new GameObject(name, false);
                    break;
            }
            loaded[file] = asset;
            return asset;
        }
    }

    public static class PlayerPrefs
    {
        public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.prefs");

        static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                        values[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
            return values;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value;
            return Read().TryGetValue(key, out value) && int.TryParse(value, out int result) ? result : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, string> values = Read();
            values[key] = value.ToString();
            File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll()
        {
            File.Delete(path);
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }

        static string[] layers;

        // Reads the layer list of ProjectSettings/TagManager.asset: one "- Name" line per layer.
        public static int NameToLayer(string layerName)
        {
            if (layers == null)
            {
                string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"));
                layers = lines.SkipWhile(l => l.Trim() != "layers:").Skip(1)
                    .TakeWhile(l => l.TrimStart().StartsWith("-")).Select(l => l.Trim().Substring(1).Trim()).ToArray();
            }
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layers, layerName);
        }
    }

    /// <summary>
    /// Only stores the delay; nothing here suspends a coroutine, unlike Unity, where yielding it
    /// pauses the coroutine for that long.
    /// </summary>
    public class WaitForSeconds
    {
        public float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped, while Unity keeps it in the attribute's header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}
