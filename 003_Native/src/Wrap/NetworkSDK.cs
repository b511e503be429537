/*
 * Wraps network requests that run on the native side: HTTP GET in three forms and an AWS upload.
 * The forms differ in whether a reply is awaited and in what the caller receives, either the whole
 * BaseResponse or only the data string.
 */
using System;
using JetBrains.Annotations;
using Native.Entities.Base;
using Native.Entities.Req.Network;
using Native.Core;
using Native.Api;

namespace Native.Wrap
{
    public class NetworkSDK
    {
        public void SendHttpRequest(string url)
        {
            // Sends without a callback, and the reply type is object, so nothing comes back to the
            // caller.
            NativeBridging.connect<object>(NetworkApi.httpGETRequest(url));
        }


        public void SendHttpRequest<T>(string url, [CanBeNull] Action<BaseResponse<T>> callback)
        {
            NativeBridging.connect<T>(NetworkApi.httpGETRequest(url), res => { callback?.Invoke(res); });
        }

        public void UploadAWS<T>(AwsParams awsParams, Action<BaseResponse<T>> callback = null)
        {
            NativeBridging.connect<T>(NetworkApi.uploadAWS(awsParams), res => { callback?.Invoke(res); });
        }

        public void httpGETRequest(string url, Action<string> callback = null)
        {
            NativeBridging.connect<string>(NetworkApi.httpGETRequest(url), res =>
            {
                var result = "";
                // A null response gives an empty string; otherwise res.data is passed on as it is,
                // even when it is null.
                if (res != null) result = res.data;
                callback?.Invoke(result);
            });
        }
    }
}
