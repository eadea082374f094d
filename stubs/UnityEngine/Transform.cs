// Stands in for Unity's engine: Transform and RectTransform, the hierarchy and its positions.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    /// <summary>World values are the parent's position, rotation and scale applied to the local ones.</summary>
    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        public Transform parent { get { return m_parent; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null)
                    t = t.m_parent;
                return t;
            }
        }

        /// <summary>
        /// Root objects share one list for the whole host here, while Unity keeps the order of root
        /// objects per scene.
        /// </summary>
        internal List<Transform> siblings { get { return m_parent != null ? m_parent.m_children : EngineHost.s_roots; } }

        public int GetSiblingIndex() { return siblings.IndexOf(this); }

        public void SetAsLastSibling()
        {
            List<Transform> s = siblings;
            s.Remove(this);
            s.Add(this);
        }

        /// <summary>True for the transform itself too, as in Unity.</summary>
        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.m_parent)
            {
                if (ReferenceEquals(t, parent))
                    return true;
            }
            return false;
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_parent) || (parent != null && parent.IsChildOf(this)))
                return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            siblings.Remove(this);
            m_parent = parent;
            siblings.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                m_localScale = parent != null ? Divide(scale, parent.lossyScale) : scale;
            }
            EngineHost.RefreshTree(gameObject);
        }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

        public Vector3 position
        {
            get
            {
                if (m_parent == null)
                    return m_localPosition;
                // Scales are multiplied axis by axis whatever the rotations between them, here and
                // in lossyScale. Unity composes full matrices, so under a rotated ancestor with
                // non-uniform scale the results can differ.
                return m_parent.position + m_parent.rotation * Vector3.Scale(m_parent.lossyScale, m_localPosition);
            }
            set
            {
                m_localPosition = m_parent == null ? value
                    : Divide(Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position), m_parent.lossyScale);
            }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
                m_localRotation = m_localRotation * q;
            else
                rotation = q * rotation;
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
        }

        internal virtual void CopyFrom(Transform other)
        {
            m_localPosition = other.m_localPosition;
            m_localRotation = other.m_localRotation;
            m_localScale = other.m_localScale;
        }
    }

    /// <summary>anchoredPosition is the local x and y; rect is sizeDelta plus the anchors' share of the parent's rect.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_localPosition.x, m_localPosition.y); }
            set { m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                Rect r = new Rect(sizeDelta.x, sizeDelta.y);
                if (m_parent is RectTransform p)
                {
                    Rect parent = p.rect;
                    r.width += (anchorMax.x - anchorMin.x) * parent.width;
                    r.height += (anchorMax.y - anchorMin.y) * parent.height;
                }
                return r;
            }
        }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform r)
            {
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
                pivot = r.pivot;
                sizeDelta = r.sizeDelta;
            }
        }

        /// <summary>Puts a RectTransform in place of a GameObject's plain Transform.</summary>
        internal static RectTransform Upgrade(Transform old)
        {
            // Unity makes this swap when a UI component is added. This stub makes it on first
            // access through Graphic.rectTransform. It keeps the local values, the place among
            // siblings and the children, and it marks the old Transform destroyed.
            if (old is RectTransform done)
                return done;
            RectTransform rt = new RectTransform();
            rt.m_gameObject = old.m_gameObject;
            rt.CopyFrom(old);
            rt.m_parent = old.m_parent;
            List<Transform> s = old.siblings;
            s[s.IndexOf(old)] = rt;
            rt.m_children.AddRange(old.m_children);
            foreach (Transform child in rt.m_children)
                child.m_parent = rt;
            rt.m_gameObject.m_components[0] = rt;
            EngineHost.s_components[EngineHost.s_components.IndexOf(old)] = rt;
            old.m_destroyed = true;
            return rt;
        }
    }
}
