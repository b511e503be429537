/*
 * Models and systems are stored under the runtime type of the registered instance, and each event
 * type has its own handler list, created on first registration. Lookups use the exact type asked
 * for, so a base class or interface finds nothing. BaseModel and BaseSystem constructors fill the
 * registries. ArchitectureExtensions routes sends and registrations here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tools.Components.Framework;

namespace Components.Framework
{
    /// <summary>
    /// The registry of models and systems, keyed by their type, and the event bus.
    /// </summary>
    public abstract class ArchitectureBase
    {
        private readonly Dictionary<Type, object> m_models = new Dictionary<Type, object>();
        private readonly Dictionary<Type, object> m_systems = new Dictionary<Type, object>();
        private readonly Dictionary<Type, object> m_events = new Dictionary<Type, object>();

        /// <summary>
        /// Creates the models and systems; App runs it as a coroutine.
        /// </summary>
        public abstract IEnumerator Loading();

        public void RegisterModel(BaseModel model)
        {
            // A second model of the same class replaces the first, and GetModel has to name that
            // exact class.
            m_models[model.GetType()] = model;
        }

        public void RegisterSystem(BaseSystem system)
        {
            m_systems[system.GetType()] = system;
        }

        public T GetModel<T>() where T : BaseModel
        {
            // An unregistered type gives null rather than throwing.
            return m_models.TryGetValue(typeof(T), out object model) ? (T)model : null;
        }

        public T GetSystem<T>() where T : BaseSystem
        {
            return m_systems.TryGetValue(typeof(T), out object system) ? (T)system : null;
        }

        public void SendEvent<T>(T e) where T : IEvent
        {
            // The key is the static type T, not e.GetType(), so an event sent as a base type
            // reaches only handlers registered for that base type. With no handlers registered,
            // nothing happens.
            if (m_events.TryGetValue(typeof(T), out object handlers))
            {
                ((HandlerList<T>)handlers).Invoke(e);
            }
        }

        public IUnRegister RegisterEvent<T>(Action<T> onEvent) where T : IEvent
        {
            // The cast below holds because the entry for typeof(T) is only ever created here, as a
            // HandlerList<T>.
            if (!m_events.TryGetValue(typeof(T), out object handlers))
            {
                handlers = new HandlerList<T>();
                m_events[typeof(T)] = handlers;
            }
            return ((HandlerList<T>)handlers).Add(onEvent);
        }
    }
}
