/*
 * Read-only Facebook parameter keys for description, level, success and content.
 */
namespace Native.Entities.Req.Analytics
{
    public static class FacebookParam
    {
        public static readonly string PARAM_KEY_DESCRIPTION = "fb_description";
        public static readonly string PARAM_KEY_LEVEL = "fb_level";
        public static readonly string PARAM_KEY_SUCCESS = "fb_success";
        public static readonly string PARAM_KEY_CONTENT = "fb_content";
    }
}
