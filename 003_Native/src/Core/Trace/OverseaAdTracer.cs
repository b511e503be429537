/*
 * Estimates ad revenue for the overseas tracer from a remote config fetched over the native
 * bridge, reporting daily gear crossings and a single-total threshold to several analytics
 * backends. initial requests Firebase remote config keys, switching to test_ keys outside Release.
 * It caches a successful config in PlayerPrefs and falls back to the cached copy otherwise, while
 * the daily gears are rebuilt or restored from their own PlayerPrefs entry. Until a config is
 * available, trace does nothing, so prices seen before then are not counted. With a config, each
 * trace adds the ad's value to the totals, checks the daily gears, then checks the single
 * threshold and calls resetSinglePrice after it fires.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Native.Core.Ad;
using Native.Entities.Base;
using Native.Entities.Common;
using Native.Entities.Resp.Ad;
using Native.Platform;
using UltimateJson;
using UnityEngine;

namespace Native.Core.Trace
{
    /// <summary>
    /// One daily threshold, with the SDK event name to send and an optional extra FB event;
    /// isSubmit records whether this threshold has fired and is persisted with the list.
    /// </summary>
    public class OverseaAdDailyGear
    {
        /// <summary>
        /// 每日上报阈值 单位-美元
        /// </summary>
        public float threshold;

        /// <summary>
        /// 该阈值上报的 SDK 事件 event
        /// </summary>
        public string e;

        /// <summary>
        /// 该阈值上报的 FB 额外事件 fb
        /// </summary>
        [CanBeNull] public string fbEvent;

        public bool isSubmit;


        public OverseaAdDailyGear(float threshold, string e, string fbEvent, bool isSubmit)
        {
            this.threshold = threshold;
            this.fbEvent = fbEvent;
            this.e = e;
            this.isSubmit = isSubmit;
        }
    }


    /// <summary>
    /// 海外广告价格本函数
    /// </summary>
    public class OverseaAdTracer : AnalyticTracer
    {
        /// <summary>
        /// SP key
        /// </summary>
        private static readonly string REMOTE_CONFIG = "fb_remote_config";

        /// <summary>
        /// SP 档位缓存 Key
        /// </summary>
        private static readonly string LOCAL_DAILY_GEAR = "oversea_local_daily_gear";

        /// <summary>
        /// 云端广告配置
        /// </summary>
        private AdRemoteConfig remoteConfig;

        /// <summary>
        /// 每日上报档位
        /// </summary>
        private List<OverseaAdDailyGear> dailyGears;

        /// <summary>
        /// The adConfig argument is not read; the day length and gears come only from the remote
        /// config.
        /// </summary>
        protected override void initial(AdConfig adConfig)
        {
            var keys = NativeSDK.Instance.ApiEnv == ApiEnvironment.Release
                ? new[] {"cv", "daytime", "sv", "tadv"}
                : new[] {"test_cv", "test_daytime", "test_sv", "test_tadv"};
            var requestCmdStr = Api.AnalyticsApi.fetchFirebaseRemoteConfig(keys);
            // The raw string callback deserialises the reply itself; the typed callback is null.
            NativeBridging.connect<AdRemoteConfig>(requestCmdStr, null, (string res) =>
            {
                var response = JsonObject.Deserialise<BaseResponse<AdRemoteConfig>>(res);
                if (response.success())
                {
                    remoteConfig = response.data;
                    dailyGears = convertToGear(remoteConfig);
                    PlayerPrefs.SetString(REMOTE_CONFIG, JsonObject.Serialise(remoteConfig));
                    PlayerPrefs.Save();
                }
                else
                {
                    // Failure path: the last config saved by a successful fetch is reused, or null
                    // if none was ever saved, in which case gears come from storage alone.
                    var configJson = PlayerPrefs.GetString(REMOTE_CONFIG, null);
                    remoteConfig = string.IsNullOrEmpty(configJson)
                        ? null
                        : JsonObject.Deserialise<AdRemoteConfig>(configJson);
                    dailyGears = convertToGear(remoteConfig);
                }

                if (remoteConfig != null)
                {
                    // The cv value, or testCv outside Release, is pushed to AliLog whenever any
                    // config, fresh or cached, is available.
                    NativeSDK.Instance.AliLog.addOrUpdateCV(
                        NativeSDK.Instance.ApiEnv == ApiEnvironment.Release
                            ? remoteConfig.cv
                            : remoteConfig.testCv, true);
                }
            });
        }
        
        protected override System.Text.StringBuilder trace(AdDetail adDetail, System.Text.StringBuilder logBuilder)
        {
            // Returning the builder untouched also skips calculateAllPrice, so totals are not
            // accumulated before the config arrives.
            if (remoteConfig == null)
            {
                return logBuilder;
            }

            // Uses adDetail.value, with currencyCode and precisionType logged alongside it.
            var price = adDetail.value;

            // 如果跨天，则重置
            checkOverDaytime(getDaytime());

            // 根据最新的新增价格估算总体价格
            calculateAllPrice(price);

            // Daily gears are checked before the single threshold because the single check can
            // call resetSinglePrice; the daily log therefore still shows the single total from
            // before that call.
            logBuilder.Append($"adv-{price} ")
                .Append($"advt-{adDetail.currencyCode} ")
                .Append($"advp-{adDetail.precisionType} ")
                .Append($"val-{getSingleTotalPrice()} ")
                .Append($"dval-{getDailyTotalPrice()} ")
                .Append($"tval-{getGlobalPrice()}");

            // 每日：通过云端配置的广告价格档位，过滤是否达到档位
            filterSatisfyDailyEvent(price);
            // 单次：通过云端配置的广告价格档位，过滤是否达到档位
            filterSatisfySingleEvent(price, adDetail.currencyCode);

            return logBuilder;
        }


        private void filterSatisfySingleEvent(float price, string currency)
        {
            TADV gear;
            if (NativeSDK.Instance.ApiEnv == ApiEnvironment.Release)
            {
                gear = remoteConfig.tadv;
            }
            else
            {
                gear = remoteConfig.testTadv;
            }

            if (gear == null)
            {
                return;
            }

            var singlePrice = getSingleTotalPrice();
            // Example: with gear v 0.1 and values 0.04, 0.04 and 0.04, the third call sees a
            // single total near 0.12, which sends gear.e to AliLog, FB and TenJin with that total.
            var isGtGear = singlePrice >= gear.v;
            if (isGtGear)
            {
                NativeSDK.Instance.AliLog.SendLog(gear.e, singlePrice.ToString());

                var pData = new Dictionary<string, object>
                {
                    {"value", singlePrice},
                    {"currency", currency}
                };
                // FB receives the total and currency as parameters, while TenJin receives the same
                // values as one formatted string.
                NativeSDK.Instance.AnalyticsSDK.sendFBCommonLog(gear.e, pData);
                NativeSDK.Instance.AnalyticsSDK.sendTenJinLog(gear.e,
                    $"value-{singlePrice} currency-{currency}");
            }

            var singleSB = new System.Text.StringBuilder();
            singleSB.Append($"本次新增价格：{price} ")
                .Append($"单次累计总价：{singlePrice} ")
                .Append($"总价格：{getGlobalPrice()} ")
                .Append($"是否上报：{isGtGear} ")
                .Append(isGtGear ? $"上报档位：[{gear.v}] " : "上报档位：[] ")
                .Append(isGtGear ? $"上报事件：[{gear.e}] " : "上报事件：[] ");

            Debug.Log($"单次广告价格估算 => {singleSB}");

            if (isGtGear)
            {
                // Runs only after the debug log, so the logged single total is the value that
                // fired.
                resetSinglePrice();
                Debug.Log("单次广告价格估算 => 重置单次历史估算记录");
            }
        }

        private void filterSatisfyDailyEvent(float price)
        {
            if (dailyGears == null || dailyGears.Count == 0)
            {
                return;
            }

            var dailyPrice = getDailyTotalPrice();
            var submitGears = new List<float>();
            var submitEvents = new List<string>();
            var uploadFBMsg = "";
            // Unlike the single threshold, each daily gear fires at most once until
            // resetDailyAnalytics clears the flags.
            for (var i = 0; i < dailyGears.Count; i++)
            {
                // 如果当前总和 >= 云端配置档位，且没上报过 SDK event，则上报
                if (!dailyGears[i].isSubmit && dailyPrice >= dailyGears[i].threshold)
                {
                    var sb = new System.Text.StringBuilder();
                    sb.Append($"adv-{dailyPrice} ")
                        .Append($"val-{getSingleTotalPrice()} ")
                        .Append($"dval-{getDailyTotalPrice()} ")
                        .Append($"tval-{getGlobalPrice()}");
                    // 上报 SDK event
                    NativeSDK.Instance.AliLog.SendLog(dailyGears[i].e, sb.ToString());

                    // 如果字段不为空，则上报 FB 额外事件
                    if (!string.IsNullOrEmpty(dailyGears[i].fbEvent))
                    {
                        NativeSDK.Instance.AnalyticsSDK.sendFBCommonLog(dailyGears[i].fbEvent, null);
                        // Overwritten for each gear, so when several gears fire in one call, only
                        // the last FB event name reaches the debug log.
                        uploadFBMsg = "上报本档位 fb 额外事件：" + dailyGears[i].fbEvent;
                    }

                    // 更新当前 档位已经上报过，需要重新缓存到本地
                    dailyGears[i].isSubmit = true;
                    submitGears.Add(dailyGears[i].threshold);
                    submitEvents.Add(dailyGears[i].e);
                }
            }

            if (submitGears.Count > 0)
            {
                // Saved only when a gear fired, keeping PlayerPrefs in step with the isSubmit
                // flags.
                saveLocalDailyGears(dailyGears);
            }

            var sb1 = new System.Text.StringBuilder();
            sb1.Append($"本次新增价格：{price} ")
                .Append($"每日累计总价：{dailyPrice} ")
                .Append($"总价格：{getGlobalPrice()} ")
                .Append($"是否上报：{submitGears.Count > 0} ")
                .Append("上报档位：" + JsonObject.Serialise(submitGears) + " ")
                .Append("上报事件：" + JsonObject.Serialise(submitEvents) + " ")
                .Append(uploadFBMsg);

            Debug.Log($"每日广告价格估算 => {sb1}");
        }

        protected override void resetDailyAnalytics()
        {
            if (dailyGears == null || dailyGears.Count == 0)
            {
                return;
            }

            for (var i = 0; i < dailyGears.Count; i++)
            {
                dailyGears[i].isSubmit = false;
            }

            saveLocalDailyGears(dailyGears);
        }

        /// <summary>
        /// Empty because the single threshold has no per-gear flags; its repeat firing is handled
        /// by resetSinglePrice after each report.
        /// </summary>
        protected override void resetSingleAnalytics()
        {
        }

        [CanBeNull]
        private List<OverseaAdDailyGear> convertToGear(AdRemoteConfig remoteConfig)
        {
            // Stored gears are read first so their isSubmit flags survive a fresh config with the
            // same number of gears.
            var localDailyGears = getLocalDailyGears();
            if (remoteConfig == null)
            {
                return localDailyGears;
            }

            List<TADV> list;
            if (NativeSDK.Instance.ApiEnv == ApiEnvironment.Release)
            {
                list = remoteConfig.sv;
            }
            else
            {
                list = remoteConfig.testSv;
            }

            if (list == null || list.Count == 0)
            {
                return localDailyGears;
            }

            // With an unchanged count, the stored thresholds and events are kept even if the
            // remote values changed; a different count rebuilds every gear with isSubmit false.
            if (localDailyGears == null || localDailyGears.Count == 0 ||
                localDailyGears.Count != list.Count)
            {
                localDailyGears = new List<OverseaAdDailyGear>();
                foreach (var gear in list)
                {
                    var adGear = new OverseaAdDailyGear(gear.v, gear.e, gear.fb, false);
                    localDailyGears.Add(adGear);
                }

                saveLocalDailyGears(localDailyGears);
            }

            return localDailyGears;
        }

        private void saveLocalDailyGears(List<OverseaAdDailyGear> localDailyGears)
        {
            PlayerPrefs.SetString(LOCAL_DAILY_GEAR, JsonObject.Serialise(localDailyGears));
            PlayerPrefs.Save();
        }

        [CanBeNull]
        private List<OverseaAdDailyGear> getLocalDailyGears()
        {
            var gearJson = PlayerPrefs.GetString(LOCAL_DAILY_GEAR, null);
            if (string.IsNullOrEmpty(gearJson))
            {
                return null;
            }

            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<OverseaAdDailyGear>>(gearJson);
        }


        private long getDaytime()
        {
            if (remoteConfig == null)
            {
                // Zero is returned while no config is loaded; trace never reaches this in that
                // state, since it returns early.
                return 0;
            }

            // 毫秒 = 1000 * 秒
            var daytime = NativeSDK.Instance.ApiEnv == ApiEnvironment.Release
                ? (long) Convert.ChangeType(remoteConfig.daytime, typeof(long))
                : (long) Convert.ChangeType(remoteConfig.testDaytime, typeof(long));
            // Convert.ChangeType turns the configured daytime into a long and throws if it cannot;
            // e.g. 3600 becomes 3,600,000 milliseconds.
            return 1000 * daytime;
        }
    }
}
