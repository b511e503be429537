/*
 * Holds a target url, a local file path and a token.
 */
namespace Native.Entities.Req.Network
{
    public class QiNiuParams
    {
        public string url;
        public string filePath;
        public string token;
    }
}
