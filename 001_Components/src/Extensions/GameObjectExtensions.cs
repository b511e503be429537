using UnityEngine;

namespace Components.Extensions
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Instantiates the prefab Resources holds at path under parent and returns its T.
        /// </summary>
        public static T InstantiateObj<T>(Transform parent, string path) where T : Component
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            return Object.Instantiate(prefab, parent).GetComponent<T>();
        }
    }
}
