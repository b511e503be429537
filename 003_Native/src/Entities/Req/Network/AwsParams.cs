/*
 * Same fields as AliYunParams under different JSON keys: filePath is sent as localFilePath,
 * content as textContent and uri as awsPath.
 */
using fastJSON;


namespace Native.Entities.Req.Network
{
    public class AwsParams
    {
        [JsonAlias("localFilePath")] public string filePath;
        [JsonAlias("textContent")] public string content;
        [JsonAlias("awsPath")] public string uri;
        /// <summary>
        /// awsParams keeps its own name, and useAccelerateEndpoint is a string, not a bool.
        /// </summary>
        public AwsOssParams awsParams;
    }

    public class AwsOssParams
    {
        public string domain;
        public string bucket;
        public string useAccelerateEndpoint;
        public string accessKeyId;
        public string secretAccessKey;
        public string sessionToken;
        public string region;
    }
}
