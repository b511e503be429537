// Stand-in for DOTween's entry points and shortcuts (Demigiant asset, not available here): a hidden
// GameObject made on first use advances every running tween by Time.deltaTime in its Update.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Every tween registers itself through Add, which makes the DontDestroyOnLoad runner on first
    /// use. The runner's Update advances a copy of the list, so tweens added meanwhile wait, then
    /// drops killed ones. Kill only marks tweens; destroying the runner kills and forgets them all.
    /// Append takes a tween out so its Sequence drives it.
    /// </summary>
    public static class DOTween
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static DOTweenComponent s_Runner;

        public static Sequence Sequence() => new Sequence();

        internal static void Add(Tween tween)
        {
            if (!s_Runner)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<DOTweenComponent>();
            }
            s_Tweens.Add(tween);
        }

        internal static void Remove(Tween tween) => s_Tweens.Remove(tween);

        /// <summary>Tweens made this frame start moving on the next one.</summary>
        internal static void Update()
        {
            foreach (var tween in s_Tweens.ToArray())
            {
                if (!tween.m_Killed && tween.m_Created < Time.time) tween.Advance(Time.deltaTime);
            }
            s_Tweens.RemoveAll(t => t.m_Killed);
        }

        internal static void Kill(Object target)
        {
            foreach (var tween in s_Tweens)
            {
                if (tween is Tweener tweener && tweener.m_Target == target) tween.m_Killed = true;
            }
        }

        internal static void KillAll()
        {
            foreach (var tween in s_Tweens) tween.m_Killed = true;
            s_Tweens.Clear();
        }
    }

    public sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update() => DOTween.Update();

        private void OnDestroy() => DOTween.KillAll();
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var from = target.localPosition;
                return p => target.localPosition = from + (endValue - from) * p;
            });

        /// <summary>Stops the target's running tweens where they are, without calling back.</summary>
        public static void DOKill(this Component target) => DOTween.Kill(target);

        /// <summary>Turns each Euler angle the short way round, as RotateMode.Fast does.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var from = target.localEulerAngles;
                var change = new Vector3(Shortest(endValue.x - from.x), Shortest(endValue.y - from.y), Shortest(endValue.z - from.z));
                return p => target.localRotation = Quaternion.Euler(from + change * p);
            });

        private static float Shortest(float degrees)
        {
            degrees %= 360f;
            return degrees > 180f ? degrees - 360f : degrees < -180f ? degrees + 360f : degrees;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tweener
        {
            t.m_Ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }
    }
}
