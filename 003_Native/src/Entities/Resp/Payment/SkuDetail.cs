/*
 * Product listing details. The price is kept as text and priceAmountMicros as a long, alongside
 * period fields for subscriptions and free trials.
 */
using Newtonsoft.Json;


namespace Native.Entities.Resp.Payment
{
    public class SkuDetail
    {
        public string sku;
        public string title;
        public string description;
        public string price;
        public string priceCurrencyCode;
        public long priceAmountMicros;
        public string type;
        public string subscriptionPeriod;
        public string freeTrialPeriod;
    }
}
