/*
 * A Facebook event name with an array of key/value CustomParam entries, both fixed by the
 * constructor.
 */
namespace Native.Entities.Req.Analytics
{
    public class CustomParam
    {
        public string paramKey;
        public string paramValue;
    }

    public class FacebookCustomEvent
    {
        private string facebookEvent;

        private CustomParam[] customParams;

        public FacebookCustomEvent(string facebookEvent, CustomParam[] customParams)
        {
            this.customParams = customParams;
            this.facebookEvent = facebookEvent;
        }
    }
}
