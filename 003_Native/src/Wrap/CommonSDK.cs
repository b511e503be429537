/*
 * Bridges general system calls to native. enterGame is the startup step. On Android it asks native
 * for AppInfo, uses the reply to set NativeSDK.Instance.ApiEnv and the AliLog channel, version,
 * country and user agent, and then hands the reply to the caller. If the call throws, or on
 * platforms other than Android and iOS, it deserialises a built-in JSON reply and skips those
 * settings. The remaining methods are thin calls that pass the reply through or reduce it to one
 * value.
 */
using Native.Api;
using Native.Entities.Resp.System;
using Native.Core;
using Native.Platform;
using System;
using UnityEngine;
using UltimateJson;
using Native.Entities.Base;

namespace Native.Wrap
{
    public class CommonSDK
    {
        public void enterGame(Action<AppInfo> callback)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                try
                {
                    // The lambda runs when native replies, so code that runs right after enterGame
                    // returns cannot rely on ApiEnv being set yet.
                    NativeBridging.connect<AppInfo>(SystemApi.enterGame(), (res) =>
                    {
                        AppInfo apInfo = res.data;
                        NativeSDK.Instance.ApiEnv = apInfo.configInfo.isOnlineServer ? ApiEnvironment.Release : ApiEnvironment.Debug;
                        // Example: manufacturer A, phoneModel B and sysVersion 7.1 give the user
                        // agent A|B|7.1.
                        String UserAgent = apInfo.deviceInfo.manufacturer + "|" + apInfo.deviceInfo.phoneModel + "|" + apInfo.deviceInfo.sysVersion;
                        NativeSDK.Instance.AliLog.addOrUpdateChannel(apInfo.configInfo.channel);
                        NativeSDK.Instance.AliLog.addOrUpdateAppVersion(apInfo.configInfo.versionCode.ToString());
                        NativeSDK.Instance.AliLog.addOrUpdateCountry(apInfo.deviceInfo.countryCode);
                        NativeSDK.Instance.AliLog.addOrUpdateUserAgent(UserAgent);
                        callback?.Invoke(apInfo);
                    });
                }
                catch (Exception)
                {
                    // Reached when the connect call throws; the built-in reply is then used
                    // without setting ApiEnv or the AliLog fields.
                    Debug.Log("starry-unity: login warning");
                    string res="{\"code\":\"1\",\"data\":{\"configInfo\":{\"applicationId\":\"com.eldaria.project.demo\",\"applicationName\":\"Life Match\",\"buildAppTime\":\"2022-05-11 16:18:36\",\"channel\":\"googleplay\",\"isOnlineServer\":false,\"logEnable\":true,\"signature\":\"4b026810c88f100030d589c2a260d173\",\"versionCode\":1,\"versionName\":\"1.0.0\"},\"deviceInfo\":{\"androidSDKVersion\":25,\"countryCode\":\"CN\",\"deviceId\":\"77b10a54-f5cf-3c74-8828-500c3f509b88\",\"lang\":\"zh\",\"localeDisplay\":{\"ISO3Country\":\"TWN\",\"country\":\"TW\",\"displayCountry\":\"台灣\",\"displayLang\":\"中文\",\"lang\":\"zh\",\"langMap\":{\"ENGLISH\":\"en\",\"SIMPLIFIED_CHINESE\":\"zh\",\"TRADITIONAL_CHINESE\":\"zh\",\"JAPANESE\":\"ja\"},\"langTag\":\"zh-Hant-TW\"},\"manufacturer\":\"HUAWEI\",\"phoneModel\":\"TAS-AL00\",\"sysVersion\":\"7.1.2\"},\"extraData\":{\"ad_close\":0.0,\"test_device_id\":\"465asfjasoffjfjas1oaoisfi\"},\"systemInfo\":{\"memoryInfo\":{\"maxMemory\":2698.0,\"totalMemory\":3479.0,\"useMemory\":365.0},\"sysTimeZoneId\":\"Asia/Shanghai\",\"sysTimeZoneName\":\"GMT+08:00\",\"systemRuntime\":0}},\"msg\":\"success\",\"urlEncoder\":false}";
                    callback?.Invoke(JsonObject.Deserialise<BaseResponse<AppInfo>>(res,false).data);
                }
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // On iOS nothing is requested and the callback is never invoked.
                Debug.Log("ios");
            }
            else
            {
                // Other platforms, such as the editor, always use this built-in reply, so ApiEnv
                // is never assigned there.
                string res="{\"code\":\"1\",\"data\":{\"configInfo\":{\"applicationId\":\"com.eldaria.project.demo\",\"applicationName\":\"Life Match\",\"buildAppTime\":\"2022-05-11 16:18:36\",\"channel\":\"googleplay\",\"isOnlineServer\":false,\"logEnable\":true,\"signature\":\"4b026810c88f100030d589c2a260d173\",\"versionCode\":1,\"versionName\":\"1.0.0\"},\"deviceInfo\":{\"androidSDKVersion\":25,\"countryCode\":\"CN\",\"deviceId\":\"77b10a54-f5cf-3c74-8828-500c3f509b88\",\"lang\":\"zh\",\"localeDisplay\":{\"ISO3Country\":\"TWN\",\"country\":\"TW\",\"displayCountry\":\"台灣\",\"displayLang\":\"中文\",\"lang\":\"zh\",\"langMap\":{\"ENGLISH\":\"en\",\"SIMPLIFIED_CHINESE\":\"zh\",\"TRADITIONAL_CHINESE\":\"zh\",\"JAPANESE\":\"ja\"},\"langTag\":\"zh-Hant-TW\"},\"manufacturer\":\"HUAWEI\",\"phoneModel\":\"TAS-AL00\",\"sysVersion\":\"7.1.2\"},\"extraData\":{\"ad_close\":0.0,\"test_device_id\":\"465asfjasoffjfjas1oaoisfi\"},\"systemInfo\":{\"memoryInfo\":{\"maxMemory\":2698.0,\"totalMemory\":8192.0,\"useMemory\":365.0},\"sysTimeZoneId\":\"Asia/Shanghai\",\"sysTimeZoneName\":\"GMT+08:00\",\"systemRuntime\":0}},\"msg\":\"success\",\"urlEncoder\":false}";
                callback?.Invoke(JsonObject.Deserialise<BaseResponse<AppInfo>>(res,false).data);
            }
        }


        public void hideSplashView()
        {
            NativeBridging.connect<object>(SystemApi.hideSplashView());
        }


        /// <summary>
        /// The caller picks T, the type the reply's data is read as; the response reaches the
        /// callback unchanged.
        /// </summary>
        public void restartApp<T>(Action<BaseResponse<T>> callback = null)
        {
            NativeBridging.connect(SystemApi.restartApp(), callback);
        }

        public void checkPermission(Action<Boolean> callback, params string[] permissions)
        {
            // Only allGranted reaches the caller; the granted and denied lists are dropped.
            NativeBridging.connect<PermissionResult>(SystemApi.checkPermission(permissions), res => { callback?.Invoke(res.data.allGranted); });
        }

        public void exitGame<T>(Action<BaseResponse<T>> callback = null)
        {
            NativeBridging.connect(SystemApi.exitGame(), callback);
        }

        public void copyToClipboard<T>(string content, Action<BaseResponse<T>> callback = null)
        {
            NativeBridging.connect(SystemApi.copyToClipboard(content), callback);
        }

        public void getSystemruntime(Action<SystemRuntime> callback = null)
        {
            // The platform branches run inside the reply callback, so each one needs native to
            // answer first.
            NativeBridging.connect<SystemRuntime>(SystemApi.getSystemruntime(), ret =>
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    try
                    {
                        // A null callback here raises an exception that the catch below logs
                        // instead of passing on.
                        callback.Invoke(ret.data);
                    }
                    catch (Exception)
                    {
                        Debug.Log("starry-unity: get time error");
                    }
                }
                else
                {
                    // On iOS and on every other non-Android platform, the native data is ignored
                    // and Time.time is used; both branches give the same result.
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        SystemRuntime res = new SystemRuntime();
                        // The cast drops the fraction, so a Time.time of 12.7 gives 12.
                        res.systemRuntime = (long)Time.time;
                        callback?.Invoke(res);
                        return;
                    }
                    SystemRuntime _ret = new SystemRuntime();
                    _ret.systemRuntime = (long)Time.time;
                    callback?.Invoke(_ret);
                }
            });
        }
    }
}
