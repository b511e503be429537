namespace Native.Platform {
    /// <summary>
    /// Deployment region: domestic or overseas.
    /// </summary>
    public enum DeployEnvironment {

        /// <summary>
        /// 国内
        /// </summary>
        Inland,
        
        /// <summary>
        /// 海外
        /// </summary>
        Oversea
    }
}
