/*
 * Reply shape for a login call that returns only an access token.
 */
namespace Native.Entities.Resp.Social
{
    public class LoginCommonResult
    {
        public string accessToken;
    }
}
