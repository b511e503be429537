/*
 * Picture share media, built only through newInstance because the constructor is private.
 */
namespace Native.Entities.Req.Social
{
    public class PictureMedia : BaseMedia
    {
        private readonly string[] pictureUris;

        private PictureMedia(string title, string description, string[] pictureUris) : base(title, description)
        {
            this.pictureUris = pictureUris;
        }

        /// <summary>
        /// params accepts any number of uris, and calling with none gives an empty array.
        /// </summary>
        public static PictureMedia newInstance(string title, string description, params string[] pictureUris)
        {
            return new PictureMedia(title, description, pictureUris);
        }
    }
}
