/*
 * Wraps one runtime value; CommonSDK.getSystemruntime fills it from the native reply on Android
 * and from whole seconds of Time.time elsewhere.
 */
namespace Native.Entities.Resp.System
{
    public class SystemRuntime
    {
        public long systemRuntime;
    }
}
