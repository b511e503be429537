using System.IO;
using Components.Framework;
using Components.Framework.ECS;
using Components.Logger;
using Components.Singleton;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class StartupTests
    {
        /// <summary>Rides on each Preload prefab and notes each instance that wakes.</summary>
        private class Probe : MonoBehaviour
        {
            public static readonly System.Collections.Generic.List<string> Woken = new System.Collections.Generic.List<string>();

            private void Awake() => Woken.Add(name);
        }

        /// <summary>As the host starts the game: boot, the Preload prefabs, the scene object holding App, one frame.</summary>
        private static App StartGame()
        {
            EngineHost.Reset();
            Probe.Woken.Clear();
            Application.persistentDataPath = Directory.CreateTempSubdirectory("game-tests").FullName;
            EngineHost.Boot();
            foreach (var type in new[] { typeof(DSLManager), typeof(ECSManager), typeof(PoolManager), typeof(WorkQueueManager) })
            {
                var prefab = new GameObject(type.Name);
                EngineHost.RegisterAsset("Preload/" + type.Name, prefab);
                prefab.AddComponent(type);
                prefab.AddComponent<Probe>();
            }
            var app = new GameObject("App").AddComponent<App>();
            EngineHost.Frame();
            return app;
        }

        [Fact]
        public void AppStartsTheArchitectureItsSystemsAndThePreloadedManagers()
        {
            StartGame();
            var architecture = ApplicationContext.Instance.Architecture;
            Assert.IsType<GameArchitecture>(architecture);
            Assert.NotNull(architecture.GetModel<StartUpPageModel>());
            Assert.NotNull(architecture.GetSystem<UIManager>());
            Assert.NotNull(architecture.GetSystem<ResourcesViewLocator>());
            Assert.NotNull(architecture.GetSystem<ConsoleLog>());
            Assert.Equal(new[] { "DSLManager(Clone)", "ECSManager(Clone)", "PoolManager(Clone)", "WorkQueueManager(Clone)" }, Probe.Woken);
            Assert.Equal("PoolManager(Clone)", PoolManager.Instance.name);

            var console = System.Console.Out;
            var written = new StringWriter();
            System.Console.SetOut(written);
            Log.I("ready {0}", 1);
            System.Console.SetOut(console);
            Assert.Equal("starry-unity: ready 1", written.ToString().Trim());
        }

        [Fact]
        public void AProgressEventSetsTheStartUpProgress()
        {
            var app = StartGame();
            app.SendEvent(new ProgressEvent(40, "assets"));
            Assert.Equal(40, ApplicationContext.Instance.Architecture.GetModel<StartUpPageModel>().Progress.Value);
        }
    }
}
