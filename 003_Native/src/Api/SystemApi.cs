/*
 * Wraps device-level and app-level actions as requests, covering the app lifecycle, system UI, the
 * clipboard, files, permissions, notifications and device queries. Methods without arguments send
 * only a command name. Single strings or groups of fields are packed by ParamsBuilder under fixed
 * keys, and params string arrays become the payload directly. Each method returns the
 * BridgingRequest from BridgingRequestHelper.createRequest and does nothing else itself.
 */
using Native.Entities.Base;
using Native.Entities.Common;
using Native.Utils;

namespace Native.Api
{
    public static class SystemApi
    {
        public static BridgingRequest enterGame()
        {
            return BridgingRequestHelper.createRequest("enterGame");
        }

        public static BridgingRequest exitGame()
        {
            return BridgingRequestHelper.createRequest("exitGame");
        }

        public static BridgingRequest hideSplashView()
        {
            return BridgingRequestHelper.createRequest("hideSplashView");
        }

        public static BridgingRequest launchSystemH5(string url)
        {
            var param = ParamsBuilder.newBuilder()
                .addParam("url", url)
                .build();
            return BridgingRequestHelper.createRequest("launchSystemH5", param);
        }

        public static BridgingRequest setWallpaper(string wallpaperPath)
        {
            var param = ParamsBuilder.newBuilder()
                .addParam("wallpaperPath", wallpaperPath)
                .build();
            return BridgingRequestHelper.createRequest("setWallpaper", param);
        }

        public static BridgingRequest restartApp()
        {
            return BridgingRequestHelper.createRequest("restartApp");
        }

        public static BridgingRequest launchMarket()
        {
            return BridgingRequestHelper.createRequest("launchMarket");
        }

        public static BridgingRequest joinQQGroup(string qqGroupKey)
        {
            var param = ParamsBuilder.newBuilder()
                .addParam("androidKey", qqGroupKey)
                .build();
            return BridgingRequestHelper.createRequest("joinQQGroup", param);
        }

        public static BridgingRequest checkPermission(params string[] permissions)
        {
            // Permission names go as a bare string array; a call with no arguments passes an empty
            // array.
            return BridgingRequestHelper.createRequest("checkPermission", permissions);
        }

        public static BridgingRequest launchOfficialCommunity(string scheme)
        {
            var param = ParamsBuilder.newBuilder()
                .addParam("scheme", scheme)
                .build();
            return BridgingRequestHelper.createRequest("launchOfficialCommunity", param);
        }

        public static BridgingRequest checkNetAvailable()
        {
            return BridgingRequestHelper.createRequest("checkNetAvailable");
        }

        public static BridgingRequest copyToClipboard(string content)
        {
            var param = ParamsBuilder.newBuilder()
                .addParam("content", content)
                .build();
            return BridgingRequestHelper.createRequest("copyToClipboard", param);
        }

        public static BridgingRequest fetchDeviceIds()
        {
            return BridgingRequestHelper.createRequest("fetchDeviceIds");
        }

        public static BridgingRequest showToast(string msg)
        {
            var param = ParamsBuilder.newBuilder()
                .addParam("msg", msg)
                .build();
            return BridgingRequestHelper.createRequest("showToast", param);
        }

        public static BridgingRequest savePictures(params string[] paths)
        {
            // savePictures, saveVideos and compressPictures share this shape: the path array
            // itself is the payload, with no key around it.
            return BridgingRequestHelper.createRequest("savePictures", paths);
        }

        public static BridgingRequest saveVideos(params string[] paths)
        {
            return BridgingRequestHelper.createRequest("saveVideos", paths);
        }

        public static BridgingRequest compressPictures(params string[] paths)
        {
            return BridgingRequestHelper.createRequest("compressPictures", paths);
        }

        public static BridgingRequest isNotchScreen()
        {
            // isNotchScreen and getStatusBarHeight are queries without a payload; only the command
            // name goes into the request.
            return BridgingRequestHelper.createRequest("isNotchScreen");
        }

        public static BridgingRequest getStatusBarHeight()
        {
            return BridgingRequestHelper.createRequest("getStatusBarHeight");
        }

        public static BridgingRequest unzipFile(string sourceFilePath, string unZipDirectory, string upZipDeleteSource)
        {
            var param = ParamsBuilder.newBuilder()
                .addParam("sourceFilePath", sourceFilePath)
                .addParam("unZipDirectory", unZipDirectory)
                .addParam("upZipDeleteSource", upZipDeleteSource)
                .build();
            return BridgingRequestHelper.createRequest("unzipFile", param);
        }

        public static BridgingRequest getCurrentMemoryInfo()
        {
            return BridgingRequestHelper.createRequest("getCurrentMemoryInfo");
        }

        public static BridgingRequest getSystemruntime()
        {
            // The method name is getSystemruntime, but the command string is getSystemRuntime with
            // a capital R, and only the string goes into the request.
            return BridgingRequestHelper.createRequest("getSystemRuntime");
        }

        public static BridgingRequest checkNotificationEnable(string channelId)
        {
            // checkNotificationEnable and openNotificationSetting build the same one-key payload
            // keyed channelId and differ only in command name.
            var param = ParamsBuilder.newBuilder()
                .addParam("channelId", channelId)
                .build();
            return BridgingRequestHelper.createRequest("checkNotificationEnable", param);
        }

        public static BridgingRequest openNotificationSetting(string channelId)
        {
            var param = ParamsBuilder.newBuilder()
                .addParam("channelId", channelId)
                .build();
            return BridgingRequestHelper.createRequest("openNotificationSetting", param);
        }
    }
}
