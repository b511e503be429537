/*
 * Holds a Facebook login reply; the JsonAlias attribute makes fastJSON fill accountInfo from the
 * JSON key nameValuePairs.
 */
namespace Native.Entities.Resp.Social
{
    public class FacebookLoginResult
    {
        [fastJSON.JsonAlias("nameValuePairs")]
        public Result accountInfo;
        public class Result
        {
            public string id;
            public string name;
            public string email;
        }
    }
}
