/*
 * Describes one native call. NativeBridging.connect serialises it to JSON for the Android bridge.
 */
namespace Native.Entities.Base
{
    public class BridgingRequest
    {
        public string callNativeMethod;
        public string callParams;
        public string[] nativeCallbackMethod;
        public bool urlEncoderEnable;
    }
}
