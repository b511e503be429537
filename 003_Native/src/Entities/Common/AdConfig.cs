/*
 * Plain data classes for ad configuration, mapped from JSON keys through JsonAlias. Fields without
 * an alias use their own names.
 */
using System.Collections.Generic;
using fastJSON;
using JetBrains.Annotations;


namespace Native.Entities.Common
{
    public class AdConfig
    {
        [JsonAlias("ad_close")] public int adClose; // 广告关闭时间

        [JsonAlias("hide_feature")] public int hideFeature; // 是否隐藏优化包功能

        [JsonAlias("rv_cache_init")] public int videoInitCache; // 是否初始化激励视频缓存

        [JsonAlias("rv_cache")] public int rvCache; // 激励视频缓存数量

        [JsonAlias("dialog_cache")] public int dialogCache;

        [JsonAlias("rv_timeout")] public int rvTimeout; // 激励视频播放超时时间

        [JsonAlias("splashDialog")] public int splashDialog;

        [JsonAlias("dialog_slide_time")] public int dialogSlideTime;

        /// <summary>
        /// Initialised values, such as 0 here, "" for adTag and "0" for style, remain whenever
        /// deserialisation doesn't set the field.
        /// </summary>
        [JsonAlias("splash_show")] public int splashShow = 0;
        [JsonAlias("gdt_dialog_close")] public int showGdtDialogCloseBtn;
        /// <summary>
        /// Both price arrays stay null when the JSON leaves them out, and nothing here fixes their
        /// length.
        /// </summary>
        [JsonAlias("sv")] public float[] submitPriceArray;
        [JsonAlias("sv_daily")] public float[] submitDailyPriceArray;
        [JsonAlias("sv_t")] public long submitDailyTime;
        [JsonAlias("adg")] public string adTag = "";

        /// <summary>
        /// Each ad kind has its own id list. bannerIds is read from the key "native" and
        /// insertScreenIds from "pop".
        /// </summary>
        [JsonAlias("native")] public List<ADIdModel> bannerIds;

        [JsonAlias("dialog")] public List<ADIdModel> dialogIds;

        [JsonAlias("rv")] public List<ADIdModel> videoIds;

        [JsonAlias("offerwall")] public List<ADIdModel> offerWallsIds;

        [JsonAlias("pop")] public List<ADIdModel> insertScreenIds;

        [JsonAlias("popDialog")] public List<ADIdModel> insertPopIds;

        [JsonAlias("splash")] public List<ADIdModel> splashIds;
    }

    public class ADIdModel
    {
        [JsonAlias("adType")] public string adType;
        [JsonAlias("adId")] public string adId;
        [JsonAlias("jump")] public int jump = 0;
        [JsonAlias("v")] public float v;
        [JsonAlias("style")] public string style = "0";
    }

    public class AdRemoteConfig
    {
        /// <summary>
        /// Every setting has a test_ twin under a separate key, so one payload can carry both sets.
        /// daytime arrives as a string here.
        /// </summary>
        public string cv;
        [JsonAlias("test_cv")] public string testCv;
        public string daytime;
        [JsonAlias("test_daytime")] public string testDaytime;
        public TADV tadv;
        [JsonAlias("test_tadv")] public TADV testTadv;
        public List<TADV> sv;
        [JsonAlias("test_sv")] public List<TADV> testSv;
    }

    public class TADV
    {
        public string e;
        public float v;
        /// <summary>
        /// fb may be null.
        /// </summary>
        [CanBeNull] public string fb;
    }
}
