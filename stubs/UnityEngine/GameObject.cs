// Stand-in for UnityEngine.GameObject (Unity engine, not available here): components, activation and the
// lifecycle messages that go with it, as the engine orders them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;

        /// <summary>
        /// Unity also has a constructor that takes component types to add; this stub takes only a
        /// name.
        /// </summary>
        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            m_ActiveSelf = active;
            Attach(new Transform());
        }

        public Transform transform => (Transform)m_Components[0];

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy => m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>True for prefabs and what hangs under them: assets get no lifecycle.</summary>
        internal bool IsAsset => m_IsAsset || (transform.parent != null && transform.parent.gameObject.IsAsset);

        internal void Attach(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            if (component is Transform replacement)
            {
                transform.ReplaceWith(replacement);
                replacement.m_GameObject = this;
                m_Components[0] = replacement;
                return replacement;
            }
            Attach(component);
            if (activeInHierarchy && !IsAsset) EngineHost.Wake(component);
            return component;
        }

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.m_Components.OfType<T>());
            foreach (var child in go.transform.m_Children) Collect(child.gameObject, includeInactive, found);
        }

        /// <summary>Calls the named method on each MonoBehaviour here (a host sends the collision messages: no physics runs).</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var b in m_Components.OfType<MonoBehaviour>().ToList()) EngineHost.SendMessage(b, methodName, value);
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            if (IsAsset || wasActive == activeInHierarchy) return;
            if (value) EngineHost.Activate(this);
            else EngineHost.Deactivate(this);
        }
    }
}
