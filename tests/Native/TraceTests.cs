/*
 * Checks the revenue tracing of shown ads by feeding AdDetail responses straight into
 * Tracer.traceAdLog. The tracer keeps running totals in PlayerPrefs: ad_daily_price,
 * ad_single_price and ad_global_price. It starts a new daily window from ad_daytime_start. Each
 * price gear in the config fires an event once when a total first reaches it. The inland test
 * reads its gears from AdConfig and collects the events through initAdConfig's callback. The
 * oversea test takes its thresholds from the saved Firebase remote config and checks the AliLog
 * and Tenjin traffic instead.
 */
using System;
using System.Collections.Generic;
using Native;
using Native.Entities.Base;
using Native.Entities.Common;
using Native.Entities.Resp.Ad;
using Native.Platform;
using Tests.Game;
using UltimateJson;
using UnityEngine;
using Xunit;

namespace Tests.Native
{
    /// <summary>Revenue tracing of shown ads; the host never fills one, so the shows come straight to the tracer.</summary>
    public class TraceTests
    {
        /// <summary>
        /// Every show is traced as a successful response (code "1"). The event name defaults to a
        /// successful show.
        /// </summary>
        private static void Show(AdDetail ad, string e = "showadsuc")
        {
            ad.e = e;
            NativeSDK.Instance.AdSDK.Tracer.traceAdLog(new BaseResponse<AdDetail> { code = "1", data = ad });
        }

        /// <summary>
        /// The window start is agoMs milliseconds before now. With submitDailyTime 3600 seconds,
        /// 3_600_001 puts it just past the end of the window.
        /// </summary>
        private static void StartDailyWindow(long agoMs) =>
            PlayerPrefs.SetString("ad_daytime_start", (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - agoMs).ToString());

        [Fact]
        public void InlandGearsFireOnceAndResetAfterTheDailyWindow()
        {
            AndroidHost.Start();
            var events = new List<Dictionary<string, object>>();
            StartDailyWindow(0);
            // sv_daily gears follow the daily total, sv gears the single one.
            NativeSDK.Instance.initAdConfig(new AdConfig { submitDailyPriceArray = new[] { 1f, 5f }, submitPriceArray = new[] { 2f }, submitDailyTime = 3600 },
                list => events.AddRange(list ?? new List<Dictionary<string, object>>()));

            // The daily total is 1.5, which passes the daily gear of 1. The single total of 1.5 is
            // still below the gear of 2.
            Show(new AdDetail { adType = "BANNER", price = 1.5f });
            Assert.Equal(1.5f, Assert.Single(events)["daily_event_val"]);
            // The totals reach 2.5. The single gear of 2 fires with 2.5, and the daily gear of 5
            // is not yet reached.
            Show(new AdDetail { adType = "BANNER", price = 1f });
            Assert.Equal(2, events.Count);
            Assert.Equal(2.5f, events[1]["event_val"]);
            // At 2.75 no new gear is passed, and gears already fired do not fire again.
            Show(new AdDetail { adType = "BANNER", price = 0.25f });
            Assert.Equal(2, events.Count);

            // The first show of a new day counts in the new day's total.
            StartDailyWindow(3_600_001);
            Show(new AdDetail { adType = "BANNER", price = 0.25f });
            Assert.Equal(2, events.Count);
            // The daily total restarts at 0.25. The single and global totals go on: 1.5 + 1 + 0.25
            // + 0.25 = 3.
            Assert.Equal((0.25f, 3f, 3f), (PlayerPrefs.GetFloat("ad_daily_price", -1), PlayerPrefs.GetFloat("ad_single_price", -1), PlayerPrefs.GetFloat("ad_global_price", -1)));
            Show(new AdDetail { adType = "BANNER", price = 1f });
            // The daily total of 1.25 passes gear 1 again in the new window, so exactly one new
            // daily event fires.
            Assert.Equal(1.25f, Assert.Single(events.GetRange(2, events.Count - 2))["daily_event_val"]);

            // A new session clears the single total and its gears; a click is submitted and adds no price.
            NativeSDK.Instance.AdSDK.Tracer.resetPrice();
            // The single total is back to 2 after the reset, so the gear of 2 fires again. The
            // daily total of 3.25 stays below 5.
            Show(new AdDetail { adType = "BANNER", price = 2f });
            Show(new AdDetail { adType = "BANNER", price = 1f }, "clickad");
            Assert.Equal(5, events.Count);
            Assert.Equal(2f, events[3]["event_val"]);
            Assert.Equal("clickad", events[4]["event"]);
            Assert.Equal(2f, PlayerPrefs.GetFloat("ad_single_price", -1));
        }

        [Fact]
        public void OverseaUsesTheSavedRemoteConfigAndItsSingleThresholdFiresAndResets()
        {
            AndroidHost.Start(DeployEnvironment.Oversea);
            // In Debug the test fields of the saved remote config take effect (cv-9, the 3600
            // window, tadv and sv), as the asserts below show.
            NativeSDK.Instance.ApiEnv = ApiEnvironment.Debug;
            PlayerPrefs.SetString("fb_remote_config", JsonObject.Serialise(new AdRemoteConfig
            {
                testCv = "cv-9", testDaytime = "3600", testTadv = new TADV { e = "tadv_hit", v = 1f },
                testSv = new List<TADV> { new TADV { e = "daily_hit", v = 2f, fb = "fb_daily" } }
            }));
            StartDailyWindow(0);
            var fetch = GameHost.Console(() =>
            {
                // An empty AdConfig still makes the host fetch the Firebase remote config. The
                // tracer then works from the config saved above.
                NativeSDK.Instance.initAdConfig(new AdConfig(), null);
                AndroidHost.RunReplies();
            });
            Assert.Contains("\"callNativeMethod\":\"fetchFirebaseRemoteConfig\"", fetch);

            Show(new AdDetail { value = 0.5f, currencyCode = "USD" });
            var first = GameHost.Console(() => Show(new AdDetail { value = 0.75f, currencyCode = "USD" }));
            Assert.Contains("cv=cv-9&", first);
            // 0.5 + 0.75 = 1.25 reaches the single threshold of 1 and is sent with the full total,
            // also to Tenjin. The total is then cleared to 0.
            Assert.Contains("e=tadv_hit&ev=1.25\\\"", first);
            Assert.Contains("\"callNativeMethod\":\"sendTenjinLog\"", first);
            // The daily total of 1.25 is still below the daily threshold of 2.
            Assert.DoesNotContain("daily_hit", first);
            Assert.Equal(0f, PlayerPrefs.GetFloat("ad_single_price", -1));

            var second = GameHost.Console(() => Show(new AdDetail { value = 1f, currencyCode = "USD" }));
            // A single show of 1 reaches the threshold again on its own. The daily total of 2.25
            // passes 2, which fires daily_hit with its fb name.
            Assert.Contains("e=tadv_hit&ev=1\\\"", second);
            Assert.Contains("e=daily_hit&", second);
            Assert.Contains("fb_daily", second);
            var third = GameHost.Console(() => Show(new AdDetail { value = 0.5f, currencyCode = "USD" }));
            // The 0.5 single total is below 1, and the daily threshold has already fired in this
            // window.
            Assert.DoesNotContain("daily_hit", third);
            Assert.DoesNotContain("tadv_hit", third);
        }
    }
}
