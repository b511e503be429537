/*
 * Checks the request objects that the Api classes build, and the off-Android path of
 * NativeBridging.connect. Each builder returns a callNativeMethod, a list of callback names, and
 * callParams as a JSON string. The test parses that string with JObject to check the field names
 * the host reads.
 */
using Native.Api;
using Native.Core;
using Native.Entities.Base;
using Native.Entities.Req.Analytics;
using Native.Entities.Req.Network;
using Native.Entities.Req.Social;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Native
{
    public class RequestTests
    {
        [Fact]
        public void RequestBuildersGiveTheJsonTheHostReads()
        {
            var log = AnalyticsApi.sendFacebookLog(new AnalyticsEvent(CommonEventType.common, "level_up"));
            Assert.Equal("sendFacebookLog", log.callNativeMethod);
            // The single callback name is the method name plus an underscore and a suffix.
            // checkADRewardVideoAvailable also carries a second name starting with "_super_".
            Assert.StartsWith("sendFacebookLog_", Assert.Single(log.nativeCallbackMethod));
            Assert.StartsWith("checkADRewardVideoAvailable_super_", AdApi.checkADRewardVideoAvailable().nativeCallbackMethod[1]);
            var logParams = JObject.Parse(log.callParams);
            Assert.Equal("level_up", (string)logParams["event"]);
            Assert.Equal("common", (string)logParams["eventType"]);

            // The builder renames the fields: filePath goes out as localFilePath and uri as
            // awsPath.
            var aws = JObject.Parse(NetworkApi.uploadAWS(new AwsParams { filePath = "/tmp/a.png", uri = "up/a.png" }).callParams);
            Assert.Equal("/tmp/a.png", (string)aws["localFilePath"]);
            Assert.Equal("up/a.png", (string)aws["awsPath"]);

            var shareJson = JObject.Parse(SocialApi.shareFacebook(ShareParamsBuilder.newBuilder(ShareType.web)
                .setWebMedia(WebMedia.newInstance("t", "d", "https://example.org", "thumb"))).callParams);
            // The share type is written as its lower-case name, and the web media sits in a nested
            // "web" object.
            Assert.Equal("web", (string)shareJson["shareType"]);
            Assert.Equal("t", (string)shareJson["web"]["title"]);
            Assert.Equal("https://example.org", (string)shareJson["web"]["webUrl"]);
        }

        [Fact]
        public void OffAndroidConnectAnswersNull()
        {
            Application.platform = RuntimePlatform.LinuxPlayer;
            var answered = false;
            // The response starts non-null, so Assert.Null only passes if the callback replaced
            // it.
            BaseResponse<string> response = new BaseResponse<string>();
            // Off Android, connect answers straight away, before it returns, with a null response.
            NativeBridging.connect<string>(SystemApi.exitGame(), res =>
            {
                answered = true;
                response = res;
            });
            Assert.True(answered);
            Assert.Null(response);
        }
    }
}
