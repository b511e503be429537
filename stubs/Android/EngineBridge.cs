// Stand-in for the Android host's Java class com.starry.game.engine.EngineBridge (the game's Android app, not
// available here): answers 003_Native's requests from this machine, plain host settings, the network and local
// files; ads, billing, sign-in and remote config are services not rebuilt, so they answer unfilled.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace com.starry.game.engine
{
    /// <summary>
    /// gameCallNative reads callNativeMethod, the callParams string parsed as JSON and the
    /// nativeCallbackMethod names. Answer picks an outcome by method name, and Reply calls
    /// onResponse on the first proxy with the first name and a compact JSON object whose code is
    /// "1" on success and "0" otherwise. Any exception Answer throws becomes a failed reply
    /// carrying the base exception's message. Only the three-argument form passes an ad-event
    /// callback. With it, ad preload and show requests also send a showadfail event through the
    /// second proxy under the second name, before the main reply. That event takes its tag and
    /// position id from the config stored by setServerADConfig. A product counts as bought only
    /// after MarkBought; purchase and query answers read that map, and consume removes the entry.
    /// </summary>
    public static class EngineBridge
    {
        // Host settings, read into enterGame's AppInfo.
        public static string channel = "googleplay";
        public static int versionCode = 1;
        public static string versionName = "1.0.0";
        public static bool isOnlineServer;

        /// <summary>Host setting: the folder uploadAWS writes into; null means persistentDataPath/aws.</summary>
        public static string uploadFolder;

        /// <summary>Host setting: an unfilled ad answers no data, as a host may.</summary>
        public static bool adNoData;

        private static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static readonly Dictionary<string, long> s_Bought = new Dictionary<string, long>();
        private static JObject s_AdConfig;

        // Ad kinds by method name: the AdDetail adType, the AdConfig list of its ids and the data a show answers.
        private static readonly (string Name, string AdType, string Ids, string Data)[] s_AdKinds =
        {
            ("Banner", "BANNER", "native", "{\"width\":0,\"height\":0}"),
            ("Dialog", "DIALOG", "dialog", "{\"width\":0,\"height\":0}"),
            ("RewardVideo", "REWARD_VIDEO", "rv", "{\"complete\":false}"),
            ("Interstitial", "INSERT", "pop", "null")
        };

        /// <summary>What a player paying in the store would do; the host never marks a product bought by itself.</summary>
        public static void MarkBought(string sku) => s_Bought[sku] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public static void gameCallNative(string json, AndroidJavaProxy proxy) => gameCallNative(json, proxy, null);

        public static void gameCallNative(string json, AndroidJavaProxy proxy, AndroidJavaProxy proxy2)
        {
            Debug.Log("EngineBridge.gameCallNative " + json);
            var request = JObject.Parse(json);
            var method = (string)request["callNativeMethod"];
            var p = request.Value<string>("callParams") is string callParams ? JToken.Parse(callParams) : null;
            var names = request["nativeCallbackMethod"].Values<string>().ToArray();
            bool ok;
            string msg;
            JToken data;
            try
            {
                (ok, msg, data) = Answer(method, p, proxy2 == null ? null : (Action<JToken>)(e => Reply(proxy2, names[1], false, "no fill", e)));
            }
            catch (Exception e)
            {
                (ok, msg, data) = (false, e.GetBaseException().Message, null);
            }
            Reply(proxy, names[0], ok, msg, data);
        }

        private static (bool, string, JToken) Answer(string method, JToken p, Action<JToken> adEvent)
        {
            switch (method)
            {
                case "enterGame":
                    return (true, "success", AppInfo());
                case "getSystemRuntime":
                    return (true, "success", new JObject { ["systemRuntime"] = Environment.TickCount64 });
                case "checkPermission":
                    return (true, "success", new JObject { ["allGranted"] = true, ["grantedList"] = p, ["deniedList"] = new JArray() });
                case "setServerADConfig":
                    s_AdConfig = (JObject)p;
                    return (true, "success", null);
                case "hideSplashView": case "copyToClipboard": case "exitGame": case "restartApp": case "hideADBannerView":
                case "sendFacebookLog": case "sendFacebookCustomLog": case "sendFirebaseLog": case "sendTenjinLog":
                case "initGooglePayClient":
                    return (true, "success", null);
                case "httpGETRequest":
                    return (true, "success", s_Http.GetStringAsync((string)p["url"]).GetAwaiter().GetResult());
                case "uploadAWS":
                    return (true, "success", Upload(p));
                case "checkADRewardVideoAvailable":
                    return (false, "no fill", null);
                case var m when m.StartsWith("preloadAD") || m.StartsWith("showAD"):
                    var kind = s_AdKinds.First(k => m.Contains(k.Name));
                    adEvent?.Invoke(new JObject
                    {
                        ["event"] = "showadfail", ["adType"] = kind.AdType, ["slot"] = p?["slot"],
                        ["adTag"] = s_AdConfig?["adg"], ["posId"] = s_AdConfig?.SelectToken(kind.Ids + "[0].adId")
                    });
                    return (false, "no fill", adNoData ? null : JToken.Parse(kind.Data));
                case "purchaseGoodsGooglePay": case "queryPurchaseDetailGooglePay":
                    var sku = (string)p["sku"];
                    return s_Bought.ContainsKey(sku) ? (true, "success", Purchase(sku)) : (false, "unpaid: " + sku, null);
                case "queryAllPurchaseDetailGooglePay":
                    return (true, "success", new JArray(s_Bought.Keys.Select(Purchase)));
                case "consumeGoodsGooglePay":
                    return s_Bought.Remove((string)p["sku"]) ? (true, "consumed", null) : (false, "not bought", null);
                case "queryGoodsDetailGooglePay": case "queryAllGoodsDetailGooglePay":
                    return (false, "billing service not available", null);
                case var m when m.StartsWith("login"):
                    return (false, "sign-in refused: no account service on this host", null);
                case "fetchFirebaseRemoteConfig":
                    return (false, "remote config not available on this host", null);
                default:
                    return (false, "not implemented on this host: " + method, null);
            }
        }

        private static void Reply(AndroidJavaProxy proxy, string callbackMethod, bool ok, string msg, JToken data)
        {
            var response = new JObject { ["code"] = ok ? "1" : "0", ["msg"] = msg, ["data"] = data };
            proxy.Invoke("onResponse", new object[] { callbackMethod, response.ToString(Formatting.None) });
        }

        private static JObject AppInfo()
        {
            var culture = CultureInfo.CurrentCulture;
            var region = RegionInfo.CurrentRegion;
            var zone = TimeZoneInfo.Local;
            var offset = zone.GetUtcOffset(DateTime.Now);
            var memory = GC.GetGCMemoryInfo();
            const double mb = 1024 * 1024;
            return new JObject
            {
                ["configInfo"] = new JObject
                {
                    ["isOnlineServer"] = isOnlineServer, ["channel"] = channel, ["versionCode"] = versionCode, ["versionName"] = versionName
                },
                ["deviceInfo"] = new JObject
                {
                    ["sysVersion"] = Environment.OSVersion.Version.ToString(), ["manufacturer"] = Environment.OSVersion.Platform.ToString(),
                    ["phoneModel"] = Environment.MachineName, ["lang"] = culture.TwoLetterISOLanguageName, ["countryCode"] = region.TwoLetterISORegionName,
                    ["deviceId"] = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToString(),
                    ["localeDisplay"] = new JObject
                    {
                        ["lang"] = culture.TwoLetterISOLanguageName, ["langTag"] = culture.Name, ["displayLang"] = culture.NativeName,
                        ["displayCountry"] = region.NativeName, ["country"] = region.TwoLetterISORegionName, ["ISO3Country"] = region.ThreeLetterISORegionName
                    }
                },
                ["systemInfo"] = new JObject
                {
                    ["memoryInfo"] = new JObject
                    {
                        ["totalMemory"] = memory.TotalAvailableMemoryBytes / mb,
                        ["availMemory"] = (memory.TotalAvailableMemoryBytes - memory.MemoryLoadBytes) / mb,
                        ["useMemory"] = Environment.WorkingSet / mb
                    },
                    ["sysTimeZoneId"] = zone.Id, ["sysTimeZoneName"] = "GMT" + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString(@"hh\:mm"),
                    ["systemRuntime"] = Environment.TickCount64
                }
            };
        }

        /// <summary>Writes the file or text under uploadFolder/bucket/awsPath and answers that path.</summary>
        private static string Upload(JToken p)
        {
            var path = Path.Combine(uploadFolder ?? Path.Combine(Application.persistentDataPath, "aws"),
                (string)(p["awsParams"] as JObject)?["bucket"] ?? "", (string)p["awsPath"]);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if ((string)p["localFilePath"] is string file) File.Copy(file, path, true);
            else File.WriteAllText(path, (string)p["textContent"]);
            return path;
        }

        private static JObject Purchase(string sku) => new JObject
        {
            ["sku"] = sku, ["state"] = 1, ["quantity"] = 1, ["purchaseTime"] = s_Bought[sku], ["purchaseToken"] = sku + "." + s_Bought[sku]
        };
    }
}
