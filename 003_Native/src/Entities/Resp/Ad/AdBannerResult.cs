/*
 * Banner size as integer width and height.
 */
namespace Native.Entities.Resp.Ad
{
    public class AdBannerResult
    {
        public int width;
        public int height;
    }
}
