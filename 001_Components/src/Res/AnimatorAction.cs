/*
 * Wraps the Animator on the same GameObject, found on first use and cached. PlayAni and SetValue
 * forward state and parameter calls to it.
 */
using System;
using UnityEngine;

namespace Tools.Res
{
    /// <summary>
    /// Drives the Animator on its GameObject: plays states and sets parameters.
    /// </summary>
    public class AnimatorAction : MonoBehaviour
    {
        private Animator m_animator;

        private Animator Animator
        {
            get
            {
                // Unity's == treats a destroyed Animator as null, so it is looked up again. If
                // there is no Animator at all, the calls that follow throw.
                if (m_animator == null)
                {
                    m_animator = GetComponent<Animator>();
                }
                return m_animator;
            }
        }

        public void PlayAni(string name)
        {
            Animator.Play(name);
        }

        /// <summary>
        /// Sets the bool, float or int parameter key.
        /// </summary>
        public void SetValue<T>(string key, T value)
        {
            // Matching is on the runtime value, so SetValue<object>(key, 1f) reaches SetFloat. A
            // double such as 1.0 and a null value match no case and throw.
            switch (value)
            {
                case bool b:
                    Animator.SetBool(key, b);
                    break;
                case float f:
                    Animator.SetFloat(key, f);
                    break;
                case int i:
                    Animator.SetInteger(key, i);
                    break;
                default:
                    throw new ArgumentException("No Animator parameter kind for " + typeof(T).Name);
            }
        }
    }
}
