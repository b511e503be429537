/*
 * Starts a Facebook login through native and passes the account data on only when the reply
 * reports success; on failure the action is never called.
 */
using System;
using Native.Entities.Resp.Social;
using Native.Core;
using Native.Api;

namespace Native.Wrap
{
    public class SocialSDK
    {
        public void loginFacebook(Action<FacebookLoginResult> action)
        {
            NativeBridging.connect<FacebookLoginResult>(SocialApi.loginFacebook(), res =>
            {
                if (res.success()) action?.Invoke(res.data);
            });
        }

        public void shareFacebook()
        {
        }
    }
}
