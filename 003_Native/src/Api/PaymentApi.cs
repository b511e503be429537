/*
 * Wraps Google Play billing operations as requests. Each method pairs a fixed command name either
 * with a request object passed as is, such as SkuInfo, SkuOrder or ConsumeInfo, or with a one-key
 * map built by ParamsBuilder. It then returns the BridgingRequest from
 * BridgingRequestHelper.createRequest. Nothing in this class enforces that initGooglePayClient
 * comes before the query or purchase calls.
 */
using Native.Entities.Base;
using Native.Entities.Common;
using Native.Entities.Req.Payment;
using Native.Utils;

namespace Native.Api
{
    public static class PaymentApi
    {
        public static BridgingRequest initGooglePayClient(params SkuInfo[] skuInfo)
        {
            // The whole SkuInfo array is the payload; a call with no arguments passes an empty
            // array.
            return BridgingRequestHelper.createRequest("initGooglePayClient", skuInfo);
        }

        public static BridgingRequest purchaseGoodsGooglePay(SkuOrder skuOrder)
        {
            return BridgingRequestHelper.createRequest("purchaseGoodsGooglePay", skuOrder);
        }

        public static BridgingRequest queryGoodsDetailGooglePay(SkuInfo skuInfo)
        {
            return BridgingRequestHelper.createRequest("queryGoodsDetailGooglePay", skuInfo);
        }

        public static BridgingRequest queryAllGoodsDetailGooglePay(bool inApp)
        {
            // The flag goes under the key inApp, the same one-key shape that
            // queryAllPurchaseDetailGooglePay builds.
            var param = ParamsBuilder.newBuilder()
                .addParam("inApp", inApp)
                .build();
            return BridgingRequestHelper.createRequest("queryAllGoodsDetailGooglePay", param);
        }

        public static BridgingRequest queryPurchaseDetailGooglePay(string sku)
        {
            var param = ParamsBuilder.newBuilder()
                .addParam("sku", sku)
                .build();
            // A single sku string goes under the key sku, with no check here for null or empty
            // values.
            return BridgingRequestHelper.createRequest("queryPurchaseDetailGooglePay", param);
        }

        public static BridgingRequest queryAllPurchaseDetailGooglePay(bool inApp)
        {
            var param = ParamsBuilder.newBuilder()
                .addParam("inApp", inApp)
                .build();
            return BridgingRequestHelper.createRequest("queryAllPurchaseDetailGooglePay", param);
        }

        public static BridgingRequest consumeGoodsGooglePay(ConsumeInfo consumeInfo)
        {
            return BridgingRequestHelper.createRequest("consumeGoodsGooglePay", consumeInfo);
        }
    }
}
