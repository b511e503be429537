/*
 * Wraps Google Play billing calls made through native: client setup with a SKU list, purchase,
 * product and purchase queries, and consumption. Every method guards against a null reply: setup
 * and consume then report false, and the others report null. Otherwise setup and consume report
 * res.success(), and the rest pass res.data through. A null callback is skipped.
 */
using System;
using Native.Entities.Common;
using Native.Entities.Req.Payment;
using Native.Entities.Resp.Payment;
using Native.Core;
using Native.Api;
using System.Collections.Generic;

namespace Native.Wrap
{
    public class PaymentSDK
    {

        public  void initGooglePayClient(SkuInfo[] skuInfo, Action<Boolean> callback)
        {
            NativeBridging.connect<object>(PaymentApi.initGooglePayClient(skuInfo), res =>
            {
                bool result = false;
                // The reply's data is typed object and ignored; only success() is reported.
                if (res != null) result = res.success();
                callback?.Invoke(result);
            });
        }

        public void purchaseGoodsGooglePay(SkuOrder skuOrder, Action<ConsumeInfo> callback)
        {
            NativeBridging.connect<ConsumeInfo>(PaymentApi.purchaseGoodsGooglePay(skuOrder), res =>
            {
                ConsumeInfo result = null;
                if (res != null) result = res.data;
                callback?.Invoke(result);
            });
        }

        public void queryGoodsDetailGooglePay(SkuInfo skuInfo, Action<SkuDetail> callback)
        {
            NativeBridging.connect<SkuDetail>(PaymentApi.queryGoodsDetailGooglePay(skuInfo), res =>
            {
                SkuDetail result = null;
                if (res != null) result = res.data;
                callback?.Invoke(result);
            });
        }

        /// <summary>
        /// inapp is forwarded to the native query, and the result comes back as a dictionary keyed
        /// by string.
        /// </summary>
        public void queryAllGoodsDetailGooglePay(bool inapp,Action<Dictionary<string,SkuDetail>> callback)
        {
            NativeBridging.connect<Dictionary<string,SkuDetail>>(PaymentApi.queryAllGoodsDetailGooglePay(inapp), res =>
            {
                Dictionary<string,SkuDetail> result = null;
                if (res != null) result = res.data;
                callback?.Invoke(result);
            });
        }

        public void queryPurchaseDetailGooglePay(string sku, Action<ConsumeInfo> callback)
        {
            NativeBridging.connect<ConsumeInfo>(PaymentApi.queryPurchaseDetailGooglePay(sku), res =>
            {
                ConsumeInfo result = null;
                if (res != null)
                {
                    result = res.data;
                }

                callback?.Invoke(result);
            });
        }

        public void queryAllPurchaseDetailGooglePay(bool inApp, Action<ConsumeInfo[]> callback)
        {
            NativeBridging.connect<ConsumeInfo[]>(PaymentApi.queryAllPurchaseDetailGooglePay(inApp), res =>
            {
                // A null reply gives a null array, not an empty one.
                ConsumeInfo[] result = null;
                if (res != null) result = res.data;
                callback?.Invoke(result);
            });
        }

        public void consumeGoodsGooglePay(ConsumeInfo consumeInfo, Action<Boolean> callback)
        {
            // As in initGooglePayClient, only success() becomes the bool result.
            NativeBridging.connect<object>(PaymentApi.consumeGoodsGooglePay(consumeInfo), res =>
            {
                bool result = false;
                if (res != null) result = res.success();
                callback?.Invoke(result);
            });
        }
    }
}
