// Stand-in for DOTween's Tween, Tweener and Sequence (Demigiant asset, not available here): time-based
// tweens advanced by the frame loop; a killed tween never calls back, one whose target is destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad,
    }

    public abstract class Tween
    {
        internal bool m_Killed;
        internal readonly float m_Created = Time.time;
        internal TweenCallback m_OnComplete;
        private float m_Elapsed;

        protected Tween()
        {
            DOTween.Add(this);
        }

        internal abstract float Duration { get; }

        /// <summary>Moves to time seconds from the start; false when the target is gone.</summary>
        internal abstract bool Goto(float time);

        /// <summary>Stops the tween where it is, without calling back.</summary>
        public void Kill() => m_Killed = true;

        internal void Advance(float deltaTime)
        {
            m_Elapsed = Math.Min(m_Elapsed + deltaTime, Duration);
            if (!Goto(m_Elapsed)) m_Killed = true;
            if (m_Killed || m_Elapsed < Duration) return;
            m_Killed = true;
            m_OnComplete?.Invoke();
        }
    }

    /// <summary>Tweens one value of a target from where it is when the tween starts to an end value.</summary>
    public class Tweener : Tween
    {
        internal readonly Object m_Target;
        private readonly float m_Duration;
        private readonly Func<Action<float>> m_Startup;
        private Action<float> m_Apply;
        internal Ease m_Ease = Ease.OutQuad;

        internal Tweener(Object target, float duration, Func<Action<float>> startup)
        {
            m_Target = target;
            m_Duration = duration;
            m_Startup = startup;
        }

        internal override float Duration => m_Duration;

        internal override bool Goto(float time)
        {
            if (!m_Target) return false;
            m_Apply ??= m_Startup();
            float p = m_Duration > 0 ? Math.Min(time / m_Duration, 1f) : 1f;
            m_Apply(m_Ease == Ease.Linear ? p : -p * (p - 2f));
            return true;
        }
    }

    /// <summary>Intervals, tweens and callbacks played one after another.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween, TweenCallback callback)> m_Items = new List<(float, Tween, TweenCallback)>();
        private float m_Duration;
        private int m_Next;

        internal Sequence()
        {
        }

        internal override float Duration => m_Duration;

        public Sequence AppendInterval(float interval)
        {
            m_Duration += interval;
            return this;
        }

        public Sequence Append(Tween tween)
        {
            DOTween.Remove(tween);
            m_Items.Add((m_Duration, tween, null));
            m_Duration += tween.Duration;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            m_Items.Add((m_Duration, null, callback));
            return this;
        }

        internal override bool Goto(float time)
        {
            bool end = time >= m_Duration;
            for (; m_Next < m_Items.Count && m_Items[m_Next].at <= time; m_Next++)
            {
                var (at, tween, callback) = m_Items[m_Next];
                if (tween == null)
                {
                    callback();
                    if (m_Killed) return true;
                    continue;
                }
                if (!tween.Goto(end ? tween.Duration : Math.Min(time - at, tween.Duration))) return false;
                if (!end && time - at < tween.Duration) break;
            }
            return true;
        }
    }
}
