using System;
using System.Collections.Generic;
using Tools.Components.Framework;

namespace Components.Framework
{
    /// <summary>
    /// Handlers of one kind. Invoke runs over a copy and skips handlers unregistered meanwhile, so a
    /// handler may unregister itself or others while a value is being delivered.
    /// </summary>
    internal class HandlerList<T>
    {
        private readonly List<Registration> m_registrations = new List<Registration>();

        public IUnRegister Add(Action<T> handler)
        {
            var registration = new Registration(this, handler);
            m_registrations.Add(registration);
            return registration;
        }

        public void Invoke(T value)
        {
            foreach (Registration registration in m_registrations.ToArray())
            {
                if (registration.m_active)
                {
                    registration.m_handler(value);
                }
            }
        }

        private class Registration : IUnRegister
        {
            private readonly HandlerList<T> m_owner;
            public readonly Action<T> m_handler;
            public bool m_active = true;

            public Registration(HandlerList<T> owner, Action<T> handler)
            {
                m_owner = owner;
                m_handler = handler;
            }

            public void UnRegister()
            {
                m_active = false;
                m_owner.m_registrations.Remove(this);
            }
        }
    }
}
