/*
 * Singleton entry point that owns one instance of each wrapper SDK and the AliLog logger. Instance
 * comes from the static readonly field of the nested Holder class. The private constructor creates
 * only AliLog, so every other SDK field is null until initSDKs runs, and initAdConfig must be
 * called after it.
 */
using Native.Entities.Common;
using Native.Entities.Resp.System;
using Native.Platform;
using Native.Wrap;
using Native.Core;
using Native.Core.Trace;
using System;

namespace Native
{
    public class NativeSDK
    {
        public static NativeSDK Instance = Holder.INSTANCE;
        public DeployEnvironment DeployEnv;
        public ApiEnvironment ApiEnv;
        public CommonSDK CommonSDK;
        public AdSDK AdSDK;
        public AliLog AliLog;
        public NetworkSDK NetworkSDK;
        public SocialSDK SocialSDK;
        public PaymentSDK PaymentSDK;
        public AnalyticsSDK AnalyticsSDK;
        private NativeSDK()
        {
            AliLog = new AliLog();
        }

        public void initSDKs(SDKParams sdkParams, Action<AppInfo> callback)
        {
            // Must be set before the SDKs are built, because AdSDK's constructor reads DeployEnv
            // to choose its tracer.
            DeployEnv = sdkParams.deployEnv;
            CommonSDK = new CommonSDK();
            AdSDK = new AdSDK();
            NetworkSDK = new NetworkSDK();
            SocialSDK = new SocialSDK();
            PaymentSDK = new PaymentSDK();
            AnalyticsSDK = new AnalyticsSDK();

            AliLog.init(sdkParams.aliLogDomain);
            AliLog.addOrUpdateGameId(sdkParams.gameId);

            CommonSDK.enterGame(callback);
            // Called as soon as enterGame returns, not from enterGame's callback.
            CommonSDK.hideSplashView();
        }

        public void initAdConfig(AdConfig adConfig, SubmitEventListener submitEventListener)
        {
            AdSDK.initAdConfig(adConfig, submitEventListener);
        }


        private static class Holder
        {
            public static readonly NativeSDK INSTANCE = new NativeSDK();
        }
    }
}
