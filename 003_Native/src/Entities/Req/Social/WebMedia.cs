/*
 * Web-page share media with a page URL and a thumbnail, created only through newInstance.
 */
namespace Native.Entities.Req.Social
{
    public class WebMedia : BaseMedia
    {
        private readonly string thumbUri;
        private readonly string webUrl;

        private WebMedia(string title, string description, string webUrl, string thumbUri) : base(title, description)
        {
            this.webUrl = webUrl;
            this.thumbUri = thumbUri;
        }

        /// <summary>
        /// Arguments come as webUrl then thumbUri, the reverse of the field declarations. Both are
        /// strings, so swapping them still compiles.
        /// </summary>
        public static WebMedia newInstance(string title,
            string description,
            string webUrl,
            string thumbUri)
        {
            return new WebMedia(title, description, webUrl, thumbUri);
        }
    }
}
