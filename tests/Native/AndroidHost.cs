using System;
using System.Text.RegularExpressions;
using Native;
using Native.Entities.Common;
using Native.Entities.Resp.System;
using Native.Platform;
using Tests.Game;
using UnityEngine;
using Xunit;

namespace Tests.Native
{
    /// <summary>A fresh player on the Android host stand-in with the SDK started (frames and console through GameHost).</summary>
    public static class AndroidHost
    {
        public static AppInfo Start(DeployEnvironment deployEnv = DeployEnvironment.Inland, Action beforeInit = null)
        {
            EngineHost.Reset();
            GameHost.NewDataPath();
            Application.platform = RuntimePlatform.Android;
            CallbackDriver.isOnline = false;
            CallbackDriver._AdsLoadStat = AdsLoadStat.Loading;
            CallbackDriver._callbackQueue.Clear();
            beforeInit?.Invoke();
            EngineHost.Boot();
            AppInfo appInfo = null;
            // AliLog's host is project + "." + host: 127.0.0.1, this machine.
            NativeSDK.Instance.initSDKs(new SDKParams("test-game", deployEnv, new AliLogDomain("0.0.1", "127", "store")), info => appInfo = info);
            Assert.True(GameHost.RunUntil(() => appInfo != null && CallbackDriver._callbackQueue.Count == 0, maxFrames: 100));
            return appInfo;
        }

        /// <summary>Runs frames until every queued reply has run.</summary>
        public static void RunReplies() => Assert.True(GameHost.RunUntil(() => CallbackDriver._callbackQueue.Count == 0, maxFrames: 100));

        /// <summary>How many requests for method the host logged.</summary>
        public static int Requests(string log, string method) => Regex.Matches(log, "\"callNativeMethod\":\"" + method + "\"").Count;
    }
}
