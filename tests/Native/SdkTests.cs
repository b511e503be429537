using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using com.starry.game.engine;
using Native;
using Native.Entities.Base;
using Native.Entities.Common;
using Native.Entities.Req.Analytics;
using Native.Entities.Req.Network;
using Native.Entities.Req.Payment;
using Native.Entities.Resp.System;
using Native.Platform;
using Tests.Game;
using UltimateJson;
using UnityEngine;
using Xunit;

namespace Tests.Native
{
    /// <summary>003_Native's jobs through NativeSDK.Instance on the Android host stand-in.</summary>
    public class SdkTests
    {
        [Fact]
        public void StartGetsTheHostsAppInfoSetsUpTheLogAndHidesTheSplash()
        {
            // With isOnlineServer set before start, ApiEnv comes out as Release. The flag is
            // cleared in finally so other tests start offline.
            EngineBridge.isOnlineServer = true;
            try
            {
                AppInfo info = null;
                // Start runs inside Console so that its hideSplashView request lands in the
                // captured log.
                var log = GameHost.Console(() => info = AndroidHost.Start());
                Assert.NotNull(info);
                Assert.Equal(ApiEnvironment.Release, NativeSDK.Instance.ApiEnv);
                Assert.Equal(1, AndroidHost.Requests(log, "hideSplashView"));

                var sent = GameHost.Console(() => NativeSDK.Instance.AliLog.SendLog("start", null));
                Assert.Contains("gameid=test-game&", sent);
                // The log line is built from the AppInfo the host returned at start: channel,
                // version code, country, and a useragent made of manufacturer, phone model and
                // system version joined by "|".
                Assert.Contains($"wxscene={info.configInfo.channel}&v={info.configInfo.versionCode}&country={info.deviceInfo.countryCode}&", sent);
                Assert.Contains($"useragent={info.deviceInfo.manufacturer}|{info.deviceInfo.phoneModel}|{info.deviceInfo.sysVersion}&", sent);
            }
            finally
            {
                EngineBridge.isOnlineServer = false;
            }
        }

        [Fact]
        public void RequestsGoAsJsonAndRepliesRunOnePerFrame()
        {
            AndroidHost.Start();
            var answers = new List<string>();
            var log = GameHost.Console(() =>
            {
                NativeSDK.Instance.CommonSDK.copyToClipboard<object>("hello", res => answers.Add("copy " + res.code));
                NativeSDK.Instance.CommonSDK.exitGame<object>(res => answers.Add("exit " + res.code));
            });
            // callParams is itself a JSON string, so its quotes show up escaped inside the logged
            // request.
            Assert.Contains("\"callNativeMethod\":\"copyToClipboard\",\"callParams\":\"{\\\"content\\\":\\\"hello\\\"}\"", log);
            // No reply runs on the frame that made the request.
            Assert.Empty(answers);
            // Each frame runs one queued reply, in request order. The host's code "1" comes back
            // for both calls.
            EngineHost.Frame();
            Assert.Equal(new[] { "copy 1" }, answers);
            EngineHost.Frame();
            Assert.Equal(new[] { "copy 1", "exit 1" }, answers);

            // A callback that throws stops no later reply.
            NativeSDK.Instance.CommonSDK.exitGame<object>(res => throw new InvalidOperationException("caller fault"));
            NativeSDK.Instance.CommonSDK.exitGame<object>(res => answers.Add("exit " + res.code));
            AndroidHost.RunReplies();
            Assert.Equal(3, answers.Count);
        }

        [Fact]
        public void AliLogSendsItsTrackUrlWithTheRestoredUserAndMirrorsOverseaToFacebook()
        {
            // beforeInit runs before EngineHost.Boot and initSDKs, so the saved user is already in
            // PlayerPrefs when AliLog restores it.
            AndroidHost.Start(DeployEnvironment.Oversea, () =>
                PlayerPrefs.SetString("Prefs_User_Info", JsonObject.Serialise(new UserInfo { uuid = "u-7", cid = "c-3" })));
            var log = GameHost.Console(() => NativeSDK.Instance.AliLog.SendLog("level", "5"));
            // The track URL's host comes from the "127" and "0.0.1" parts given to AliLogDomain in
            // AndroidHost.Start, and its path from the "store" log store.
            Assert.Contains("\"url\\\":\\\"https://127.0.0.1/logstores/store/track?APIVersion=0.6.0&", log);
            Assert.Contains("uid=u-7&", log);
            Assert.Contains("cid=c-3&", log);
            Assert.Contains("&e=level&ev=5\\\"", log);
            // With Oversea deployment each AliLog event is also sent once to Facebook and once to
            // Firebase.
            Assert.Equal(1, AndroidHost.Requests(log, "sendFacebookLog"));
            Assert.Equal(1, AndroidHost.Requests(log, "sendFirebaseLog"));

            // Updating the uuid writes the user back to PlayerPrefs and keeps the restored cid.
            NativeSDK.Instance.AliLog.addOrUpdateUUid("u-8");
            var saved = JsonObject.Deserialise<UserInfo>(PlayerPrefs.GetString("Prefs_User_Info", null));
            Assert.Equal(("u-8", "c-3"), (saved.uuid, saved.cid));
        }

        [Fact]
        public void AnalyticsEventsReachTheHost()
        {
            AndroidHost.Start();
            var analytics = NativeSDK.Instance.AnalyticsSDK;
            var log = GameHost.Console(() =>
            {
                analytics.sendFBCommonLog("open", new Dictionary<string, object> { { "level", 3 } });
                analytics.sendFBCompleteLog("complete", null);
                analytics.sendFBRevenueLog("buy", null);
                analytics.sendTenJinLog("tj", "value-1");
                analytics.sendFacebookCustomLog(new FacebookCustomEvent("fb_custom", new[] { new CustomParam { paramKey = "k", paramValue = "v" } }));
                AndroidHost.RunReplies();
            });
            // Each of the three FB calls sends one Firebase and one Facebook request. The Tenjin
            // and custom calls send one each, so eight requests in all.
            Assert.Equal((3, 3), (AndroidHost.Requests(log, "sendFirebaseLog"), AndroidHost.Requests(log, "sendFacebookLog")));
            Assert.Equal((1, 1), (AndroidHost.Requests(log, "sendTenjinLog"), AndroidHost.Requests(log, "sendFacebookCustomLog")));
            Assert.Contains("{\\\"eventType\\\":\\\"common\\\",\\\"event\\\":\\\"open\\\",\\\"eventParams\\\":{\\\"level\\\":3}}", log);
            // Every one of the eight requests gets a reply whose logged raw data starts with code
            // "1".
            Assert.Equal(8, Regex.Matches(log, "原始数据: {\"code\":\"1\"").Count);
        }

        [Fact]
        public void GetRunsForRealAndAwsUploadLandsInTheLocalFolder()
        {
            AndroidHost.Start();
            // Binding to port 0 lets the OS choose a free port. The probe is stopped so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var root = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            using var server = new HttpListener();
            server.Prefixes.Add(root);
            server.Start();
            // The server answers exactly two requests, /news and /missing. The uploads never reach
            // it.
            _ = Task.Run(async () =>
            {
                for (var i = 0; i < 2; i++)
                {
                    var context = await server.GetContextAsync();
                    context.Response.StatusCode = context.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("page " + context.Request.Url.AbsolutePath));
                    context.Response.Close();
                }
            });

            var net = NativeSDK.Instance.NetworkSDK;
            string body = null;
            BaseResponse<object> missing = null;
            BaseResponse<string> fileUpload = null, textUpload = null;
            var shot = Path.Combine(Application.persistentDataPath, "shot.png");
            File.WriteAllBytes(shot, new byte[] { 1, 2, 3 });
            net.httpGETRequest(root + "news", res => body = res);
            net.SendHttpRequest<object>(root + "missing", res => missing = res);
            net.UploadAWS<string>(new AwsParams { filePath = shot, uri = "shots/a.png", awsParams = new AwsOssParams { bucket = "game" } }, res => fileUpload = res);
            net.UploadAWS<string>(new AwsParams { content = "note", uri = "n.txt" }, res => textUpload = res);
            AndroidHost.RunReplies();

            Assert.Equal("page /news", body);
            // A 404 comes back as code "0", with the status in msg.
            Assert.Equal("0", missing.code);
            Assert.Contains("404", missing.msg);
            Assert.Equal(Path.Combine(Application.persistentDataPath, "aws", "game", "shots", "a.png"), fileUpload.data);
            Assert.Equal(Path.Combine(Application.persistentDataPath, "aws", "n.txt"), textUpload.data);
        }

        [Fact]
        public void BillingAnswersUnpaidUntilATestMarksTheProductBought()
        {
            AndroidHost.Start();
            var pay = NativeSDK.Instance.PaymentSDK;
            var ready = false;
            var purchases = new List<ConsumeInfo>();
            ConsumeInfo[] all = null;
            var consumed = false;
            pay.initGooglePayClient(new[] { new SkuInfo { sku = "gems", inApp = true } }, ok => ready = ok);
            // This purchase is made before MarkBought, and its answer is null even though its
            // reply runs later, in RunReplies.
            pay.purchaseGoodsGooglePay(new SkuOrder { sku = "gems" }, purchases.Add);
            EngineBridge.MarkBought("gems");
            pay.purchaseGoodsGooglePay(new SkuOrder { sku = "gems" }, purchases.Add);
            pay.queryAllPurchaseDetailGooglePay(true, list => all = list);
            // After the consume, the detail query below answers null, as the last assert shows.
            pay.consumeGoodsGooglePay(new ConsumeInfo { sku = "gems" }, ok => consumed = ok);
            pay.queryPurchaseDetailGooglePay("gems", purchases.Add);
            AndroidHost.RunReplies();

            Assert.True(ready);
            Assert.Equal(3, purchases.Count);
            Assert.Null(purchases[0]);
            Assert.Equal("gems", purchases[1].sku);
            Assert.Equal("gems", Assert.Single(all).sku);
            Assert.True(consumed);
            Assert.Null(purchases[2]);
        }

        [Fact]
        public void FacebookLoginIsRefused()
        {
            AndroidHost.Start();
            var loggedIn = false;
            var log = GameHost.Console(() =>
            {
                NativeSDK.Instance.SocialSDK.loginFacebook(_ => loggedIn = true);
                AndroidHost.RunReplies();
            });
            Assert.Equal(1, AndroidHost.Requests(log, "loginFacebook"));
            // The reply passes through the callback queue, yet the callback never runs, so
            // loggedIn stays false.
            Assert.Contains("CallbackQueue Invoke", log);
            Assert.False(loggedIn);
        }

        [Fact]
        public void SystemCallsSucceedOnTheHost()
        {
            AndroidHost.Start();
            var sdk = NativeSDK.Instance.CommonSDK;
            var codes = new List<string>();
            var granted = false;
            SystemRuntime runtime = null;
            sdk.restartApp<object>(res => codes.Add(res.code));
            // Both permissions are granted, so the single result is true.
            sdk.checkPermission(all => granted = all, "android.permission.CAMERA", "android.permission.RECORD_AUDIO");
            sdk.getSystemruntime(res => runtime = res);
            AndroidHost.RunReplies();

            Assert.Equal(new[] { "1" }, codes);
            Assert.True(granted);
            // The runtime must be positive and no larger than this machine's current tick count in
            // milliseconds.
            Assert.InRange(runtime.systemRuntime, 1, Environment.TickCount64);
        }
    }
}
