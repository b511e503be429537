/*
 * Five kinds of shared content; by declaration order web is 0 and text is 4.
 */
namespace Native.Entities.Req.Social{
    public enum ShareType{
        web,
        video,
        audio,
        picture,
        text,
    }
}
