/*
 * Result fields: domain, uri and full url.
 */
namespace Native.Entities.Resp.Network
{
    public class AliYunResult
    {
        public string domain;
        public string uri;
        public string url;
    }
}
