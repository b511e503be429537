/*
 * Serializable data classes for a login reply: base configuration, server time, temporary cloud
 * storage credentials with their bucket and region, and the user's profile. The classes hold data
 * only and have no behaviour.
 */
using System.Collections.Generic;

namespace Native.Entities.Resp.Social
{
    [global::System.Serializable]
    public class LoginResult {
        public Baseinfo baseInfo;
        public int server_time;
        public awsToken aws_token;
        public UserInfo userInfo;
    }
    [global::System.Serializable]
    public class Baseinfo{
        public List<string> hwandroid_config;
        public configfile config_file;
        public string aws_domain;
        [global::System.Serializable]
        public class configfile {
            public string url;
            public int version;
        }
    }
    [global::System.Serializable]
    public class awsToken{
        public string domain;
        public string token;
        /// <summary>
        /// expired is an int, while Aws.Expiration below is a string, so the two expiry values
        /// arrive in different forms.
        /// </summary>
        public int expired;
        public Aws aws;
        public string prefix;
        public string bucket;
        public string region;
        public string test;
        [global::System.Serializable]
        public class Aws{
            public string AccessKeyId;
            public string SecretAccessKey;
            public string SessionToken;
            public string Expiration;
        }
    }
    
    [global::System.Serializable]
    public class UserInfo {
        public string token;
        public string uuid;
        public int visitor;
        public string account;
        public string nickname;
        public string avatar;
        public Extra_Data extra_data;
        public int create_time;
    }
    [global::System.Serializable]
    public class Extra_Data {
        public string file_time;
        public string cover_file;
    }
}
