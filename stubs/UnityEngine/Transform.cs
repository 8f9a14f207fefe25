// Stand-in for the game engine's Transform: position, rotation and scale kept local to the parent,
// world values composed through the parent chain, children found by name.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component, IEnumerable
    {
        Transform m_Parent;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            // Keeps world position and rotation but not world scale, which Unity's parent setter
            // also preserves; localScale stays as it was.
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                SetParentLocal(value);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        internal void SetParentLocal(Transform newParent)
        {
            if (m_Parent != null)
                m_Parent.children.Remove(this);
            m_Parent = newParent;
            if (newParent != null)
                newParent.children.Add(this);
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(scale.x == 0 ? 0 : local.x / scale.x, scale.y == 0 ? 0 : local.y / scale.y, scale.z == 0 ? 0 : local.z / scale.z);
        }

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void LookAt(Transform target)
        {
            Vector3 direction = target.position - position;
            if (direction != Vector3.zero)
                rotation = Quaternion.LookRotation(direction);
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Matches direct children by exact name only; a path such as "Arm/Hand", which Unity's
        /// Find follows down the hierarchy, gives null here.
        /// </summary>
        public Transform Find(string name)
        {
            foreach (Transform child in children)
                if (child.name == name)
                    return child;
            return null;
        }

        internal Transform[] Children()
        {
            return children.ToArray();
        }

        public IEnumerator GetEnumerator()
        {
            return Children().GetEnumerator();
        }
    }
}
