/*
 * Video counterpart of PictureMedia, likewise created only through newInstance.
 */
namespace Native.Entities.Req.Social
{
    public class VideoMedia : BaseMedia
    {
        private readonly string[] videoUris;

        private VideoMedia(string title, string description, string[] videoUris) : base(title, description)
        {
            this.videoUris = videoUris;
        }

        /// <summary>
        /// Calling with no uris gives an empty array through params.
        /// </summary>
        public static VideoMedia newInstance(string title, string description, params string[] videoUris)
        {
            return new VideoMedia(title, description, videoUris);
        }
    }
}
