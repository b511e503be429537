using System.Collections.Generic;
using UnityEngine;

namespace Components.Framework.ECS
{
    /// <summary>
    /// Keeps the live entities and, once preloaded, calls OnUpdate on the registered ones each
    /// frame. The lists are static because entities (App first) awake before the manager exists.
    /// </summary>
    public class ECSManager : MonoBehaviour
    {
        private static readonly List<Entity> s_entities = new List<Entity>();
        private static readonly List<Entity> s_updateEntities = new List<Entity>();

        public static void AddEntity(Entity entity)
        {
            if (!s_entities.Contains(entity))
            {
                s_entities.Add(entity);
            }
        }

        public static void RemoveEntity(Entity entity)
        {
            s_entities.Remove(entity);
            s_updateEntities.Remove(entity);
        }

        public static void AddUpdateEntity(Entity entity)
        {
            if (!s_updateEntities.Contains(entity))
            {
                s_updateEntities.Add(entity);
            }
        }

        public static void RemoveUpdateEntity(Entity entity)
        {
            s_updateEntities.Remove(entity);
        }

        public static T FindEntity<T>(string id) where T : Entity
        {
            // Destroyed entities whose own OnDestroy hides Entity's compare equal to null here.
            s_entities.RemoveAll(entity => entity == null);
            foreach (Entity entity in s_entities)
            {
                if (entity is T found && found.m_ClassId == id)
                {
                    return found;
                }
            }
            return null;
        }

        private void Update()
        {
            s_updateEntities.RemoveAll(entity => entity == null);
            foreach (Entity entity in s_updateEntities.ToArray())
            {
                if (entity.enabled && entity.gameObject.activeInHierarchy)
                {
                    entity.OnUpdate(Time.deltaTime);
                }
            }
        }
    }
}
