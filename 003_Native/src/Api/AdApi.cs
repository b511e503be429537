/*
 * Builds the BridgingRequest objects for each ad operation without sending anything; the ad helper
 * classes send some of them through NativeBridging.connect and handle the replies. Each method
 * names its command with a string equal to its own method name. Operations tied to an ad slot wrap
 * the slot in a one-entry parameter dictionary built by createSlot, and all of those go through
 * createSuperRequest, as does the slot-less reward availability check. The hide calls, the dialog
 * position adjustment and the server ad config go through createRequest instead.
 */
using System.Collections.Generic;
using Native.Entities.Base;
using Native.Utils;

namespace Native.Api
{
    public static class AdApi
    {
        /// <summary>
        /// 预加载广告横幅
        /// </summary>
        /// <param name="slot">广告位</param>
        /// <returns></returns>
        public static BridgingRequest preloadADBannerView(string slot)
        {
            // Preload callers in AdBannerUtils pass the literal slot "preload", so the slot here
            // is not the slot that is later shown.
            return BridgingRequestHelper.createSuperRequest("preloadADBannerView", createSlot(slot));
        }

        /// <summary>
        /// 展示预加载的广告横幅
        /// </summary>
        /// <param name="slot">广告位</param>
        /// <returns></returns>
        public static BridgingRequest showADBannerView(string slot)
        {
            return BridgingRequestHelper.createSuperRequest("showADBannerView", createSlot(slot));
        }

        /// <summary>
        /// 隐藏广告横幅
        /// </summary>
        /// <returns></returns>
        public static BridgingRequest hideADBannerView()
        {
            // Sent without any parameters, unlike show and preload, so no slot reaches the
            // request.
            return BridgingRequestHelper.createRequest("hideADBannerView");
        }

        /// <summary>
        /// 预加载对话框横幅
        /// </summary>
        /// <param name="slot">广告位</param>
        /// <returns></returns>
        public static BridgingRequest preloadADDialogView(string slot)
        {
            return BridgingRequestHelper.createSuperRequest("preloadADDialogView", createSlot(slot));
        }

        /// <summary>
        /// 展示预加载的对话框横幅
        /// </summary>
        /// <param name="slot">广告位</param>
        /// <returns></returns>
        public static BridgingRequest showADDialogView(string slot)
        {
            return BridgingRequestHelper.createSuperRequest("showADDialogView", createSlot(slot));
        }

        /// <summary>
        /// 调整广告组件位置
        /// </summary>
        /// <param name="centerY"></param>
        /// <returns></returns>
        public static BridgingRequest adjustADDialogView(float centerY)
        {
            // Built directly as a Dictionary<string, float> instead of through ParamsBuilder, so
            // centerY stays a float in the parameters; for example centerY 0.5 gives {"centerY":
            // 0.5}.
            var adjustParam = new Dictionary<string, float> {{"centerY", centerY}};
            return BridgingRequestHelper.createRequest("adjustADDialogView", adjustParam);
        }

        /// <summary>
        /// 隐藏对话框横幅
        /// </summary>
        /// <returns></returns>
        public static BridgingRequest hideADDialogView()
        {
            return BridgingRequestHelper.createRequest("hideADDialogView");
        }

        /// <summary>
        /// 预加载激励视频
        /// </summary>
        /// <param name="slot">广告位</param>
        /// <returns></returns>
        public static BridgingRequest preloadADRewardVideo(string slot)
        {
            return BridgingRequestHelper.createSuperRequest("preloadADRewardVideo", createSlot(slot));
        }

        /// <summary>
        /// 检查激励视频广告是否可用
        /// </summary>
        /// <returns></returns>
        public static BridgingRequest checkADRewardVideoAvailable()
        {
            // The only createSuperRequest call without parameters; the availability check here is
            // not tied to a slot.
            return BridgingRequestHelper.createSuperRequest("checkADRewardVideoAvailable");
        }

        /// <summary>
        /// 展示预加载的激励视频
        /// </summary>
        /// <param name="slot">广告位</param>
        /// <returns></returns>
        public static BridgingRequest showADRewardVideo(string slot)
        {
            return BridgingRequestHelper.createSuperRequest("showADRewardVideo", createSlot(slot));
        }

        /// <summary>
        /// 预加载插屏视频
        /// </summary>
        /// <param name="slot">广告位</param>
        /// <returns></returns>
        public static BridgingRequest preloadADInterstitialVideo(string slot)
        {
            return BridgingRequestHelper.createSuperRequest("preloadADInterstitialVideo", createSlot(slot));
        }

        /// <summary>
        /// 展示预加载的插屏视频
        /// </summary>
        /// <param name="slot">广告位</param>
        /// <returns></returns>
        public static BridgingRequest showADInterstitialVideo(string slot)
        {
            return BridgingRequestHelper.createSuperRequest("showADInterstitialVideo", createSlot(slot));
        }

        /// <summary>
        /// 配置电推广告配置
        /// </summary>
        /// <param name="adServerConfig">电推广告配置</param>
        /// <returns></returns>
        public static BridgingRequest setServerADConfig(object adServerConfig)
        {
            // The config object is passed on unchanged as the request parameters, and its shape is
            // not checked here.
            return BridgingRequestHelper.createRequest("setServerADConfig", adServerConfig);
        }

        /// <summary>
        /// 组装广告位
        /// </summary>
        /// <param name="slot"></param>
        /// <returns></returns>
        private static Dictionary<string, object> createSlot(string slot)
        {
            // Produces a dictionary with the single key "slot", e.g. slot "home" gives {"slot":
            // "home"}; every slot-taking method above shares this layout.
            return ParamsBuilder.newBuilder().addParam("slot", slot).build();
        }
    }
}
