// Stand-in for UnityEngine.Transform (Unity engine, not available here): local and world position, rotation
// and scale over a parent chain.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> m_Children = new List<Transform>();
        private Transform m_Parent;

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_Parent) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            m_Parent?.m_Children.Remove(this);
            m_Parent = newParent;
            newParent?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var parentScale = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                localScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
            }
            if (gameObject.IsAsset || wasActive == gameObject.activeInHierarchy) return;
            if (wasActive) EngineHost.Deactivate(gameObject);
            else EngineHost.Activate(gameObject);
        }

        /// <summary>
        /// Multiplies scales along the chain and ignores rotation. Unity derives lossyScale from
        /// the world matrix, so the two differ under rotated, non-uniformly scaled parents.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                if (m_Parent == null) return localScale;
                var p = m_Parent.lossyScale;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }

        /// <summary>
        /// This is built from the parent's lossyScale and rotation, so it carries the same
        /// approximation as lossyScale.
        /// </summary>
        public Vector3 position
        {
            get
            {
                if (m_Parent == null) return localPosition;
                var s = m_Parent.lossyScale;
                return m_Parent.position + m_Parent.rotation * new Vector3(localPosition.x * s.x, localPosition.y * s.y, localPosition.z * s.z);
            }
            set
            {
                if (m_Parent == null)
                {
                    localPosition = value;
                    return;
                }
                var s = m_Parent.lossyScale;
                var p = Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
                localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        /// <summary>A Transform subclass added to a GameObject replaces its Transform, as RectTransform does in Unity.</summary>
        internal void ReplaceWith(Transform replacement)
        {
            replacement.localPosition = localPosition;
            replacement.localRotation = localRotation;
            replacement.localScale = localScale;
            replacement.m_Parent = m_Parent;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = replacement;
            foreach (var child in m_Children)
            {
                child.m_Parent = replacement;
                replacement.m_Children.Add(child);
            }
            m_Children.Clear();
            m_Parent = null;
        }
    }
}
