/*
 * Abstract base for share media. title and description are private and set only through subclass
 * constructors.
 */
namespace Native.Entities.Req.Social
{
    public abstract class BaseMedia
    {
        private string title;
        private string description;

        protected BaseMedia(string title, string description)
        {
            this.title = title;
            this.description = description;
        }
    }
}
