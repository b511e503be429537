namespace Native.Core.Ad
{
    /// <summary>
    /// Event names compared against AdDetail.e from the native side.
    /// </summary>
    public static class AdConst
    {
        /// <summary>
        /// 展现广告成功 event
        /// </summary>
        public static readonly string SHOW_AD_SUC = "showadsuc";

        /// <summary>
        /// 展现广告失败 event
        /// </summary>
        public static readonly string SHOW_AD_FAIL = "showadfail";

        /// <summary>
        /// 点击广告 event
        /// </summary>
        public static readonly string CLICK_AD = "clickad";
    }
}
