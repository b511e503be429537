/*
 * Drives banner ads over the native bridge: preload, show and hide each send an AdApi request
 * through NativeBridging.connect. Preload and show pass two callbacks. The second receives ad
 * event details and traces each one right away, except a "showadfail" event, which is held in a
 * static field. The first receives the final reply and traces the held failure only when that
 * reply is missing or unsuccessful. A finished show always reports a height and then starts a new
 * preload, so each show queues the next banner.
 */
using Native.Api;
using Native.Entities.Base;
using Native.Entities.Resp.Ad;

namespace Native.Core.Ad
{
    /// <summary>
    /// 广告横幅工具类
    /// </summary>
    public class AdBannerUtils
    {
        /// <summary>
        /// 存储预加载异常时的请求响应，当暂不上报预加载异常
        /// </summary>
        private static BaseResponse<AdDetail> finalPreloadAdDetail;

        /// <summary>
        /// 存储展现广告异常时的请求响应，当暂不上报展现广告异常
        /// </summary>
        private static BaseResponse<AdDetail> finalShowAdDetail;

        /// <summary>
        /// 预加载横幅广告
        /// </summary>
        public static void preloadADBannerView()
        {
            // Clears the failure held from an earlier preload so it cannot be traced as this
            // request's failure.
            finalPreloadAdDetail = null;
            var requestCmdStr = AdApi.preloadADBannerView("preload");
            NativeBridging.connect<object, AdDetail>(requestCmdStr,
                res =>
                {
                    if (res == null || !res.success())
                    {
                        NativeSDK.Instance.AdSDK.Tracer.traceAdLog(finalPreloadAdDetail);
                    }
                }, res =>
                {
                    // Holding the detail instead of tracing it means a failure event followed by a
                    // successful final reply is never logged.
                    if (res.data != null && AdConst.SHOW_AD_FAIL.Equals(res.data.e))
                    {
                        finalPreloadAdDetail = res;
                    }
                    else
                    {
                        NativeSDK.Instance.AdSDK.Tracer.traceAdLog(res);
                    }
                });
        }

        /// <summary>
        /// 展现预加载的横幅广告
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="callback"></param>
        public static void showADBannerView(string slot, System.Action<int> callback)
        {
            finalShowAdDetail = null;
            var requestCmdStr = AdApi.showADBannerView(slot);
            NativeBridging.connect<AdBannerResult, AdDetail>(requestCmdStr,
                res =>
                {
                    if (res == null || !res.success())
                    {
                        NativeSDK.Instance.AdSDK.Tracer.traceAdLog(finalShowAdDetail);
                    }

                    // A failure that carries no AdBannerResult reports height 0.
                    callback?.Invoke(res?.data == null ? 0 : res.data.height);

                    // Runs after the callback whatever the outcome, so a failed show still
                    // triggers a fresh preload.
                    preloadADBannerView();
                },
                res =>
                {
                    if (res.data != null && AdConst.SHOW_AD_FAIL.Equals(res.data.e))
                    {
                        finalShowAdDetail = res;
                    }
                    else
                    {
                        NativeSDK.Instance.AdSDK.Tracer.traceAdLog(res);
                    }
                });
        }

        /// <summary>
        /// 隐藏横幅广告
        /// </summary>
        public static void hideADBannerView()
        {
            var requestCmdStr = AdApi.hideADBannerView();
            NativeBridging.connect<object>(requestCmdStr, null, null);
        }
    }
}
