// Stand-in for UnityEngine.Events' UnityEvent and UnityAction (Unity engine, not available here): runtime
// listeners called in the order added; an Instantiate copy starts with none, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Calls.Add(call);

        /// <summary>
        /// Only runtime listeners are kept here, whereas Unity's Invoke also calls the persistent
        /// listeners set up in the Inspector.
        /// </summary>
        public void Invoke()
        {
            foreach (var call in m_Calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in m_Calls.ToArray()) call(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2>
    {
        private readonly List<UnityAction<T0, T1, T2>> m_Calls = new List<UnityAction<T0, T1, T2>>();

        public void AddListener(UnityAction<T0, T1, T2> call) => m_Calls.Add(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var call in m_Calls.ToArray()) call(arg0, arg1, arg2);
        }
    }
}
