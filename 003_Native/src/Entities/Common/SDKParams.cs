/*
 * Bundles the game id, deployment environment and log domain, all set once through the single
 * constructor.
 */
using Native.Platform;


namespace Native.Entities.Common
{
    public class SDKParams
    {
        public string gameId;
        public DeployEnvironment deployEnv;
        public AliLogDomain aliLogDomain;

        public SDKParams(string gameId, DeployEnvironment deployEnv, AliLogDomain aliLogDomain)
        {
            this.gameId = gameId;
            this.deployEnv = deployEnv;
            this.aliLogDomain = aliLogDomain;
        }
    }
}
