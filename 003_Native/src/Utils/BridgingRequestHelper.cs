/*
 * Builds BridgingRequest objects for native calls. Each request carries the native method name,
 * one or more callback names that tie replies to that request, and optional parameters serialised
 * to JSON. Each callback name is the method name joined to the current Unix time in milliseconds.
 */
using System;
using Native.Entities.Base;
using UltimateJson;

namespace Native.Utils
{
    public static class BridgingRequestHelper
    {
        public static BridgingRequest createRequest(string callMethod)
        {
            return createRequest(callMethod, null);
        }

        public static BridgingRequest createRequest(string callMethod, object obj)
        {
            var request = new BridgingRequest();
            request.callNativeMethod = callMethod;
            request.nativeCallbackMethod = new[] {string.Format("{0}_{1}", callMethod, getTimeStamp())};
            // A null payload leaves callParams null instead of being serialised.
            request.callParams = obj == null ? null : JsonObject.Serialise(obj);
            return request;
        }
        
        /// <summary>
        /// This overload builds the super pair with no payload.
        /// </summary>
        public static BridgingRequest createSuperRequest(string callMethod)
        {
            return createSuperRequest(callMethod, null);
        }

        public static BridgingRequest createSuperRequest(string callMethod, object obj)
        {
            var request = new BridgingRequest();
            var now=getTimeStamp();
            request.callNativeMethod = callMethod;
            // Both names share one timestamp; for the method showAd at 1234 ms they are
            // showAd_1234 and showAd_super_1234.
            request.nativeCallbackMethod = new[] {string.Format("{0}_{1}", callMethod, now),
                                                    string.Format("{0}_super_{1}", callMethod, now)};
            request.callParams = obj == null ? null : JsonObject.Serialise(obj);
            return request;
        }

        private static long getTimeStamp()
        {
            // Milliseconds since the Unix epoch, taken from UTC.
            return new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds();
        }
    }
}
