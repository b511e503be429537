/*
 * Estimates accumulated ad revenue for the domestic tracer and emits analytics events when totals
 * cross configured price gears. initial reads the day length and two threshold arrays from
 * AdConfig, merging them with gear lists persisted in PlayerPrefs so already-reported gears
 * survive restarts. Each trace call first calls checkOverDaytime with the day length in
 * milliseconds, adds the ad's price to the totals, then checks daily and single gears and passes
 * any newly crossed ones to submitEventListener. Reported gears are flagged isSubmit and saved;
 * the reset overrides clear those flags for one gear type and save again.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Native.Core.Ad;
using Native.Entities.Common;
using UltimateJson;
using UnityEngine;

namespace Native.Core.Trace
{
    /// <summary>
    /// 国内广告价格本函数
    /// </summary>
    public class InlandAdTracer : AnalyticTracer
    {
        /// <summary>
        /// SP 每日档位 Key
        /// </summary>
        private static readonly string LOCAL_DAILY_GEAR = "inland_local_daily_gear";

        /// <summary>
        /// SP 单次档位缓存 Key
        /// </summary>
        private static readonly string LOCAL_SINGLE_GEAR = "inland_local_single_gear";

        /// <summary>
        /// 每日上报档位
        /// </summary>
        private List<InlandAdGear> dailyGears;

        /// <summary>
        /// 单次上报档位
        /// </summary>
        private List<InlandAdGear> singleGears;

        /// <summary>
        /// 每日时间间隔，单位秒
        /// </summary>
        private long daytime;

        /// <summary>
        /// submitDailyTime is taken as seconds here; getDaytime converts it to milliseconds when
        /// trace runs.
        /// </summary>
        protected override void initial(AdConfig adConfig)
        {
            // 获取云端 每日时间间隔
            daytime = adConfig.submitDailyTime;

            // 每日上报档位
            dailyGears = convertToGear(GearType.Daily, adConfig.submitDailyPriceArray);
            // 单次上报档位
            singleGears = convertToGear(GearType.Single, adConfig.submitPriceArray);
        }

        /// <summary>
        /// Order matters: the day rollover check runs first, so a new day's total starts with this
        /// price; then totals are updated and gears are checked against the new totals.
        /// </summary>
        protected override System.Text.StringBuilder trace(Entities.Resp.Ad.AdDetail adDetail,
            System.Text.StringBuilder logBuilder)
        {
            // 如果跨天，则重置
            checkOverDaytime(getDaytime());

            // 根据最新的新增价格估算总体价格
            calculateAllPrice(adDetail.price);

            // The log line uses the totals after calculateAllPrice, so it already includes this
            // ad's price.
            logBuilder.Append($"adv-{adDetail.price} ").Append($"val-{getSingleTotalPrice()} ")
                .Append($"dval-{getDailyTotalPrice()} ")
                .Append($"tval-{getGlobalPrice()}");

            // 每日：通过编辑器配置的广告价格档位，过滤是否达到档位
            var dailyEvents = filterSatisfyEvent(adDetail.price, GearType.Daily);
            // 单次：通过编辑器配置的广告价格档位，过滤是否达到档位
            var singleEvents = filterSatisfyEvent(adDetail.price, GearType.Single);

            // Either list may be null when that gear type has no gears, and the listener is
            // invoked with it anyway; single events are passed before daily ones.
            submitEventListener?.Invoke(singleEvents);
            submitEventListener?.Invoke(dailyEvents);

            submitSpecialEvents(adDetail);
            return logBuilder;
        }

        /// <summary>
        /// 特殊事件上报： adType == rewardvideo && e == showadsuc | clickad
        /// </summary>
        protected override void submitSpecialEvents(Entities.Resp.Ad.AdDetail adDetail)
        {
            // A click of any ad type qualifies, while a show success qualifies only when the
            // converted type is "rv"; each qualifying detail produces one event dictionary.
            var adType = convertAdType(adDetail.adType);
            if (string.Equals(adDetail.e, AdConst.CLICK_AD) ||
                (string.Equals(adDetail.e, AdConst.SHOW_AD_SUC) && string.Equals(adType, "rv")))
            {
                var events = new List<Dictionary<string, object>>();
                var dict = new Dictionary<string, object>();
                dict.Add("event", adDetail.e);
                dict.Add("adtype", adType);
                dict.Add("adname", adDetail.adVendor);
                dict.Add("adid", adDetail.posId);
                dict.Add("slot", adDetail.slot);
                events.Add(dict);

                submitEventListener?.Invoke(events);
            }
        }

        [CanBeNull]
        private List<Dictionary<string, object>> filterSatisfyEvent(float price, GearType gearType)
        {
            var isDaily = gearType == GearType.Daily;
            var gears = isDaily ? dailyGears : singleGears;
            // No configured or stored gears yields null rather than an empty list; once gears
            // exist, an empty list means nothing was crossed.
            if (gears == null || gears.Count == 0)
            {
                return null;
            }

            var allPrice = isDaily ? getDailyTotalPrice() : getSingleTotalPrice();
            var events = new List<Dictionary<string, object>>();
            var submitGears = new List<float>();
            for (var i = 0; i < gears.Count; i++)
            {
                // Example: daily gears 0.5, 1.0 and 2.0 with a daily total of 1.2 emit two events
                // and flag the first two; a later total of 2.5 emits only the 2.0 event. Every
                // event carries both totals, whichever gear type is being checked.
                if (!gears[i].isSubmit && allPrice >= gears[i].threshold)
                {
                    var eventDic = new Dictionary<string, object>();
                    eventDic.Add("event", "ad_value");
                    eventDic.Add("event_val", getSingleTotalPrice());
                    eventDic.Add("daily_event_val", getDailyTotalPrice());
                    events.Add(eventDic);
                    gears[i].isSubmit = true;
                    submitGears.Add(gears[i].threshold);
                }
            }

            if (events.Count > 0)
            {
                // Saved only when a flag changed, so the persisted list matches the in-memory
                // isSubmit state.
                saveLocalGears(gearType, gears);
            }

            var sb = new System.Text.StringBuilder();
            sb.Append($"本次新增价格：{price} ")
                .Append(isDaily ? $"每日累计总价：{allPrice} " : $"单次累计总价：{allPrice} ")
                .Append($"总价格：{getGlobalPrice()} ")
                .Append($"是否上报：{events.Count > 0} ")
                .Append("上报档位：" + JsonObject.Serialise(submitGears) + " ")
                .Append("上报事件：" + JsonObject.Serialise(events));

            Debug.Log(isDaily ? $"每日广告价格估算 => {sb}" : $"单次广告价格估算 => {sb}");
            return events;
        }

        protected override void resetDailyAnalytics()
        {
            resetAnalytics(GearType.Daily);
        }

        protected override void resetSingleAnalytics()
        {
            resetAnalytics(GearType.Single);
            Debug.Log("单次广告价格估算 => 重置单次历史估算记录");
        }

        private void resetAnalytics(GearType gearType)
        {
            var localGears = gearType == GearType.Daily ? dailyGears : singleGears;
            if (localGears == null || localGears.Count == 0)
            {
                return;
            }

            for (var i = 0; i < localGears.Count; i++)
            {
                // Thresholds are kept and only the reported flags are cleared, so every gear can
                // fire again.
                localGears[i].isSubmit = false;
            }

            saveLocalGears(gearType, localGears);
        }

        private List<InlandAdGear> convertToGear(GearType gearType, float[] thresholds)
        {
            var localDailyGears = getLocalGears(gearType);
            if (thresholds == null || thresholds.Length == 0)
            {
                // Without config thresholds the persisted list is used as it is, which may be
                // null.
                return localDailyGears;
            }

            // Rebuilt only when the stored count differs; with the same count the stored
            // thresholds win, e.g. stored 1, 2, 3 and config 1, 5, 10 keep 1, 2, 3 and their
            // flags.
            if (localDailyGears == null || localDailyGears.Count == 0 || localDailyGears.Count != thresholds.Length)
            {
                localDailyGears = new List<InlandAdGear>();
                foreach (var gear in thresholds)
                {
                    var inlandAdGear = new InlandAdGear(gear, false);
                    localDailyGears.Add(inlandAdGear);
                }

                saveLocalGears(gearType, localDailyGears);
            }

            return localDailyGears;
        }

        private void saveLocalGears(GearType gearType, List<InlandAdGear> localDailyGears)
        {
            PlayerPrefs.SetString(getGearKey(gearType), JsonObject.Serialise(localDailyGears));
            PlayerPrefs.Save();
        }

        [CanBeNull]
        private List<InlandAdGear> getLocalGears(GearType gearType)
        {
            // A missing key returns the null default, and an empty string is treated the same way,
            // giving null.
            var gearJson = PlayerPrefs.GetString(getGearKey(gearType), null);
            if (string.IsNullOrEmpty(gearJson))
            {
                return null;
            }

            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<InlandAdGear>>(gearJson);
        }

        private string getGearKey(GearType gearType)
        {
            return gearType == GearType.Daily ? LOCAL_DAILY_GEAR : LOCAL_SINGLE_GEAR;
        }

        private long getDaytime()
        {
            // Example: a submitDailyTime of 3600 gives 3,600,000.
            return 1000 * daytime;
        }
    }
}
