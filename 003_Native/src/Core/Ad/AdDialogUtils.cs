/*
 * Handles dialog-style banner ads the same way the banner helper does. Preload and show send AdApi
 * requests through NativeBridging.connect. The event callback holds a "showadfail" detail in a
 * static field and traces every other event immediately, while the final-reply callback traces the
 * held failure only when the reply is null or unsuccessful. Each completed show reports a height
 * to the caller and then preloads the next dialog ad.
 */
using Native.Api;
using Native.Entities.Base;
using Native.Entities.Resp.Ad;

namespace Native.Core.Ad
{
    public class AdDialogUtils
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
        /// 预加载弹窗横幅
        /// </summary>
        public static void preloadADDialogView()
        {
            // Reset first so a failure stored by a previous preload is not reported for this one.
            finalPreloadAdDetail = null;
            var requestCmdStr = AdApi.preloadADDialogView("preload");
            NativeBridging.connect<object, AdDetail>(requestCmdStr,
                res =>
                {
                    if (res == null || !res.success())
                    {
                        NativeSDK.Instance.AdSDK.Tracer.traceAdLog(finalPreloadAdDetail);
                    }
                }, res =>
                {
                    // Data must be non-null before e is read; an event without data is traced
                    // directly.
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
        /// 展现预加载的弹窗横幅广告
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="callback"></param>
        public static void showADDialogView(string slot, System.Action<int> callback)
        {
            // Same reset for the show path, which keeps its held failure separate from the preload
            // path.
            finalShowAdDetail = null;
            var requestCmdStr = AdApi.showADDialogView(slot);
            NativeBridging.connect<AdBannerResult, AdDetail>(requestCmdStr,
                res =>
                {
                    if (res == null || !res.success())
                    {
                        NativeSDK.Instance.AdSDK.Tracer.traceAdLog(finalShowAdDetail);
                    }

                    // Reports the height (0 when a failure carries no data), then preloads the
                    // next dialog ad.
                    callback?.Invoke(res?.data == null ? 0 : res.data.height);

                    preloadADDialogView();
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
    }
}
