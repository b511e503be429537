/*
 * Turns social login and share actions for several platforms into requests. Login methods use the
 * createRequest overload that takes only a command name and carry no payload. Share methods take a
 * ShareParamsBuilder and call its build() inside the method, so the payload comes from whatever
 * the builder held at that moment. Every method returns the BridgingRequest unchanged, and the
 * target platform is chosen only by the command string.
 */
using Native.Entities.Base;
using Native.Entities.Req.Social;
using Native.Utils;

namespace Native.Api
{
    public static class SocialApi
    {
        public static BridgingRequest loginQQ()
        {
            // No payload is passed; the command string alone identifies which login is requested.
            return BridgingRequestHelper.createRequest("loginQQ");
        }

        public static BridgingRequest shareQQZone(ShareParamsBuilder shareParamsBuilder)
        {
            // build() runs here, so the builder has to be fully configured before this call is
            // made.
            return BridgingRequestHelper.createRequest("shareQQZone", shareParamsBuilder.build());
        }

        public static BridgingRequest shareQQFriend(ShareParamsBuilder shareParamsBuilder)
        {
            return BridgingRequestHelper.createRequest("shareQQFriend", shareParamsBuilder.build());
        }

        public static BridgingRequest loginWeChat()
        {
            return BridgingRequestHelper.createRequest("loginWeChat");
        }

        public static BridgingRequest shareWeChatFriend(ShareParamsBuilder shareParamsBuilder)
        {
            // The three WeChat share methods build the payload the same way and differ only in the
            // command string: friend, comment or favorite.
            return BridgingRequestHelper.createRequest("shareWeChatFriend", shareParamsBuilder.build());
        }

        public static BridgingRequest shareWeChatComment(ShareParamsBuilder shareParamsBuilder)
        {
            return BridgingRequestHelper.createRequest("shareWeChatComment", shareParamsBuilder.build());
        }

        public static BridgingRequest shareWeChatFavorite(ShareParamsBuilder shareParamsBuilder)
        {
            return BridgingRequestHelper.createRequest("shareWeChatFavorite", shareParamsBuilder.build());
        }

        public static BridgingRequest loginSina()
        {
            return BridgingRequestHelper.createRequest("loginSina");
        }

        public static BridgingRequest shareSina(ShareParamsBuilder shareParamsBuilder)
        {
            return BridgingRequestHelper.createRequest("shareSina", shareParamsBuilder.build());
        }

        public static BridgingRequest loginTikTok()
        {
            return BridgingRequestHelper.createRequest("loginTikTok");
        }

        public static BridgingRequest shareTikTok(ShareParamsBuilder shareParamsBuilder)
        {
            // TikTok and Kwai sharing follow the same pattern, one builder and one command name
            // each.
            return BridgingRequestHelper.createRequest("shareTikTok", shareParamsBuilder.build());
        }

        public static BridgingRequest loginKwai()
        {
            return BridgingRequestHelper.createRequest("loginKwai");
        }

        public static BridgingRequest shareKwai(ShareParamsBuilder shareParamsBuilder)
        {
            return BridgingRequestHelper.createRequest("shareKwai", shareParamsBuilder.build());
        }

        public static BridgingRequest loginFacebook()
        {
            return BridgingRequestHelper.createRequest("loginFacebook");
        }

        /// <summary>
        /// shareFacebook and shareMessenger take the same builder type, and only the command string
        /// separates the two targets.
        /// </summary>
        public static BridgingRequest shareFacebook(ShareParamsBuilder shareParamsBuilder)
        {
            return BridgingRequestHelper.createRequest("shareFacebook", shareParamsBuilder.build());
        }

        public static BridgingRequest shareMessenger(ShareParamsBuilder shareParamsBuilder)
        {
            return BridgingRequestHelper.createRequest("shareMessenger", shareParamsBuilder.build());
        }
    }
}
