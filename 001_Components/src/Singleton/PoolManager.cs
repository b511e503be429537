using System.Collections.Generic;
using UnityEngine;

namespace Components.Singleton
{
    /// <summary>
    /// Preloaded pool: parks despawned objects under a name and hands them out again before it
    /// instantiates the prefab from Resources.
    /// </summary>
    public class PoolManager : MonoBehaviour
    {
        public static PoolManager Instance { get; private set; }

        private readonly Dictionary<string, Stack<GameObject>> m_parked = new Dictionary<string, Stack<GameObject>>();

        private void Awake()
        {
            Instance = this;
        }

        public T Spawn<T>(string url, string name, Transform parent) where T : Component
        {
            return Spawn<T>(url, name, parent, Vector3.zero, Vector3.zero, Vector3.zero);
        }

        /// <summary>
        /// Places the object at pos with Euler angles angle under parent; a zero scale keeps the
        /// object's own scale.
        /// </summary>
        public T Spawn<T>(string url, string name, Transform parent, Vector3 pos, Vector3 angle, Vector3 scale) where T : Component
        {
            GameObject obj = null;
            if (m_parked.TryGetValue(name, out Stack<GameObject> parked))
            {
                while (obj == null && parked.Count > 0)
                {
                    obj = parked.Pop();
                }
            }

            if (obj == null)
            {
                obj = Instantiate(Resources.Load<GameObject>(url), parent);
            }
            else
            {
                obj.transform.SetParent(parent, false);
            }

            obj.transform.localPosition = pos;
            obj.transform.localEulerAngles = angle;
            if (scale != Vector3.zero)
            {
                obj.transform.localScale = scale;
            }
            obj.SetActive(true);
            return obj.GetComponent<T>();
        }

        public void DeSpawn<T>(string name, T obj) where T : Component
        {
            GameObject go = obj.gameObject;
            go.SetActive(false);
            go.transform.SetParent(transform, false);
            if (!m_parked.TryGetValue(name, out Stack<GameObject> parked))
            {
                parked = new Stack<GameObject>();
                m_parked[name] = parked;
            }
            parked.Push(go);
        }
    }
}
