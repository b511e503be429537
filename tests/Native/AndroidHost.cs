using System;
using System.IO;
using System.Text.RegularExpressions;
using Native;
using Native.Entities.Common;
using Native.Entities.Resp.System;
using Native.Platform;
using UnityEngine;
using Xunit;

namespace Tests.Native
{
    /// <summary>A fresh player on the Android host stand-in with the SDK started; runs frames and reads the console.</summary>
    public static class AndroidHost
    {
        private static string s_DataPath;

        public static AppInfo Start(DeployEnvironment deployEnv = DeployEnvironment.Inland, Action beforeInit = null)
        {
            EngineHost.Reset();
            if (s_DataPath != null) Directory.Delete(s_DataPath, true);
            s_DataPath = Directory.CreateTempSubdirectory("native-tests").FullName;
            Application.persistentDataPath = s_DataPath;
            Application.platform = RuntimePlatform.Android;
            CallbackDriver.isOnline = false;
            CallbackDriver._AdsLoadStat = AdsLoadStat.Loading;
            CallbackDriver._callbackQueue.Clear();
            beforeInit?.Invoke();
            EngineHost.Boot();
            AppInfo appInfo = null;
            // AliLog's host is project + "." + host: 127.0.0.1, this machine.
            NativeSDK.Instance.initSDKs(new SDKParams("test-game", deployEnv, new AliLogDomain("0.0.1", "127", "store")), info => appInfo = info);
            RunUntil(() => appInfo != null && CallbackDriver._callbackQueue.Count == 0);
            return appInfo;
        }

        public static void RunUntil(Func<bool> done, int maxFrames = 100)
        {
            for (var i = 0; i < maxFrames && !done(); i++) EngineHost.Frame();
            Assert.True(done(), "not done after " + maxFrames + " frames");
        }

        /// <summary>Runs frames until every queued reply has run.</summary>
        public static void RunReplies() => RunUntil(() => CallbackDriver._callbackQueue.Count == 0);

        /// <summary>How many requests for method the host logged.</summary>
        public static int Requests(string log, string method) => Regex.Matches(log, "\"callNativeMethod\":\"" + method + "\"").Count;

        /// <summary>What action writes to the console: the host's request log and the SDK's own lines.</summary>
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
    }
}
