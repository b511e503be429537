namespace Native {
    /// <summary>
    /// Load states of an ad, in the order it normally moves through them.
    /// </summary>
    public enum AdsLoadStat {
        /// <summary>
        /// 未加载状态
        /// </summary>
        NotLoad,

        /// <summary>
        /// 加载中状态
        /// </summary>
        Loading,

        /// <summary>
        /// 已加载状态
        /// </summary>
        Loaded,

        /// <summary>
        ///  正在播放状态
        /// </summary>
        Playing
    }
}
