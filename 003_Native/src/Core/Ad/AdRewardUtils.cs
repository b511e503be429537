/*
 * Wraps rewarded video ads: preload, show and an availability check each send an AdApi request
 * through NativeBridging.connect and report results through caller-supplied delegates. Preload and
 * show use the shared pattern of holding a "showadfail" event detail in a static field and tracing
 * it only when the final reply is null or unsuccessful, while all other events are traced
 * immediately. Unlike the banner and interstitial helpers, a finished show does not start another
 * preload, so the caller decides when to preload again.
 */
using Native.Api;
using Native.Entities.Base;
using Native.Entities.Resp.Ad;

namespace Native.Core.Ad
{
    public class AdRewardUtils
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
        /// 预加载激励视频广告
        /// </summary>
        public static void preloadADRewardVideo(System.Action<bool> action)
        {
            finalPreloadAdDetail = null;
            var requestCmdStr = AdApi.preloadADRewardVideo("preload");
            NativeBridging.connect<object, AdDetail>(requestCmdStr,
                res =>
                {
                    if (res == null || !res.success())
                    {
                        NativeSDK.Instance.AdSDK.Tracer.traceAdLog(finalPreloadAdDetail);
                    }

                    // The action is invoked without a null check, so callers must pass one; it
                    // receives true only for a non-null successful reply.
                    action.Invoke(res != null && res.success());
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
        /// 展现预加载的激励视频广告
        /// </summary>
        public static void showADRewardVideo(string slot, System.Action<bool, bool> callback)
        {
            finalShowAdDetail = null;
            var requestCmdStr = AdApi.showADRewardVideo(slot);
            // The final reply is typed AdRewardResult, whose complete field becomes the callback's
            // second argument.
            NativeBridging.connect<AdRewardResult, AdDetail>(requestCmdStr,
                res =>
                {
                    if (res == null || !res.success())
                    {
                        NativeSDK.Instance.AdSDK.Tracer.traceAdLog(finalShowAdDetail);
                    }

                    // A null response or one without an AdRewardResult reports not complete.
                    callback?.Invoke(res != null && res.success(), res?.data != null && res.data.complete);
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

        /// <summary>
        /// 检查激励视频广告是否可用
        /// </summary>
        public static void checkADRewardVideoAvailable(System.Action<bool> action)
        {
            var requestCmdStr = AdApi.checkADRewardVideoAvailable();
            // No event callback is passed, so nothing is traced here; the action again must be
            // non-null and receives the reply's success.
            NativeBridging.connect<object>(requestCmdStr, res => { action.Invoke(res != null && res.success()); }, null);
        }
    }
}
