using System;
using System.IO;
using Components.Framework.ECS;
using UnityEngine;

namespace Tests.Game
{
    /// <summary>
    /// Starts the game as the player and its first scene do (engine stand-in) and runs its frames.
    /// </summary>
    public static class GameHost
    {
        /// <summary>
        /// A fresh engine with a temporary persistentDataPath (returned), booted, the Preload prefabs
        /// registered (each also given what preload adds), the scene object with App, one frame.
        /// </summary>
        public static string Start(Action<GameObject> preload = null)
        {
            EngineHost.Reset();
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
            Application.persistentDataPath = dir;
            EngineHost.Boot();
            Prefab("Preload/DSLManager", go => { go.AddComponent<DSLManager>(); preload?.Invoke(go); });
            Prefab("Preload/ECSManager", go => { go.AddComponent<ECSManager>(); preload?.Invoke(go); });
            Prefab("Preload/PoolManager", go => { go.AddComponent<Components.Singleton.PoolManager>(); preload?.Invoke(go); });
            Prefab("Preload/WorkQueueManager", go => { go.AddComponent<WorkQueueManager>(); preload?.Invoke(go); });
            SceneObject("App", go => go.AddComponent<App>());
            EngineHost.Frame();
            return dir;
        }

        /// <summary>
        /// A prefab Resources serves at path; build adds its components and children, which never wake.
        /// </summary>
        public static GameObject Prefab(string path, Action<GameObject> build)
        {
            var go = new GameObject(Path.GetFileName(path));
            EngineHost.RegisterAsset(path, go);
            build(go);
            return go;
        }

        /// <summary>
        /// A scene object: built inactive, as a scene holds its fields, then activated (Awake, OnEnable).
        /// </summary>
        public static GameObject SceneObject(string name, Action<GameObject> build)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            build(go);
            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// Runs frames of dt seconds until done holds, at most maxFrames; tells whether it holds.
        /// </summary>
        public static bool RunUntil(Func<bool> done, float dt = 1f / 30f, int maxFrames = 1000)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                EngineHost.Frame(dt);
            }
            return done();
        }
    }
}
