/*
 * Serialisable record that AliLog keeps in PlayerPrefs. uuid and ct start null, and the other
 * fields start at "0".
 */
using System;


namespace Native.Entities.Common
{
    [Serializable]
    public class UserInfo
    {
        public string uuid;
        public string ct;
        public string cid = "0";
        public string at = "0";
        public string st = "0";
        public string cv = "0";
    }
}
