using System;
using System.IO;
using System.Reflection;
using Components.Framework;
using Components.Framework.ECS;
using Unity.Barracuda;
using UnityEngine;

namespace Tests.Game
{
    /// <summary>
    /// Starts the game as the player and its first scene do (engine stand-in), runs its frames, reads the
    /// console; builds the scene objects and blank resources the tests share. The Native tests use its
    /// data folder, frames and console too.
    /// </summary>
    public static class GameHost
    {
        private static string s_DataPath;

        /// <summary>
        /// A fresh engine with a temporary persistentDataPath (returned), booted, the Preload prefabs
        /// registered (each also given what preload adds), the scene object with App, one frame.
        /// </summary>
        public static string Start(Action<GameObject> preload = null)
        {
            EngineHost.Reset();
            string dir = NewDataPath();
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
        /// Points persistentDataPath at a new temporary folder (returned) and deletes the previous test's
        /// one, unless it holds GlobalData's folder: GlobalData fixes its path the first time it is used.
        /// </summary>
        public static string NewDataPath()
        {
            if (s_DataPath != null && !Directory.Exists(Path.Combine(s_DataPath, "Global"))) Directory.Delete(s_DataPath, true);
            s_DataPath = Directory.CreateTempSubdirectory("game-tests").FullName;
            Application.persistentDataPath = s_DataPath;
            return s_DataPath;
        }

        public static ArchitectureBase Architecture => ApplicationContext.Instance.Architecture;

        /// <summary>
        /// Runs frames of dt seconds until done holds, at most maxFrames; tells whether it holds.
        /// </summary>
        public static bool RunUntil(Func<bool> done, float dt = 1f / 60f, int maxFrames = 1000)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                EngineHost.Frame(dt);
            }
            return done();
        }

        public static void Frames(int count) => RunUntil(() => false, maxFrames: count);

        /// <summary>Runs the frames of that many seconds.</summary>
        public static void Run(float seconds) => Frames(Mathf.RoundToInt(seconds * 60));

        /// <summary>What action writes to the console: the host's request log and the game's and SDK's own lines.</summary>
        public static string Console(Action action)
        {
            var console = System.Console.Out;
            var writer = new StringWriter();
            System.Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                System.Console.SetOut(console);
            }
            return writer.ToString();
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

        /// <summary>A scene object with T, its fields set before it wakes.</summary>
        public static T Scene<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
        {
            T component = null;
            SceneObject(name, go =>
            {
                go.transform.SetParent(parent);
                component = go.AddComponent<T>();
                setup?.Invoke(component);
            });
            return component;
        }

        public static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>Sets a private [SerializeField], as the scene file does.</summary>
        public static void Serialized(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>A placeholder model: declared input and outputs, no weights.</summary>
        public static NNModel Model(int[] input, params (string name, int length)[] outputs)
        {
            var model = ScriptableObject.CreateInstance<NNModel>();
            if (input != null) model.inputs.Add(new Model.Input { name = "input", shape = input });
            foreach (var (name, length) in outputs) model.outputs.Add((name, new TensorShape(length)));
            return model;
        }

        public static T Asset<T>(Action<T> setup) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            setup(asset);
            return asset;
        }

        public static FaceDetectResource FaceDetect() => Asset<FaceDetectResource>(r =>
        {
            r.model = Model(null, ("classificators", 896), ("regressors", 896 * 16));
            (r.preprocess, r.postprocess1, r.postprocess2) = (new ComputeShader(), new ComputeShader(), new ComputeShader());
        });

        /// <summary>A FaceRecognizeVideoEntity on go with blank resources.</summary>
        public static FaceRecognizeVideoEntity FaceRecognizer(GameObject go)
        {
            var entity = go.AddComponent<FaceRecognizeVideoEntity>();
            entity.m_FaceDetectResource = FaceDetect();
            entity.m_SFaceResourceResource = Asset<FaceResource>(r =>
            {
                r.model = Model(new[] { 1, 1, 1, 1, 1, 112, 112, 3 }, ("norm_layer", 128));
                r.preProcessCS = new ComputeShader();
            });
            entity.preprocessShader = new Shader();
            return entity;
        }
    }
}
