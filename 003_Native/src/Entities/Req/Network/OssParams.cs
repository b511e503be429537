/*
 * Storage settings: domain, bucket, endpoint and region, plus a key id, secret and token.
 */
namespace Native.Entities.Req.Network
{
    public class OssParams
    {
        public string domain;
        public string bucket;
        public string endpoint;
        public string accessKeyId;
        public string accessKeySecret;
        public string securityToken;
        public string region;
    }
}
