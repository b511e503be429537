// The host's part for the game: boot the engine stand-in, give it the Preload prefabs, create the scene object
// that holds App, and run frames (as many as the first argument says, or until stopped). The engine prints
// what the program logs.
using System;
using System.Threading;
using Components.Framework.ECS;
using Components.Singleton;
using UnityEngine;

EngineHost.Boot();
foreach (var (path, type) in new[]
         {
             ("Preload/DSLManager", typeof(DSLManager)), ("Preload/ECSManager", typeof(ECSManager)),
             ("Preload/PoolManager", typeof(PoolManager)), ("Preload/WorkQueueManager", typeof(WorkQueueManager))
         })
{
    var prefab = new GameObject(type.Name);
    EngineHost.RegisterAsset(path, prefab);
    prefab.AddComponent(type);
}
new GameObject("App").AddComponent<App>();

int frames = args.Length > 0 ? int.Parse(args[0]) : -1;
for (int frame = 0; frames < 0 || frame < frames; frame++)
{
    EngineHost.Frame();
    Thread.Sleep(16);
}
Console.WriteLine("Ran " + frames + " frames.");
