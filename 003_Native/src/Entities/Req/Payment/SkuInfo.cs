/*
 * Pairs a product sku with an inApp flag.
 */
namespace Native.Entities.Req.Payment
{
    public class SkuInfo
    {
        public string sku;
        public bool inApp;
    }
}
