// Small working replacement for the engine maker's standard assets' cross-platform input manager:
// a registry of named virtual axes that touch buttons write and the car's controls read.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

        public static bool AxisExists(string name)
        {
            return axes.ContainsKey(name);
        }

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            axes[axis.name] = axis;
        }

        public static VirtualAxis VirtualAxisReference(string name)
        {
            VirtualAxis axis;
            return axes.TryGetValue(name, out axis) ? axis : null;
        }

        public class VirtualAxis
        {
            public string name { get; private set; }
            float m_Value;

            public VirtualAxis(string name)
            {
                this.name = name;
            }

            public float GetValue
            {
                get { return m_Value; }
            }

            public void Update(float value)
            {
                m_Value = value;
            }

            public void Remove()
            {
                if (VirtualAxisReference(name) == this)
                    axes.Remove(name);
            }
        }
    }
}
