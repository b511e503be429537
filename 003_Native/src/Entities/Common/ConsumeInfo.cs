/*
 * Purchase record with order, token, signature and state fields. skuDetail is read from the JSON
 * key "skuInfo" and holds the product's listing details.
 */
using Native.Entities.Resp.Payment;
using fastJSON;


namespace Native.Entities.Common
{
    public class ConsumeInfo
    {
        public string sku;

        public int state;

        public int quantity;

        public long purchaseTime;

        public string developerPayload;

        public string purchaseToken;

        public string orderId;

        public string signature;

        public bool isAcknowledged;
        
        public bool isAutoRenewing;

        [JsonAlias("skuInfo")] public SkuDetail skuDetail;
    }
}
