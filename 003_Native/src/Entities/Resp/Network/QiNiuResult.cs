/*
 * result is read from the JSON key "nameValuePairs" and holds a hash and a key.
 */
using fastJSON;


namespace Native.Entities.Resp.Network
{
    public class QiNiuResult
    {
        [JsonAlias("nameValuePairs")] public Result result;
    }

    public class Result
    {
        public string hash;
        public string key;
    }
}
