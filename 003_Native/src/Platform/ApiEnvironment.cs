/*
 * Two API environments; Debug is 0, the default value, and Release is 1.
 */
namespace Native.Platform {
    public enum ApiEnvironment {
        Debug,
        Release
    }
}
