namespace Native.Entities.Common
{
    /// <summary>
    /// Parts used to build the log store URL; see AliLog.init.
    /// </summary>
    public class AliLogDomain
    {
        public string host;
        public string project;
        public string logStore;

        public AliLogDomain(string host, string project, string logStore)
        {
            this.host = host;
            this.project = project;
            this.logStore = logStore;
        }
    }
}
