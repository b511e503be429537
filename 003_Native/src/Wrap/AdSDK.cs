/*
 * Wraps the ad utilities behind one switch. initAdConfig sets the switch from adConfig.adClose;
 * when the value is 1, every show method skips the ad and at once reports a fixed result.
 * initAdConfig also sends the config to native and initialises a tracer chosen at construction
 * from NativeSDK.Instance.DeployEnv. The availability check and preloading ignore the switch.
 */
using Native.Entities.Common;
using Native.Core;
using Native.Core.Ad;
using Native.Core.Trace;
using Native.Api;
using Native.Platform;
using System;

namespace Native.Wrap
{
    /// <summary> AD sdk. </summary>
    public class AdSDK
    {
        public IAnalyticTrace Tracer;

        /// <summary>
        /// Stays false until initAdConfig receives a config; a null config leaves both this flag
        /// and the tracer untouched.
        /// </summary>
        private bool isAdClose;
        
        public AdSDK()
        {
            // The tracer is fixed here, so changing DeployEnv later does not switch it.
            if (NativeSDK.Instance.DeployEnv == DeployEnvironment.Oversea)
            {
                Tracer = new OverseaAdTracer();
            }
            else
            {
                Tracer = new InlandAdTracer();
            }
        }

        public void initAdConfig(AdConfig adConfig, SubmitEventListener submitEventListener)
        {
            if (adConfig == null) return;
            isAdClose = adConfig.adClose == 1;
            NativeBridging.connect<object>(AdApi.setServerADConfig(adConfig));
            Tracer.init(adConfig, submitEventListener);
        }

        public void showBanner(string slot, Action<float> callback)
        {
            if (isAdClosed())
            {
                callback?.Invoke(0);
                return;
            }
            AdBannerUtils.showADBannerView(slot, (height) => { callback?.Invoke(height); });
        }

        public void hideBanner()
        {
            if (isAdClosed()) return;
            AdBannerUtils.hideADBannerView();
        }

        public void showRewardVideo(String slot, Action<AdReward> callback)
        {
            if(isAdClosed()){
                // With ads closed, the caller gets AdReward(true, false), the same values as a
                // successful show that allows the reward.
                callback?.Invoke(new AdReward(true,false));
                return;
            }
            AdRewardUtils.showADRewardVideo(slot, (success, canReward) =>
            {
                // A failed show gives AdReward(false, true); a successful one passes canReward
                // through with false as the second value.
                if (success)
                {
                    callback?.Invoke(new AdReward(canReward,false));
                }
                else
                {
                    callback?.Invoke(new AdReward(false,true));
                }
            });
        }

        public void checkADRewardVideoAvailable(Action<bool> callback)
        {
            AdRewardUtils.checkADRewardVideoAvailable(callback);
        }

        /// <summary>
        /// CallbackDriver's preload loop calls this method, and isAdClose does not block it.
        /// </summary>
        public void preloadADRewardVideo(Action<bool> callback)
        {
            AdRewardUtils.preloadADRewardVideo(callback);
        }

        public void showInterstitial(string slot, Action<bool> callback)
        {
            if(isAdClosed()){
                // With ads closed, this reports true without showing anything.
                callback?.Invoke(true);
                return;
            }
            AdInterstitialUtils.showADInterstitialVideo(slot, callback);
        }

        public void showDialog(String slot, Action<float> callback)
        {
            if(isAdClosed()){
                callback?.Invoke(0);
                return;
            }
            AdDialogUtils.showADDialogView(slot, (height) => { callback?.Invoke(height); });
        }

        public bool isAdClosed(){
            return isAdClose;
        }
    }
}
