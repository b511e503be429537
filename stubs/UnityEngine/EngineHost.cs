// Stand-in for the Unity player itself (not available here): the host calls it to boot, to register the assets
// that Resources serves and to run frames. Lifecycle messages, coroutines, invokes and deferred destroys
// run in the engine's order: Awake and OnEnable on activation, Start before the first Update, then Update,
// coroutines, invokes, LateUpdate, and destroys at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> s_Started = new HashSet<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Invocation> s_Invokes = new List<Invocation>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        private static int s_Frame;

        private class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Next;
            public float Rate;
        }

        /// <summary>Runs every [RuntimeInitializeOnLoadMethod] of the project assemblies beside this one, BeforeSceneLoad first.</summary>
        public static void Boot()
        {
            var stubs = typeof(EngineHost).Assembly.GetName().Name;
            var methods = new List<(RuntimeInitializeLoadType, MethodInfo)>();
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                if (assembly.GetReferencedAssemblies().All(a => a.Name != stubs)) continue;
                foreach (var type in assembly.GetTypes())
                foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attribute != null) methods.Add((attribute.loadType, method));
                }
            }
            foreach (var (_, method) in methods.OrderBy(m => m.Item1 == RuntimeInitializeLoadType.BeforeSceneLoad ? 0 : 1))
            {
                method.Invoke(null, null);
            }
        }

        /// <summary>Serves asset under path to Resources.Load; a GameObject becomes a prefab that never wakes.</summary>
        public static void RegisterAsset(string path, Object asset)
        {
            if (asset is GameObject prefab) prefab.m_IsAsset = true;
            s_Assets[NormalizePath(path)] = asset;
        }

        internal static string NormalizePath(string path) => path.Replace('\\', '/');

        /// <summary>Destroys every scene object and forgets the assets, so the next host starts afresh.</summary>
        public static void Reset()
        {
            foreach (var behaviour in s_Behaviours.ToList())
            {
                var root = behaviour.transform;
                while (root.parent != null) root = root.parent;
                if (root.gameObject) DestroyNow(root.gameObject);
            }
            s_Behaviours.Clear();
            s_Started.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingDestroy.Clear();
            s_Assets.Clear();
        }

        /// <summary>Advances time by deltaTime and runs one frame.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.unscaledDeltaTime = deltaTime;
            Time.time += deltaTime;
            s_Frame++;
            foreach (var b in s_Behaviours.ToList())
            {
                if (Runs(b) && s_Started.Add(b) && SendMessage(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
            }
            foreach (var b in s_Behaviours.ToList())
            {
                if (Runs(b) && s_Started.Contains(b)) SendMessage(b, "Update");
            }
            foreach (var c in s_Coroutines.ToList())
            {
                if (!c.m_Done && c.m_StartFrame < s_Frame && Time.time >= c.m_WaitUntil) Step(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
            foreach (var i in s_Invokes.ToList())
            {
                for (; i.Owner && Time.time >= i.Next; i.Next += i.Rate) SendMessage(i.Owner, i.Method);
            }
            s_Invokes.RemoveAll(i => !i.Owner);
            foreach (var b in s_Behaviours.ToList())
            {
                if (Runs(b) && s_Started.Contains(b)) SendMessage(b, "LateUpdate");
            }
            foreach (var obj in s_PendingDestroy.ToList())
            {
                if (obj) DestroyNow(obj);
            }
            s_PendingDestroy.Clear();
        }

        private static bool Runs(MonoBehaviour b) => b && b.m_Enabled && b.gameObject.activeInHierarchy;

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine) { m_StartFrame = s_Frame };
            Step(coroutine);
            if (!coroutine.m_Done) s_Coroutines.Add(coroutine);
            return coroutine;
        }

        private static void Step(Coroutine c)
        {
            // A destroyed or inactive owner ends the coroutine silently here, whereas Unity's
            // StartCoroutine on an inactive GameObject logs an error.
            if (!c.m_Owner || !c.m_Owner.gameObject.activeInHierarchy || !c.m_Routine.MoveNext())
            {
                c.m_Done = true;
                return;
            }
            // Only WaitForSeconds delays the next step; any other yielded value, a Coroutine
            // included, resumes on the next frame, whereas Unity waits for a yielded Coroutine to
            // finish first.
            c.m_WaitUntil = c.m_Routine.Current is WaitForSeconds wait ? Time.time + wait.m_Seconds : 0;
        }

        internal static void InvokeRepeating(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new Invocation { Owner = owner, Method = method, Next = Time.time + time, Rate = rate });
        }

        /// <summary>Calls the named message of the most derived class that declares one, private or not.</summary>
        internal static object SendMessage(Component target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!s_Messages.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); method == null && type != typeof(Component); type = type.BaseType)
                {
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                s_Messages[key] = method;
            }
            try
            {
                return method?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        internal static void Wake(Component component)
        {
            if (!(component is MonoBehaviour b) || b.m_Awoken) return;
            b.m_Awoken = true;
            s_Behaviours.Add(b);
            SendMessage(b, "Awake");
            if (b.m_Enabled && b.gameObject.activeInHierarchy) SendMessage(b, "OnEnable");
        }

        /// <summary>Wakes or re-enables the behaviours of a GameObject tree that has just become active.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy || go.IsAsset) return;
            foreach (var c in go.m_Components.ToList())
            {
                if (!(c is MonoBehaviour b) || !go.activeInHierarchy) continue;
                if (!b.m_Awoken) Wake(b);
                else if (b.m_Enabled) SendMessage(b, "OnEnable");
            }
            foreach (var child in go.transform.m_Children.ToList()) Activate(child.gameObject);
        }

        /// <summary>Disables the behaviours of a GameObject tree that has just become inactive; their coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToList())
            {
                if (c is MonoBehaviour b && b.m_Awoken && b.m_Enabled) SendMessage(b, "OnDisable");
            }
            s_Coroutines.RemoveAll(c => c.m_Owner.gameObject == go);
            foreach (var child in go.transform.m_Children.ToList())
            {
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy && !go.IsAsset) Deactivate(go);
                    go.transform.parent?.m_Children.Remove(go.transform);
                    DestroyTree(go);
                    break;
                case Component c:
                    if (c is MonoBehaviour b && b.m_Awoken)
                    {
                        if (b.m_Enabled && b.gameObject.activeInHierarchy) SendMessage(b, "OnDisable");
                        Forget(b);
                    }
                    c.gameObject.m_Components.Remove(c);
                    c.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.m_Children.ToList()) DestroyTree(child.gameObject);
            foreach (var c in go.m_Components)
            {
                if (c is MonoBehaviour b && b.m_Awoken) Forget(b);
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
        }

        private static void Forget(MonoBehaviour b)
        {
            SendMessage(b, "OnDestroy");
            s_Behaviours.Remove(b);
            s_Started.Remove(b);
            s_Coroutines.RemoveAll(c => c.m_Owner == b);
        }
    }
}
