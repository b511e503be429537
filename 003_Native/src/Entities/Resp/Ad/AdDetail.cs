/*
 * Ad event report. e is read from the JSON key "event", and AnalyticTracer compares it with its
 * show and click constants to pick the tracing path.
 */
using fastJSON;
using Newtonsoft.Json;


namespace Native.Entities.Resp.Ad
{
    public class AdDetail
    {
        public string adTag;
        public string adType;
        public string adVendor;
        public string posId;
        public string platformId;
        public string slot;
        [JsonAlias("event")] public string e;
        public float price;
        public string currencyCode;
        public long valueMicros;
        public int precisionType;
        public float value;
    }
}
