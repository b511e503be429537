// Stand-in for UnityEngine.UI's Toggle and ToggleGroup (Unity UI, not available here): a change of isOn
// raises onValueChanged; a toggle turned on in a group turns the group's other toggles off first.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : MonoBehaviour
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        private readonly ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged => m_OnValueChanged;

        /// <summary>A toggle belongs to its group's set while it is enabled, as in Unity.</summary>
        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group?.m_Toggles.Remove(this);
                m_Group = value;
                if (m_Group != null && enabled && gameObject.activeInHierarchy) m_Group.m_Toggles.Add(this);
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_IsOn && m_Group != null && m_Group.m_Toggles.Contains(this))
                {
                    foreach (var other in m_Group.m_Toggles.ToArray())
                    {
                        if (other != this) other.isOn = false;
                    }
                }
                m_OnValueChanged.Invoke(m_IsOn);
            }
        }

        private void OnEnable()
        {
            if (m_Group != null && !m_Group.m_Toggles.Contains(this)) m_Group.m_Toggles.Add(this);
        }

        private void OnDisable() => m_Group?.m_Toggles.Remove(this);
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> m_Toggles = new List<Toggle>();
    }
}
