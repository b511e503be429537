/*
 * Installs a GameArchitecture before the first scene loads. Its Loading coroutine then constructs
 * models, managers, systems and a console logger, and requests four manager objects from the
 * Preload resource paths.
 */
using Components.Framework;
using Components.Logger;
using UnityEngine;
using Random = UnityEngine.Random;
using Components.Framework.ECS;
using Components.Extensions;
using System.Collections;
using System.Collections.Generic;

public class GameArchitecture : ArchitectureBase
{
    /// <summary>
    /// BeforeSceneLoad runs ahead of every scene object's Awake, so App.Awake can already fetch
    /// this architecture.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void InitializeBeforeSceneLoad()
    {
        ApplicationContext.Instance.SetArchitecture(new GameArchitecture());
    }

    public override IEnumerator Loading()
    {
        // models and managers register
        new StartUpPageModel();
        new ResourcesViewLocator();

        // systems register
        new UIManager();
        new ConsoleLog("starry-unity: ", LogType.Log);
        PreloadObj();
        // Yields once, so Loading finishes one frame after it starts.
        yield return null;
    }

    void PreloadObj()
    {
        // preload
        GameObjectExtensions.InstantiateObj<DSLManager>(null, "Preload/DSLManager");
        GameObjectExtensions.InstantiateObj<ECSManager>(null, "Preload/ECSManager");
        GameObjectExtensions.InstantiateObj<PoolManager>(null, "Preload/PoolManager");

        // load
        GameObjectExtensions.InstantiateObj<WorkQueueManager>(null, "Preload/WorkQueueManager");
    }
}
