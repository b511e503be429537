/*
 * Base class for ad-revenue tracers. It formats each ad event into a space-separated log line sent
 * through AliLog. It also keeps three running price totals in PlayerPrefs: all-time, session and
 * daily. Subclasses supply the configuration setup, the extra text for successful shows, and
 * resets of their own session and daily state. init must run before traceAdLog so the listener and
 * subclass configuration are in place. checkOverDaytime rolls the daily total over once a
 * configured span has passed since the stored start time.
 */
using System;
using System.Text;
using Native.Core.Ad;
using Native.Entities.Base;
using Native.Entities.Common;
using Native.Entities.Resp.Ad;
using UnityEngine;


namespace Native.Core.Trace
{
    public abstract class AnalyticTracer : IAnalyticTrace
    {
        /// <summary>
        /// Listener stored by init, for subclasses to report events through.
        /// </summary>
        protected SubmitEventListener submitEventListener;

        /// <summary>
        /// PlayerPrefs keys. The totals are stored as floats, and the day start as a string of Unix
        /// milliseconds.
        /// </summary>
        private static readonly string AD_GLOBAL_PRICE = "ad_global_price";
        private static readonly string AD_SINGLE_PRICE = "ad_single_price";
        private static readonly string AD_DAILY_PRICE = "ad_daily_price";
        private static readonly string AD_DAYTIME_START = "ad_daytime_start";

        protected abstract void initial(AdConfig adConfig);

        /// <summary>
        /// Receives the line built so far and returns the builder to continue with. traceAdLog
        /// carries on with the returned instance.
        /// </summary>
        protected abstract StringBuilder trace(AdDetail adDetail, StringBuilder logBuilder);

        protected abstract void resetDailyAnalytics();
        protected abstract void resetSingleAnalytics();

        /// <summary>
        /// Special events of a click; a successful show reaches them through trace.
        /// </summary>
        protected virtual void submitSpecialEvents(AdDetail adDetail)
        {
        }


        public void init(AdConfig adConfig, SubmitEventListener submitEventListener)
        {
            this.submitEventListener = submitEventListener;
            // The listener is stored first so that initial can already use it.
            initial(adConfig);
        }

        /// <summary>
        /// Null responses or null data are dropped silently. The price trace runs only for
        /// successful show events; clicks go to submitSpecialEvents.
        /// </summary>
        public void traceAdLog(BaseResponse<AdDetail> baseAdDetail)
        {
            if (baseAdDetail == null)
            {
                return;
            }

            AdDetail adDetail = baseAdDetail.data;
            if (adDetail == null)
            {
                return;
            }

            StringBuilder stringBuilder = new StringBuilder();
            // Example: tag "A", vendor "v", type "REWARD_VIDEO", posId "p1", an event that is
            // neither show nor click, an empty platformId, slot "s" and no msg give "adg-A pid-v
            // adtype-rv adid-p1 slotid-s ".
            stringBuilder.Append("adg-" + adDetail.adTag + " ")
                .Append("pid-" + adDetail.adVendor + " ")
                .Append("adtype-" + convertAdType(adDetail.adType) + " ")
                .Append("adid-" + adDetail.posId + " ");
            if (string.Equals(AdConst.SHOW_AD_SUC, adDetail.e))
            {
                // The subclass's returned builder replaces the local one, so its text comes before
                // posid and slotid.
                stringBuilder = trace(adDetail, stringBuilder);
            }
            else if (string.Equals(AdConst.CLICK_AD, adDetail.e))
            {
                submitSpecialEvents(adDetail);
            }

            if (!string.IsNullOrEmpty(adDetail.platformId))
            {
                stringBuilder.Append("posid-" + adDetail.platformId + " ");
            }

            stringBuilder.Append("slotid-" + adDetail.slot + " ");
            // Error text is added only when msg is non-empty. A code without a message is not
            // logged.
            if (!string.IsNullOrEmpty(baseAdDetail.msg))
            {
                stringBuilder.Append("error-" + baseAdDetail.code + " ")
                    .Append("msg-" + baseAdDetail.msg);
            }

            NativeSDK.Instance.AliLog.SendLog(adDetail.e, stringBuilder.ToString());
        }

        /// <summary>
        /// Resets only the session total and its gears; the daily and all-time totals are kept.
        /// </summary>
        public void resetPrice()
        {
            resetSinglePrice();
            resetSingleAnalytics();
        }

        /// <summary>
        /// Adds one price to all three totals. Example: totals of 1.5, 0.5 and 1.0 with a price of
        /// 0.2 become 1.7, 0.7 and 1.2. Missing keys read as 0, so the first price starts each
        /// total.
        /// </summary>
        protected void calculateAllPrice(float price)
        {
            float last_global_price = getGlobalPrice();
            float last_single_price = getSingleTotalPrice();
            float last_daily_price = getDailyTotalPrice();
            PlayerPrefs.SetFloat(AD_GLOBAL_PRICE, last_global_price + price);
            PlayerPrefs.SetFloat(AD_SINGLE_PRICE, last_single_price + price);
            PlayerPrefs.SetFloat(AD_DAILY_PRICE, last_daily_price + price);
            PlayerPrefs.Save();
        }

        protected float getGlobalPrice()
        {
            return PlayerPrefs.GetFloat(AD_GLOBAL_PRICE, 0f);
        }

        protected float getSingleTotalPrice()
        {
            return PlayerPrefs.GetFloat(AD_SINGLE_PRICE, 0f);
        }

        protected float getDailyTotalPrice()
        {
            return PlayerPrefs.GetFloat(AD_DAILY_PRICE, 0f);
        }

        protected void resetSinglePrice()
        {
            PlayerPrefs.SetFloat(AD_SINGLE_PRICE, 0f);
            PlayerPrefs.Save();
        }

        private void resetDailyPrice()
        {
            PlayerPrefs.SetFloat(AD_DAILY_PRICE, 0);
            PlayerPrefs.Save();
        }


        protected void checkOverDaytime(long daytime)
        {
            // A missing or unparsable value leaves last_daytime at 0. The first check therefore
            // resets whenever daytime is below the current Unix time in milliseconds.
            long.TryParse(PlayerPrefs.GetString(AD_DAYTIME_START, null), out long last_daytime);
            long current_daytime = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds();
            // daytime is in milliseconds and the comparison is strict. Example: with daytime
            // 86400000 and a stored start of 1000, the reset happens once now passes 86401000, not
            // at exactly that value.
            if (current_daytime - last_daytime > daytime)
            {
                // The new start is the current time, not the last start plus daytime. Each window
                // therefore begins at the first check after the previous one expired.
                PlayerPrefs.SetString(AD_DAYTIME_START, current_daytime.ToString());
                PlayerPrefs.Save();
                // The daily price and the subclass's daily state are cleared together, while the
                // all-time and session totals stay untouched.
                resetDailyPrice();
                resetDailyAnalytics();
                Debug.Log(string.Format("每日广告价格估算 => 超出时间范围，重置每日历史估算记录。每日时间范围：{0}秒，上次起始时间：{1}",
                    daytime / 1000, getDateTime(last_daytime)));
            }
        }

        /// <summary>
        /// Matching is case-sensitive and checked in order. DIALOG or OFFERWALL wins first, so
        /// "REWARD_DIALOG" maps to "dialog", not "rv". Null, empty or unmatched types give
        /// "default".
        /// </summary>
        protected string convertAdType(string adType)
        {
            if (string.IsNullOrEmpty(adType))
            {
                return "default";
            }

            if (adType.Contains("DIALOG") || adType.Contains("OFFERWALL"))
            {
                return "dialog";
            }

            if (adType.Contains("BANNER"))
            {
                return "banner";
            }

            if (adType.Contains("REWARD"))
            {
                return "rv";
            }

            if (adType.Contains("INSERT"))
            {
                return "pop";
            }

            if (adType.Contains("SPLASH"))
            {
                return "splash";
            }

            return "default";
        }

        /// <summary>
        /// Adds the timestamp in milliseconds to the epoch converted to local time. A zero
        /// timestamp, as after a first-run reset, prints the epoch itself.
        /// </summary>
        private string getDateTime(long timestamp)
        {
            DateTime minTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            return minTime.AddMilliseconds((double)timestamp).ToString("yyyy/MM/dd HH:mm:ss");
        }
    }
}
