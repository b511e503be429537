using System.Collections.Generic;
using com.starry.game.engine;
using Native;
using Native.Entities.Common;
using Tests.Game;
using UnityEngine;
using Xunit;

namespace Tests.Native
{
    /// <summary>Ads on the Android host stand-in, which never fills one.</summary>
    public class AdTests
    {
        [Fact]
        public void AdsAnswerNoFillAndTraceTheFailure()
        {
            AndroidHost.Start();
            // The reward-video id "rv-1" and the tag "g1" set here are what the trace lines
            // asserted below print as adid-rv-1 and adg-g1.
            var rewardVideos = new List<ADIdModel> { new ADIdModel { adId = "rv-1" } };
            NativeSDK.Instance.initAdConfig(new AdConfig { adTag = "g1", videoIds = rewardVideos }, null);
            var ads = NativeSDK.Instance.AdSDK;
            // The -1 and null starting values tell "callback never ran" apart from the 0 height
            // and false answers a failed show gives.
            float banner = -1, dialog = -1;
            AdReward reward = null;
            bool? available = null, preloaded = null, interstitial = null;
            var log = GameHost.Console(() =>
            {
                ads.showInterstitial("level_end", shown => interstitial = shown);
                // This runs before any reply is drained, so the interstitial callback must already
                // have answered false: Assert.False fails on a null bool?.
                Assert.False(interstitial);
                ads.showBanner("home", height => banner = height);
                ads.showDialog("pause", height => dialog = height);
                ads.showRewardVideo("revive", r => reward = r);
                ads.checkADRewardVideoAvailable(a => available = a);
                ads.preloadADRewardVideo(p => preloaded = p);
                ads.hideBanner();
                // Without draining the queue, the banner, dialog and reward callbacks would not
                // have run yet, and their trace lines would be missing from the log.
                AndroidHost.RunReplies();
            });

            // Not preloaded: the interstitial fails at once and preloads instead of showing.
            Assert.Equal(0, AndroidHost.Requests(log, "showADInterstitialVideo"));
            Assert.Equal(1, AndroidHost.Requests(log, "preloadADInterstitialVideo"));
            // Both failed shows answer a height of 0.
            Assert.Equal((0f, 0f), (banner, dialog));
            Assert.Equal((false, true), (reward.canReward, reward.adError));
            Assert.Equal((false, false), (available, preloaded));
            // A shown banner or dialog preloads the next one.
            Assert.Equal((1, 1), (AndroidHost.Requests(log, "preloadADBannerView"), AndroidHost.Requests(log, "preloadADDialogView")));
            // The reward video trace carries the configured id. The banner trace below has an
            // empty adid because the config lists no banner ids.
            Assert.Contains("e=showadfail&ev=adg-g1 pid- adtype-rv adid-rv-1 slotid-revive error-0 msg-no fill", log);
            Assert.Contains("e=showadfail&ev=adg-g1 pid- adtype-banner adid- slotid-home error-0 msg-no fill", log);

            // No fill answered with no data, then off Android (a null answer): each show still answers.
            (banner, dialog, reward) = (-1, -1, null);
            // With this switch the host answers no fill with no data. It must be cleared in
            // finally, or later tests would inherit it.
            EngineBridge.adNoData = true;
            try
            {
                log = GameHost.Console(() =>
                {
                    ads.showBanner("home", height => banner = height);
                    ads.showDialog("pause", height => dialog = height);
                    ads.showRewardVideo("revive", r => reward = r);
                    AndroidHost.RunReplies();
                });
            }
            finally
            {
                EngineBridge.adNoData = false;
            }
            Assert.Equal((0f, 0f), (banner, dialog));
            Assert.Equal((false, true), (reward.canReward, reward.adError));
            Assert.Equal((1, 1), (AndroidHost.Requests(log, "preloadADBannerView"), AndroidHost.Requests(log, "preloadADDialogView")));

            // Off Android no request reaches the host, and every callback has answered by the time
            // its call returns, since no RunReplies comes before the asserts.
            Application.platform = RuntimePlatform.LinuxPlayer;
            (banner, dialog, reward, available, preloaded, interstitial) = (-1, -1, null, null, null, null);
            ads.showInterstitial("level_end", shown => interstitial = shown);
            ads.showBanner("home", height => banner = height);
            ads.showDialog("pause", height => dialog = height);
            ads.showRewardVideo("revive", r => reward = r);
            ads.checkADRewardVideoAvailable(a => available = a);
            ads.preloadADRewardVideo(p => preloaded = p);
            Assert.Equal((0f, 0f), (banner, dialog));
            Assert.Equal((false, true), (reward.canReward, reward.adError));
            Assert.Equal((false, false, false), (available, preloaded, interstitial));
        }

        [Fact]
        public void ClosedAdsAnswerWithoutTheHost()
        {
            AndroidHost.Start();
            // adClose = 1 turns ads off. The replies left over from the config call are drained
            // first so they stay out of the captured log.
            NativeSDK.Instance.initAdConfig(new AdConfig { adClose = 1 }, null);
            AndroidHost.RunReplies();
            var ads = NativeSDK.Instance.AdSDK;
            float banner = -1, dialog = -1;
            AdReward reward = null;
            var interstitial = false;
            var log = GameHost.Console(() =>
            {
                ads.showBanner("home", height => banner = height);
                ads.showDialog("pause", height => dialog = height);
                ads.showRewardVideo("revive", r => reward = r);
                ads.showInterstitial("level_end", shown => interstitial = shown);
                ads.hideBanner();
            });
            // No "EngineBridge" text in the log means none of these calls reached the host.
            Assert.DoesNotContain("EngineBridge", log);
            Assert.Equal((0f, 0f), (banner, dialog));
            // Closed ads grant the reward with no error, and the interstitial reports as shown.
            Assert.Equal((true, false), (reward.canReward, reward.adError));
            Assert.True(interstitial);
        }

        [Fact]
        public void CallbackDriverKeepsARewardVideoPreloadingWhileOnline()
        {
            AndroidHost.Start();
            // With the driver offline, ten frames send no preload and leave the state at NotLoad.
            CallbackDriver._AdsLoadStat = AdsLoadStat.NotLoad;
            var offline = GameHost.Console(() => GameHost.Frames(10));
            Assert.Equal(0, AndroidHost.Requests(offline, "preloadADRewardVideo"));
            Assert.Equal(AdsLoadStat.NotLoad, CallbackDriver._AdsLoadStat);

            CallbackDriver.isOnline = true;
            try
            {
                var online = GameHost.Console(() =>
                {
                    // One frame online is enough for the driver to move NotLoad to Loading.
                    EngineHost.Frame();
                    Assert.Equal(AdsLoadStat.Loading, CallbackDriver._AdsLoadStat);
                    GameHost.Frames(9);
                });
                // Each no-fill answer sets NotLoad, and the next check asks again.
                Assert.True(AndroidHost.Requests(online, "preloadADRewardVideo") >= 3);
            }
            finally
            {
                CallbackDriver.isOnline = false;
            }
        }
    }
}
