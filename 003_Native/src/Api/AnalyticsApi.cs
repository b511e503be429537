/*
 * Builds analytics and remote-config requests without sending anything: each method pairs a fixed
 * command name with a payload and returns the BridgingRequest that BridgingRequestHelper produces.
 * Event objects and params arrays go through unchanged as the payload, while the remote-config
 * method first wraps its keys with ParamsBuilder.
 */
using Native.Entities.Base;
using Native.Entities.Req.Analytics;
using Native.Utils;

namespace Native.Api
{
    public static class AnalyticsApi
    {
        public static BridgingRequest sendFacebookLog(AnalyticsEvent analyticsEvent)
        {
            return BridgingRequestHelper.createRequest("sendFacebookLog", analyticsEvent);
        }

        public static BridgingRequest sendFacebookCustomLog(FacebookCustomEvent customEvent)
        {
            return BridgingRequestHelper.createRequest("sendFacebookCustomLog", customEvent);
        }

        public static BridgingRequest sendFirebaseLog(AnalyticsEvent analyticsEvent)
        {
            return BridgingRequestHelper.createRequest("sendFirebaseLog", analyticsEvent);
        }

        public static BridgingRequest initAppsFlyer(params string[] filterKeys)
        {
            // Unlike every other method in this class, this one goes through createSuperRequest
            // instead of createRequest.
            return BridgingRequestHelper.createSuperRequest("initAppsFlyer", filterKeys);
        }

        public static BridgingRequest sendAppsFlyerLog(AnalyticsEvent analyticsEvent)
        {
            return BridgingRequestHelper.createRequest("sendAppsFlyerLog", analyticsEvent);
        }

        public static BridgingRequest initTenJin(params string[] filterKeys)
        {
            // The command string is spelled initTenjin with a lowercase j; only the string, not
            // the method name, goes into the request.
            return BridgingRequestHelper.createRequest("initTenjin", filterKeys);
        }

        public static BridgingRequest sendTenJinLog(TenJinEvent tenJinEvent)
        {
            return BridgingRequestHelper.createRequest("sendTenjinLog", tenJinEvent);
        }

        public static BridgingRequest fetchFirebaseRemoteConfig(params string[] remoteKeys)
        {
            var param = ParamsBuilder.newBuilder()
                .addParam("remoteKeys", remoteKeys)
                .addParam("fetchIntervalSeconds", 3600)
                .build();
            return BridgingRequestHelper.createRequest("fetchFirebaseRemoteConfig", param);
        }
    }
}
