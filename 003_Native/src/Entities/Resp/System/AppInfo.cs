/*
 * Data classes for the app, device and system information that CommonSDK.enterGame receives from
 * native or from its built-in fallback JSON. AppInfo nests ConfigInfo, DeviceInfo and SystemInfo,
 * and CommonSDK.checkPermission reads PermissionResult. The field initializers on channel and
 * deviceId stay in place unless the incoming data sets those fields.
 */
using System.Collections.Generic;

namespace Native.Entities.Resp.System
{
 public class AppInfo
 {
  public ConfigInfo configInfo;
  public DeviceInfo deviceInfo;
  public SystemInfo systemInfo;
  /// <summary>
  /// Typed as object, so its contents have no fixed shape here.
  /// </summary>
  public object extraData;
 }

 public class ConfigInfo
 {
  //是否为线上环境
  public bool isOnlineServer;
  /// <summary>
  /// enterGame passes channel to AliLog.addOrUpdateChannel and versionCode, as a string, to
  /// addOrUpdateAppVersion. isOnlineServer true makes it set ApiEnv to Release; false sets Debug.
  /// </summary>
  public string channel = "unity_default";
  public int versionCode;
  public string versionName;
  public bool logEnable;
  public string buildAppTime;
  public string signature;
 }

 public class DeviceInfo
 {
  public int androidSDKVersion;
  /// <summary>
  /// enterGame joins manufacturer, phoneModel and sysVersion into the log user agent, and passes
  /// countryCode to addOrUpdateCountry.
  /// </summary>
  public string sysVersion;
  public string manufacturer;
  public string phoneModel;
  public string lang;
  public LocaleDisplay localeDisplay;
  public string countryCode;
  public string deviceId = "fjaisojfoa";
 }


 public class LocaleDisplay
 {
  public Dictionary<string, string> langMap;
  public string lang;
  public string langTag;
  public string displayLang;
  public string displayCountry;
  public string country;
  public string ISO3Country;
 }

 public class MemoryInfo
 {
  public double totalMemory;//总内存 / MB
  public double availMemory;//空闲内存 / MB
  public double useMemory;//內置版占用应用内存 / MB
 }


 public class PermissionResult
 {
  public bool allGranted;
  public string[] grantedList;
  public string[] deniedList;
 }

 public class SystemInfo
 {
  public MemoryInfo memoryInfo;
  public string sysTimeZoneName;
  public string sysTimeZoneId;
  public long systemRuntime;
 }
}
