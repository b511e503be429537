/*
 * Manages interstitial video ads with a static isPreloaded flag that gates showing. Preload clears
 * the flag, sends the request, and sets the flag only when the final reply succeeds. Show refuses
 * to run while the flag is false, starting a preload instead and reporting false. As in the other
 * ad helpers, a "showadfail" event is held and traced only if the final reply fails, while other
 * events are traced at once. Every completed show starts a new preload, which clears the flag
 * until that preload succeeds.
 */
using Native.Api;
using Native.Entities.Base;
using Native.Entities.Resp.Ad;

namespace Native.Core.Ad
{
    public class AdInterstitialUtils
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
        /// 标志当前插屏视频广告是否预加载过了
        /// </summary>
        private static bool isPreloaded;

        /// <summary>
        /// 预加载插屏视频广告
        /// </summary>
        public static void preloadADInterstitialVideo()
        {
            finalPreloadAdDetail = null;
            // Cleared before sending, so the flag stays false until this preload's final reply
            // reports success.
            isPreloaded = false;
            var requestCmdStr = AdApi.preloadADInterstitialVideo("preload");
            NativeBridging.connect<object, AdDetail>(requestCmdStr,
                res =>
                {
                    if (res == null || !res.success())
                    {
                        isPreloaded = false;
                        NativeSDK.Instance.AdSDK.Tracer.traceAdLog(finalPreloadAdDetail);
                        return;
                    }

                    isPreloaded = true;
                }, res =>
                {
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
        /// 展示已预加载过的插屏视频广告
        /// </summary>
        public static void showADInterstitialVideo(string slot, System.Action<bool> callback)
        {
            // Example: a show call right after start-up, before any preload has succeeded, sends
            // no show request, triggers a preload and hands false to the callback.
            if (!isPreloaded)
            {
                preloadADInterstitialVideo();
                callback?.Invoke(false);
                return;
            }

            finalShowAdDetail = null;
            var requestCmdStr = AdApi.showADInterstitialVideo(slot);
            NativeBridging.connect<object, AdDetail>(requestCmdStr,
                res =>
                {
                    if (res == null || !res.success())
                    {
                        NativeSDK.Instance.AdSDK.Tracer.traceAdLog(finalShowAdDetail);
                    }

                    callback?.Invoke(res != null && res.success());

                    // Preloading here clears isPreloaded, so a second show before this preload
                    // succeeds returns false without showing.
                    preloadADInterstitialVideo();
                }, res =>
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
