/*
 * Order request made of a sku and a token. oldPurchaseToken may be null.
 */
using JetBrains.Annotations;


namespace Native.Entities.Req.Payment
{
    public class SkuOrder
    {
        public string sku;
        public string token;
        
        [CanBeNull] 
        public string oldPurchaseToken;
    }
}
