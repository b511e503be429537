/*
 * Groups a file path, text content, a target uri and OssParams settings.
 */
namespace Native.Entities.Req.Network
{
    public class AliYunParams
    {
        public string filePath;
        public string content;
        public string uri;
        public OssParams ossParams;
    }
}
