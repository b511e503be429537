// The caller's part of 003_Native on the Android host stand-in: start the SDK, print the AppInfo, ask one reward video.
using System;
using Native;
using Native.Entities.Common;
using Native.Entities.Resp.System;
using Native.Platform;
using Newtonsoft.Json;
using UnityEngine;

Application.platform = RuntimePlatform.Android;
EngineHost.Boot();

// AliLog sends to https://{project}.{host}/logstores/..., so project "127" and host "0.0.1" make it this machine.
AppInfo appInfo = null;
NativeSDK.Instance.initSDKs(new SDKParams("native-example", DeployEnvironment.Inland, new AliLogDomain("0.0.1", "127", "example")),
    info => appInfo = info);
while (appInfo == null) EngineHost.Frame();
Console.WriteLine("AppInfo: " + JsonConvert.SerializeObject(appInfo, Formatting.Indented));

AdReward reward = null;
NativeSDK.Instance.AdSDK.showRewardVideo("example_reward", r => reward = r);
while (reward == null) EngineHost.Frame();
Console.WriteLine($"Reward: canReward={reward.canReward} adError={reward.adError}");
