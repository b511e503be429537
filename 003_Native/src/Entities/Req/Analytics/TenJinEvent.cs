/*
 * Same shape as AnalyticsEvent, except that eventParams is a single string instead of a
 * dictionary.
 */
using fastJSON;


namespace Native.Entities.Req.Analytics
{
    public class TenJinEvent
    {
        private string eventType;

        /// <summary>
        /// Written under the JSON key "event". eventParams stays null when the two-argument
        /// constructor is used.
        /// </summary>
        [JsonAlias("event")] private string e;

        private string eventParams;

        public TenJinEvent(CommonEventType eventType, string e)
        {
            this.eventType = eventType.ToString();
            this.e = e;
        }

        public TenJinEvent(CommonEventType eventType, string e, string eventParams)
        {
            this.eventType = eventType.ToString();
            this.e = e;
            this.eventParams = eventParams;
        }
    }
}
