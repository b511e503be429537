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

        [Fact]
        public void AppStartsTheArchitectureItsSystemsAndThePreloadedManagers()
        {
            Probe.Woken.Clear();
            GameHost.Start(go => go.AddComponent<Probe>());
            var architecture = ApplicationContext.Instance.Architecture;
            Assert.IsType<GameArchitecture>(architecture);
            Assert.NotNull(architecture.GetModel<StartUpPageModel>());
            Assert.NotNull(architecture.GetSystem<UIManager>());
            Assert.NotNull(architecture.GetSystem<ResourcesViewLocator>());
            Assert.NotNull(architecture.GetSystem<ConsoleLog>());
            Assert.Equal(new[] { "DSLManager(Clone)", "ECSManager(Clone)", "PoolManager(Clone)", "WorkQueueManager(Clone)" }, Probe.Woken);
            Assert.Equal("PoolManager(Clone)", PoolManager.Instance.name);

            Assert.Equal("starry-unity: ready 1", Native.AndroidHost.Console(() => Log.I("ready {0}", 1)).Trim());
        }

        [Fact]
        public void AProgressEventSetsTheStartUpProgress()
        {
            GameHost.Start();
            ApplicationContext.Instance.Architecture.SendEvent(new ProgressEvent(40, "assets"));
            Assert.Equal(40, ApplicationContext.Instance.Architecture.GetModel<StartUpPageModel>().Progress.Value);
        }
    }
}
