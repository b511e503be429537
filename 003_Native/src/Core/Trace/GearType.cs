namespace Native.Core.Trace {
    /// <summary>
    /// Gear kinds: one that applies per day and one that applies once.
    /// </summary>
    public enum GearType {
        /// <summary>
        /// 每日档位
        /// </summary>
        Daily,

        /// <summary>
        /// 单次档位
        /// </summary>
        Single
    }
}
