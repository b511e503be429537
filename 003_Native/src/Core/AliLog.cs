/*
 * Collects tracking parameters in a dictionary and sends them as a query-string request to a log
 * endpoint, together with an event name and value. init must run first. It sets the URL and,
 * through fillParams, restores the saved UserInfo, which is the only place userInfo is assigned.
 * The uid, cid, ct, at, st and cv setters write both the parameter map and UserInfo, and save
 * UserInfo as JSON in PlayerPrefs unless told not to. The other setters touch only the map.
 * SendLog reads the map on every call, so a later update shows up in every log sent after it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UltimateJson;
using Native.Entities.Common;
using Native.Platform;
using JetBrains.Annotations;
using UnityEngine;


namespace Native.Core
{
    public class AliLog
    {
        /// <summary>
        /// Parameters sent with every log. Keys are unique, so setting a key again replaces its
        /// value.
        /// </summary>
        private readonly Dictionary<string, object> param = new Dictionary<string, object>();

        private string url;

        private UserInfo userInfo;

        private static readonly string PREFS_USER_INFO = "Prefs_User_Info";

        public void init(AliLogDomain domain)
        {
            url = "https://" + domain.project + "." + domain.host + "/logstores/" + domain.logStore +
                  "/track?APIVersion=0.6.0&";
            // Loads the saved UserInfo, so values persisted in an earlier session are sent from
            // the first log onward.
            fillParams();
        }


        public void addOrUpdateUUid(string uuid, bool forceSaveToLocal = true)
        {
            tryAddOrUpdate("uid", uuid);
            // userInfo stays null until init has run fillParams, so this setter needs init to have
            // run first.
            userInfo.uuid = uuid;
            // With forceSaveToLocal false, only memory is updated. fillParams relies on this so it
            // doesn't rewrite the record it has just read.
            saveUserInfoToLocal(userInfo, forceSaveToLocal);
        }

        public void addOrUpdateCid(string cid, bool forceSaveToLocal = true)
        {
            tryAddOrUpdate("cid", cid);
            userInfo.cid = cid;
            saveUserInfoToLocal(userInfo, forceSaveToLocal);
        }

        public void addOrUpdateCT(string ct, bool forceSaveToLocal = true)
        {
            tryAddOrUpdate("ct", ct);
            userInfo.ct = ct;
            saveUserInfoToLocal(userInfo, forceSaveToLocal);
        }

        public void addOrUpdateUserAgent(string userAgent)
        {
            tryAddOrUpdate("useragent", userAgent);
        }

        public void addOrUpdateChannel(string channel)
        {
            tryAddOrUpdate("wxscene", channel);
        }

        public void addOrUpdateAppVersion(string appVersion)
        {
            tryAddOrUpdate("v", appVersion);
        }

        public void addOrUpdateGameId(string gameId)
        {
            tryAddOrUpdate("gameid", gameId);
        }

        public void addOrUpdateCountry(string country)
        {
            tryAddOrUpdate("country", country);
        }

        public void addOrUpdateAT(string at, bool forceSaveToLocal = true)
        {
            tryAddOrUpdate("at", at);
            userInfo.at = at;
            saveUserInfoToLocal(userInfo, forceSaveToLocal);
        }

        public void addOrUpdateST(string st, bool forceSaveToLocal = true)
        {
            tryAddOrUpdate("st", st);
            userInfo.st = st;
            saveUserInfoToLocal(userInfo, forceSaveToLocal);
        }

        public void addOrUpdateCV(string cv, bool forceSaveToLocal = true)
        {
            tryAddOrUpdate("cv", cv);
            userInfo.cv = cv;
            saveUserInfoToLocal(userInfo, forceSaveToLocal);
        }

        private void tryAddOrUpdate(string key, string value)
        {
            param[key] = value;
        }

        private void saveUserInfoToLocal(UserInfo userInfo, bool forceSaveToLocal = true)
        {
            // The write is skipped when saving is turned off, and a null record is skipped rather
            // than stored.
            if (userInfo == null || !forceSaveToLocal)
            {
                return;
            }

            PlayerPrefs.SetString(PREFS_USER_INFO, JsonObject.Serialise(userInfo));
            PlayerPrefs.Save();
        }

        private UserInfo getUserInfoFromLocal()
        {
            // A missing key returns the null default, which IsNullOrEmpty treats as "no saved
            // user".
            string json = PlayerPrefs.GetString(PREFS_USER_INFO, null);
            if (!string.IsNullOrEmpty(json))
            {
                return JsonObject.Deserialise<UserInfo>(json);
            }

            return null;
        }

        private void fillParams()
        {
            userInfo = getUserInfoFromLocal();
            // Restored fields go through the setters with saving off, so param matches the stored
            // record without writing it back. A stored null, such as a uuid or ct that was never
            // set, becomes a null value that SendLog appends as empty ("uid=&").
            if (userInfo != null)
            {
                //已有自定义用户数据
                addOrUpdateUUid(userInfo.uuid, false);
                addOrUpdateCid(userInfo.cid, false);
                addOrUpdateCV(userInfo.cv, false);
                addOrUpdateAT(userInfo.at, false);
                addOrUpdateST(userInfo.st, false);
                addOrUpdateCT(userInfo.ct, false);
            }
            else
            {
                //未知用户
                userInfo = new UserInfo();
            }
        }

        public void SendLog(string e, [CanBeNull] string ev)
        {
            try
            {
                // Example: with param {uid: "42", v: "1.0"}, e "show" and ev "x", the request is
                // the URL followed by uid=42&v=1.0&e=show&ev=x. Pairs come in the dictionary's
                // enumeration order.
                StringBuilder sb = new StringBuilder(url);

                // 向二级数据生成添加参数
                Dictionary<string, object> secondDict = new Dictionary<string, object>();
                foreach (string key in param.Keys)
                {
                    sb.Append(key).Append("=").Append(param[key]).Append("&");
                    // secondDict copies each parameter for the analytics call below. It is built
                    // even when that branch is skipped.
                    secondDict.Add(key, param[key]);
                }

                sb.Append("e=" + e + "&ev=" + ev);
                // The HTTP request is issued before the overseas branch, so an exception in that
                // branch is caught after the log request has already gone out.
                NativeSDK.Instance.NetworkSDK.SendHttpRequest(sb.ToString());
                if (NativeSDK.Instance.DeployEnv == DeployEnvironment.Oversea)
                {
                    // Only ev is added to the copy. e is passed separately as the event name, and
                    // "complete" selects the dedicated completion call.
                    secondDict.Add("ev", ev);
                    if (string.Equals(e, "complete"))
                    {
                        NativeSDK.Instance.AnalyticsSDK.sendFBCompleteLog(e, secondDict);
                    }
                    else
                    {
                        NativeSDK.Instance.AnalyticsSDK.sendFBCommonLog(e, secondDict);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, whether from building the URL or from the SDK calls, ends here
                // with this message and never reaches the caller.
                Debug.Log("sdk-unity: send log error");
            }
        }
    }
}
