/*
 * Stores one value and pushes each real change to handlers kept in a HandlerList. Handlers receive
 * only the new value.
 */
using System;
using System.Collections.Generic;
using Tools.Components.Framework;

namespace Components.Framework
{
    /// <summary>
    /// A value whose handlers are told each time it changes to a different value.
    /// </summary>
    public class BindableProperty<T>
    {
        private T m_value;
        private readonly HandlerList<T> m_handlers = new HandlerList<T>();

        public BindableProperty(T initialValue)
        {
            m_value = initialValue;
        }

        public T Value
        {
            get { return m_value; }
            set
            {
                // The comparison uses EqualityComparer<T>.Default, so a reference type without an
                // Equals override compares by identity. Assigning an equal value notifies no one.
                if (EqualityComparer<T>.Default.Equals(m_value, value))
                {
                    return;
                }
                // The value is stored before handlers run, so a handler that reads Value sees the
                // new value.
                m_value = value;
                m_handlers.Invoke(value);
            }
        }

        public IUnRegister Register(Action<T> onValueChanged)
        {
            return m_handlers.Add(onValueChanged);
        }
    }
}
