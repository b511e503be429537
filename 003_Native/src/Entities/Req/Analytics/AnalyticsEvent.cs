/*
 * Analytics event holding the enum name of its type, an event name and optional parameters.
 */
using System.Collections.Generic;
using fastJSON;


namespace Native.Entities.Req.Analytics
{
    public class AnalyticsEvent
    {
        private string eventType;

        /// <summary>
        /// Serialised under the JSON key "event".
        /// </summary>
        [JsonAlias("event")] private string e;

        /// <summary>
        /// Stays null when the two-argument constructor is used.
        /// </summary>
        private Dictionary<string, object> eventParams;

        public AnalyticsEvent(CommonEventType eventType, string e)
        {
            this.eventType = eventType.ToString();
            this.e = e;
        }

        public AnalyticsEvent(CommonEventType eventType, string e, Dictionary<string, object> eventParams)
        {
            this.eventType = eventType.ToString();
            this.e = e;
            this.eventParams = eventParams;
        }
    }
}
