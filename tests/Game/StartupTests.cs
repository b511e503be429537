/*
 * Checks startup through GameHost. Start yields a GameArchitecture holding the start-up page model
 * and the UI, view locator and console systems, and it wakes the four preloaded managers in name
 * order. Log.I reaches the console with a prefix, and a ProgressEvent sets the model's Progress
 * value.
 */
using Components.Framework;
using Components.Logger;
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
            // Woken is static and outlives each test instance, so it is emptied before Start fills
            // it again.
            Probe.Woken.Clear();
            GameHost.Start(go => go.AddComponent<Probe>());
            var architecture = GameHost.Architecture;
            Assert.IsType<GameArchitecture>(architecture);
            Assert.NotNull(architecture.GetModel<StartUpPageModel>());
            Assert.NotNull(architecture.GetSystem<UIManager>());
            Assert.NotNull(architecture.GetSystem<ResourcesViewLocator>());
            Assert.NotNull(architecture.GetSystem<ConsoleLog>());
            Assert.Equal(new[] { "DSLManager(Clone)", "ECSManager(Clone)", "PoolManager(Clone)", "WorkQueueManager(Clone)" }, Probe.Woken);

            // Console captures what the action writes; Trim drops the surrounding whitespace, such
            // as a line end.
            Assert.Equal("starry-unity: ready 1", GameHost.Console(() => Log.I("ready {0}", 1)).Trim());
        }

        [Fact]
        public void AProgressEventSetsTheStartUpProgress()
        {
            GameHost.Start();
            GameHost.Architecture.SendEvent(new ProgressEvent(40, "assets"));
            Assert.Equal(40, GameHost.Architecture.GetModel<StartUpPageModel>().Progress.Value);
        }
    }
}
