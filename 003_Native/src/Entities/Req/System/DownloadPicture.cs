/*
 * Pairs a picture url with a fileName.
 */
namespace Native.Entities.Req.System
{
    public class DownloadPicture
    {
        public string url;
        public string fileName;
    }
}
