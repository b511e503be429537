using Components.Framework;
using DG.Tweening;
using UnityEngine;

namespace Components.Framework.ECS
{
    /// <summary>
    /// Base of the game's behaviours. m_ClassId names the entity: the class name unless the prefab
    /// sets one; the entities of one prefab share it so their events find each other.
    /// </summary>
    public class Entity : MonoBehaviour, IBelongToArchitecture
    {
        public string m_ClassId;

        private Sequence m_tweener;

        /// <summary>
        /// The entity's running sequence; assigning another value, null too, kills the one held.
        /// </summary>
        public Sequence Tweener
        {
            get { return m_tweener; }
            set
            {
                if (m_tweener != null && m_tweener != value)
                {
                    m_tweener.Kill();
                }
                m_tweener = value;
            }
        }

        protected virtual void Awake()
        {
            if (string.IsNullOrEmpty(m_ClassId))
            {
                m_ClassId = GetType().Name;
            }
            ECSManager.AddEntity(this);
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public virtual void OnDestroy()
        {
            Tweener = null;
            ECSManager.RemoveEntity(this);
        }

        /// <summary>
        /// Called by ECSManager every frame while the entity is registered for updates.
        /// </summary>
        public virtual void OnUpdate(float deltaTime)
        {
        }

        public void RegisterEntityOnUpdate()
        {
            ECSManager.AddUpdateEntity(this);
        }

        public void UnRegisterEntityOnUpdate()
        {
            ECSManager.RemoveUpdateEntity(this);
        }

        /// <summary>
        /// A live entity of type T whose m_ClassId is id, or null.
        /// </summary>
        public static T GetEntity<T>(string id) where T : Entity
        {
            return ECSManager.FindEntity<T>(id);
        }
    }
}
